/*
 * Lists the kinds of chat row: incoming text, outgoing text and a date header.
 */
namespace Chronos
{
    public enum MessageType
    {
        IncomingText,
        OutgoingText,
        Header
    }
}
