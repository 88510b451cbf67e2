/*
 * Modal About box: the constructor fills its label with the assembly's title and version, and OK
 * closes it.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace ARK_Cross_Ark_Chat
{
    public class About : Form
    {
        private System.Windows.Forms.Label AboutLabel;
        private System.Windows.Forms.Button OKButton;

        public About()
        {
            InitializeComponent();
            Assembly assembly = typeof(About).Assembly;
            // Without an AssemblyTitleAttribute the title is null, which concatenates as empty and
            // leaves a blank first line.
            AboutLabel.Text = assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title + Environment.NewLine + "Version " + assembly.GetName().Version;
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.AboutLabel = new System.Windows.Forms.Label();
            this.OKButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // AboutLabel
            // 
            this.AboutLabel.Location = new System.Drawing.Point(12, 12);
            this.AboutLabel.Name = "AboutLabel";
            this.AboutLabel.Size = new System.Drawing.Size(260, 40);
            this.AboutLabel.TabIndex = 0;
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(197, 60);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 1;
            this.OKButton.Text = "OK";
            // 
            // About
            // 
            this.AcceptButton = this.OKButton;
            this.ClientSize = new System.Drawing.Size(284, 95);
            this.Controls.Add(this.AboutLabel);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "About";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
