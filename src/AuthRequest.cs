/*
 * Sign-in request holding a user name and password plus the inherited version fields.
 */
namespace Chronos {
    public class AuthRequest: BaseRequest    {       
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
