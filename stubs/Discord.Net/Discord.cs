// Discord.Net stand-in: the enums of namespace Discord that Form1 uses.
// Replaces the same types of the NuGet package Discord.Net (which needs net8+).
namespace Discord
{
    public enum TokenType
    {
        Bot
    }

    public enum UserStatus
    {
        Offline,
        Online,
        Idle,
        AFK,
        DoNotDisturb,
        Invisible
    }

    public enum ActivityType
    {
        Playing = 0,
        Streaming = 1,
        Listening = 2,
        Watching = 3
    }
}
