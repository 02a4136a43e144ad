/*
 * The four kinds of message the confirmation view can show.
 */
namespace ZenbeRia
{
    public enum MessageType
    {
        Information,
        Success,
        Warning,
        Error
    }
}
