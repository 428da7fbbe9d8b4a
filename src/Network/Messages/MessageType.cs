/*
 * Declares message type ids; only the undefined value 0 exists.
 */
namespace Network.Messages
{
    public enum MessageType
    {
        MSG_Undefined = 0,
    }
}
