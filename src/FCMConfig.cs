/*
 * Holds a single Token string, with no key or other fields.
 */
namespace Chronos
{
    public class FCMConfig
    {
        public string Token { get; set; }
    }
}
