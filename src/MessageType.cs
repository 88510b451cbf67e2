/*
 * Kinds of chat message; None, value 0, is the default.
 */
namespace ARK_Cross_Ark_Chat
{
    public enum MessageType
    {
        None,
        Server,
        Admin,
        Tribe,
        Player
    }
}
