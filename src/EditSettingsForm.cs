/*
 * A settings dialog whose public properties read and write its controls directly, so a caller sets
 * them before showing the dialog and reads them back after OK. The form keeps no copy of its own.
 * Admins and their Discord IDs share one two-column grid, so the name list must be assigned before
 * the ID list: assigning names clears the grid and leaves every ID cell empty. OK and Cancel close
 * the dialog by setting DialogResult, and Enter and Esc act as those buttons.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ARK_Cross_Ark_Chat
{
    public class EditSettingsForm : Form
    {
        private System.Windows.Forms.CheckBox RequireSlashAllCheckBox;
        private System.Windows.Forms.Label UpdateDelayLabel;
        private System.Windows.Forms.NumericUpDown UpdateDelayUpDown;
        private System.Windows.Forms.CheckBox EnableDiscordCheckBox;
        private System.Windows.Forms.TextBox ChatWebhookTextBox;
        private System.Windows.Forms.CheckBox EnableAdminLoggingCheckBox;
        private System.Windows.Forms.TextBox AdminWebhookTextBox;
        private System.Windows.Forms.CheckBox EnableTribeLoggingCheckBox;
        private System.Windows.Forms.TextBox TribeWebhookTextBox;
        private System.Windows.Forms.Label AdminWebhookIdLabel;
        private System.Windows.Forms.TextBox AdminWebhookIdTextBox;
        private System.Windows.Forms.Label BotWebhookIdLabel;
        private System.Windows.Forms.TextBox BotWebhookIdTextBox;
        private System.Windows.Forms.CheckBox EnableDiscordBotCheckBox;
        private System.Windows.Forms.TextBox BotTokenTextBox;
        private System.Windows.Forms.Label BotChannelLabel;
        private System.Windows.Forms.TextBox BotChannelTextBox;
        private System.Windows.Forms.Label AdminChannelLabel;
        private System.Windows.Forms.TextBox AdminChannelTextBox;
        private System.Windows.Forms.DataGridView AdminsGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn AdminNameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn AdminIDColumn;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button CancelDialogButton;

        public EditSettingsForm()
        {
            InitializeComponent();
        }

        public bool bRequireSlashAll { get { return RequireSlashAllCheckBox.Checked; } set { RequireSlashAllCheckBox.Checked = value; } }
        /// <summary>
        /// The up-down limits this to 1 through 600000 and starts at 3000; assigning a value
        /// outside that range throws ArgumentOutOfRangeException.
        /// </summary>
        public int UpdateDelay { get { return (int)UpdateDelayUpDown.Value; } set { UpdateDelayUpDown.Value = value; } }
        public bool EnableDiscord { get { return EnableDiscordCheckBox.Checked; } set { EnableDiscordCheckBox.Checked = value; } }
        public bool EnableAdminLogging { get { return EnableAdminLoggingCheckBox.Checked; } set { EnableAdminLoggingCheckBox.Checked = value; } }
        public bool EnableTribeLogging { get { return EnableTribeLoggingCheckBox.Checked; } set { EnableTribeLoggingCheckBox.Checked = value; } }
        public bool EnableDiscordBot { get { return EnableDiscordBotCheckBox.Checked; } set { EnableDiscordBotCheckBox.Checked = value; } }
        public string DiscordChatWebhook { get { return ChatWebhookTextBox.Text; } set { ChatWebhookTextBox.Text = value; } }
        public string AdminWebhook { get { return AdminWebhookTextBox.Text; } set { AdminWebhookTextBox.Text = value; } }
        public string TribeWebhook { get { return TribeWebhookTextBox.Text; } set { TribeWebhookTextBox.Text = value; } }
        public string DiscordBotToken { get { return BotTokenTextBox.Text; } set { BotTokenTextBox.Text = value; } }
        public string DiscordBotChannel { get { return BotChannelTextBox.Text; } set { BotChannelTextBox.Text = value; } }
        public string AdminBotChannel { get { return AdminChannelTextBox.Text; } set { AdminChannelTextBox.Text = value; } }
        /// <summary>
        /// Both webhook IDs are shown in read-only text boxes, so the user cannot edit them and
        /// only a caller's assignment changes them.
        /// </summary>
        public string adminWebhookId { get { return AdminWebhookIdTextBox.Text; } set { AdminWebhookIdTextBox.Text = value; } }
        public string botWebhookId { get { return BotWebhookIdTextBox.Text; } set { BotWebhookIdTextBox.Text = value; } }

        // Each admin is a grid row: the name in the first column and the Discord ID at the same
        // index in the second. Reading either list builds a new list from the grid.
        public List<string> Admins
        {
            get { return GridColumn(0); }
            // Clears all rows, then adds one per name with an empty ID cell. A null list throws
            // when it is enumerated, and an empty list leaves only the grid's placeholder row for
            // new entries.
            set { AdminsGrid.Rows.Clear(); foreach (string name in value) { AdminsGrid.Rows.Add(name, ""); } }
        }

        public List<string> AdminIDs
        {
            get { return GridColumn(1); }
            set
            {
                for (int i = 0; i < value.Count; i++)
                {
                    // Rows.Count includes the trailing placeholder row, so Count - 1 is the number
                    // of real rows, and any ID beyond them gets a fresh row with an empty name.
                    // Example: two names and three IDs give Count 3, so at i = 2 a row named "" is
                    // added and takes the third ID. Rows past value.Count keep the IDs they had.
                    if (i >= AdminsGrid.Rows.Count - 1) { AdminsGrid.Rows.Add("", ""); }
                    AdminsGrid.Rows[i].Cells[1].Value = value[i];
                }
            }
        }

        /// <summary>
        /// Reads one column of each real row in display order and skips the placeholder row. An
        /// empty cell becomes "", so Admins and AdminIDs read together have equal lengths, and each
        /// index pairs a name with its ID.
        /// </summary>
        private List<string> GridColumn(int column)
        {
            List<string> values = new List<string>();
            foreach (DataGridViewRow row in AdminsGrid.Rows)
            {
                if (!row.IsNewRow)
                {
                    values.Add(row.Cells[column].Value?.ToString() ?? "");
                }
            }
            return values;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.RequireSlashAllCheckBox = new System.Windows.Forms.CheckBox();
            this.UpdateDelayLabel = new System.Windows.Forms.Label();
            this.UpdateDelayUpDown = new System.Windows.Forms.NumericUpDown();
            this.EnableDiscordCheckBox = new System.Windows.Forms.CheckBox();
            this.ChatWebhookTextBox = new System.Windows.Forms.TextBox();
            this.EnableAdminLoggingCheckBox = new System.Windows.Forms.CheckBox();
            this.AdminWebhookTextBox = new System.Windows.Forms.TextBox();
            this.EnableTribeLoggingCheckBox = new System.Windows.Forms.CheckBox();
            this.TribeWebhookTextBox = new System.Windows.Forms.TextBox();
            this.AdminWebhookIdLabel = new System.Windows.Forms.Label();
            this.AdminWebhookIdTextBox = new System.Windows.Forms.TextBox();
            this.BotWebhookIdLabel = new System.Windows.Forms.Label();
            this.BotWebhookIdTextBox = new System.Windows.Forms.TextBox();
            this.EnableDiscordBotCheckBox = new System.Windows.Forms.CheckBox();
            this.BotTokenTextBox = new System.Windows.Forms.TextBox();
            this.BotChannelLabel = new System.Windows.Forms.Label();
            this.BotChannelTextBox = new System.Windows.Forms.TextBox();
            this.AdminChannelLabel = new System.Windows.Forms.Label();
            this.AdminChannelTextBox = new System.Windows.Forms.TextBox();
            this.AdminsGrid = new System.Windows.Forms.DataGridView();
            this.AdminNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.AdminIDColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OKButton = new System.Windows.Forms.Button();
            this.CancelDialogButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.UpdateDelayUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.AdminsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // RequireSlashAllCheckBox
            // 
            this.RequireSlashAllCheckBox.Location = new System.Drawing.Point(12, 12);
            this.RequireSlashAllCheckBox.Name = "RequireSlashAllCheckBox";
            this.RequireSlashAllCheckBox.Size = new System.Drawing.Size(300, 20);
            this.RequireSlashAllCheckBox.TabIndex = 0;
            this.RequireSlashAllCheckBox.Text = "Require \"/all \" to relay chat";
            // 
            // UpdateDelayLabel
            // 
            this.UpdateDelayLabel.Location = new System.Drawing.Point(12, 40);
            this.UpdateDelayLabel.Name = "UpdateDelayLabel";
            this.UpdateDelayLabel.Size = new System.Drawing.Size(140, 20);
            this.UpdateDelayLabel.TabIndex = 1;
            this.UpdateDelayLabel.Text = "Update delay (ms)";
            // 
            // UpdateDelayUpDown
            // 
            this.UpdateDelayUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.UpdateDelayUpDown.Maximum = new decimal(new int[] { 600000, 0, 0, 0 });
            this.UpdateDelayUpDown.Value = new decimal(new int[] { 3000, 0, 0, 0 });
            this.UpdateDelayUpDown.Location = new System.Drawing.Point(160, 38);
            this.UpdateDelayUpDown.Name = "UpdateDelayUpDown";
            this.UpdateDelayUpDown.Size = new System.Drawing.Size(100, 20);
            this.UpdateDelayUpDown.TabIndex = 2;
            // 
            // EnableDiscordCheckBox
            // 
            this.EnableDiscordCheckBox.Location = new System.Drawing.Point(12, 66);
            this.EnableDiscordCheckBox.Name = "EnableDiscordCheckBox";
            this.EnableDiscordCheckBox.Size = new System.Drawing.Size(140, 20);
            this.EnableDiscordCheckBox.TabIndex = 3;
            this.EnableDiscordCheckBox.Text = "Chat webhook";
            // 
            // ChatWebhookTextBox
            // 
            this.ChatWebhookTextBox.Location = new System.Drawing.Point(160, 64);
            this.ChatWebhookTextBox.Name = "ChatWebhookTextBox";
            this.ChatWebhookTextBox.Size = new System.Drawing.Size(400, 20);
            this.ChatWebhookTextBox.TabIndex = 4;
            // 
            // EnableAdminLoggingCheckBox
            // 
            this.EnableAdminLoggingCheckBox.Location = new System.Drawing.Point(12, 92);
            this.EnableAdminLoggingCheckBox.Name = "EnableAdminLoggingCheckBox";
            this.EnableAdminLoggingCheckBox.Size = new System.Drawing.Size(140, 20);
            this.EnableAdminLoggingCheckBox.TabIndex = 5;
            this.EnableAdminLoggingCheckBox.Text = "Admin webhook";
            // 
            // AdminWebhookTextBox
            // 
            this.AdminWebhookTextBox.Location = new System.Drawing.Point(160, 90);
            this.AdminWebhookTextBox.Name = "AdminWebhookTextBox";
            this.AdminWebhookTextBox.Size = new System.Drawing.Size(400, 20);
            this.AdminWebhookTextBox.TabIndex = 6;
            // 
            // EnableTribeLoggingCheckBox
            // 
            this.EnableTribeLoggingCheckBox.Location = new System.Drawing.Point(12, 118);
            this.EnableTribeLoggingCheckBox.Name = "EnableTribeLoggingCheckBox";
            this.EnableTribeLoggingCheckBox.Size = new System.Drawing.Size(140, 20);
            this.EnableTribeLoggingCheckBox.TabIndex = 7;
            this.EnableTribeLoggingCheckBox.Text = "Tribe webhook";
            // 
            // TribeWebhookTextBox
            // 
            this.TribeWebhookTextBox.Location = new System.Drawing.Point(160, 116);
            this.TribeWebhookTextBox.Name = "TribeWebhookTextBox";
            this.TribeWebhookTextBox.Size = new System.Drawing.Size(400, 20);
            this.TribeWebhookTextBox.TabIndex = 8;
            // 
            // AdminWebhookIdLabel
            // 
            this.AdminWebhookIdLabel.Location = new System.Drawing.Point(12, 144);
            this.AdminWebhookIdLabel.Name = "AdminWebhookIdLabel";
            this.AdminWebhookIdLabel.Size = new System.Drawing.Size(140, 20);
            this.AdminWebhookIdLabel.TabIndex = 9;
            this.AdminWebhookIdLabel.Text = "Admin webhook ID";
            // 
            // AdminWebhookIdTextBox
            // 
            this.AdminWebhookIdTextBox.ReadOnly = true;
            this.AdminWebhookIdTextBox.Location = new System.Drawing.Point(160, 142);
            this.AdminWebhookIdTextBox.Name = "AdminWebhookIdTextBox";
            this.AdminWebhookIdTextBox.Size = new System.Drawing.Size(400, 20);
            this.AdminWebhookIdTextBox.TabIndex = 10;
            // 
            // BotWebhookIdLabel
            // 
            this.BotWebhookIdLabel.Location = new System.Drawing.Point(12, 170);
            this.BotWebhookIdLabel.Name = "BotWebhookIdLabel";
            this.BotWebhookIdLabel.Size = new System.Drawing.Size(140, 20);
            this.BotWebhookIdLabel.TabIndex = 11;
            this.BotWebhookIdLabel.Text = "Chat webhook ID";
            // 
            // BotWebhookIdTextBox
            // 
            this.BotWebhookIdTextBox.ReadOnly = true;
            this.BotWebhookIdTextBox.Location = new System.Drawing.Point(160, 168);
            this.BotWebhookIdTextBox.Name = "BotWebhookIdTextBox";
            this.BotWebhookIdTextBox.Size = new System.Drawing.Size(400, 20);
            this.BotWebhookIdTextBox.TabIndex = 12;
            // 
            // EnableDiscordBotCheckBox
            // 
            this.EnableDiscordBotCheckBox.Location = new System.Drawing.Point(12, 196);
            this.EnableDiscordBotCheckBox.Name = "EnableDiscordBotCheckBox";
            this.EnableDiscordBotCheckBox.Size = new System.Drawing.Size(140, 20);
            this.EnableDiscordBotCheckBox.TabIndex = 13;
            this.EnableDiscordBotCheckBox.Text = "Bot token";
            // 
            // BotTokenTextBox
            // 
            this.BotTokenTextBox.Location = new System.Drawing.Point(160, 194);
            this.BotTokenTextBox.Name = "BotTokenTextBox";
            this.BotTokenTextBox.Size = new System.Drawing.Size(400, 20);
            this.BotTokenTextBox.TabIndex = 14;
            // 
            // BotChannelLabel
            // 
            this.BotChannelLabel.Location = new System.Drawing.Point(12, 222);
            this.BotChannelLabel.Name = "BotChannelLabel";
            this.BotChannelLabel.Size = new System.Drawing.Size(140, 20);
            this.BotChannelLabel.TabIndex = 15;
            this.BotChannelLabel.Text = "Bot chat channel ID";
            // 
            // BotChannelTextBox
            // 
            this.BotChannelTextBox.Location = new System.Drawing.Point(160, 220);
            this.BotChannelTextBox.Name = "BotChannelTextBox";
            this.BotChannelTextBox.Size = new System.Drawing.Size(400, 20);
            this.BotChannelTextBox.TabIndex = 16;
            // 
            // AdminChannelLabel
            // 
            this.AdminChannelLabel.Location = new System.Drawing.Point(12, 248);
            this.AdminChannelLabel.Name = "AdminChannelLabel";
            this.AdminChannelLabel.Size = new System.Drawing.Size(140, 20);
            this.AdminChannelLabel.TabIndex = 17;
            this.AdminChannelLabel.Text = "Bot admin channel ID";
            // 
            // AdminChannelTextBox
            // 
            this.AdminChannelTextBox.Location = new System.Drawing.Point(160, 246);
            this.AdminChannelTextBox.Name = "AdminChannelTextBox";
            this.AdminChannelTextBox.Size = new System.Drawing.Size(400, 20);
            this.AdminChannelTextBox.TabIndex = 18;
            // 
            // AdminsGrid
            // 
            this.AdminsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.AdminsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.AdminNameColumn,
            this.AdminIDColumn});
            this.AdminsGrid.Location = new System.Drawing.Point(12, 274);
            this.AdminsGrid.Name = "AdminsGrid";
            this.AdminsGrid.Size = new System.Drawing.Size(548, 130);
            this.AdminsGrid.TabIndex = 19;
            // 
            // AdminNameColumn
            // 
            this.AdminNameColumn.HeaderText = "Admin";
            this.AdminNameColumn.Name = "AdminNameColumn";
            this.AdminNameColumn.Width = 200;
            // 
            // AdminIDColumn
            // 
            this.AdminIDColumn.HeaderText = "Discord ID";
            this.AdminIDColumn.Name = "AdminIDColumn";
            this.AdminIDColumn.Width = 250;
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(404, 414);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 20;
            this.OKButton.Text = "OK";
            // 
            // CancelDialogButton
            // 
            this.CancelDialogButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelDialogButton.Location = new System.Drawing.Point(485, 414);
            this.CancelDialogButton.Name = "CancelDialogButton";
            this.CancelDialogButton.Size = new System.Drawing.Size(75, 23);
            this.CancelDialogButton.TabIndex = 21;
            this.CancelDialogButton.Text = "Cancel";
            // 
            // EditSettingsForm
            // 
            this.AcceptButton = this.OKButton;
            this.CancelButton = this.CancelDialogButton;
            this.ClientSize = new System.Drawing.Size(572, 449);
            this.Controls.Add(this.RequireSlashAllCheckBox);
            this.Controls.Add(this.UpdateDelayLabel);
            this.Controls.Add(this.UpdateDelayUpDown);
            this.Controls.Add(this.EnableDiscordCheckBox);
            this.Controls.Add(this.ChatWebhookTextBox);
            this.Controls.Add(this.EnableAdminLoggingCheckBox);
            this.Controls.Add(this.AdminWebhookTextBox);
            this.Controls.Add(this.EnableTribeLoggingCheckBox);
            this.Controls.Add(this.TribeWebhookTextBox);
            this.Controls.Add(this.AdminWebhookIdLabel);
            this.Controls.Add(this.AdminWebhookIdTextBox);
            this.Controls.Add(this.BotWebhookIdLabel);
            this.Controls.Add(this.BotWebhookIdTextBox);
            this.Controls.Add(this.EnableDiscordBotCheckBox);
            this.Controls.Add(this.BotTokenTextBox);
            this.Controls.Add(this.BotChannelLabel);
            this.Controls.Add(this.BotChannelTextBox);
            this.Controls.Add(this.AdminChannelLabel);
            this.Controls.Add(this.AdminChannelTextBox);
            this.Controls.Add(this.AdminsGrid);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.CancelDialogButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditSettingsForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            ((System.ComponentModel.ISupportInitialize)(this.UpdateDelayUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.AdminsGrid)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
