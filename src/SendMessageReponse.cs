/*
 * The server's reply to a sent message, adding the new message's id to the base response.
 */
namespace Chronos
{
    public class SendMessageReponse : BaseResponse
    {
        public int MessageID { get; set; }
    }
}
