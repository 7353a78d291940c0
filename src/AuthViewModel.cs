/*
 * Screen logic for the two-step sign-in. It checks the user ID, then the code, registers the
 * device push token when the server's token list lacks it, and on logout runs the sync service's
 * token step before local data is cleared.
 */
using System;
using System.Linq;

namespace Chronos
{
    public class AuthViewModel: BaseViewModel
    {
		private IAuthService _authService;
		private ISyncService _syncService;
        public AuthViewModel(IAuthService service,IGeneralService genService,ISyncService syncService)
        {
			_authService = service;
			_service = genService;
			_syncService = syncService;

			// Each resource name is wrapped in single quotes and joined with commas. Keys is set
			// before FillStrings runs.
			Keys=string.Join(",","'not_valid_id'","'not_valid_code'","'verify_id'","'next'","'verify_code'",
                "'done'","'sync_error'","'sync'");

			FillStrings();
        }

       public bool ValidateUserID(string userID)
       {
            return _authService.ValidateUser(userID);
       }

       public bool ValidateCode(string username,string code,string token=null)
       {
        // The variable holds the token string returned by ValidateUserCode. A non-null value means
        // the code was accepted.
        var firebaseToken = _authService.ValidateUserCode(username, code);
        if (firebaseToken != null)
        {
            /*вызывать регистрацию токена на сервере
             * если токен получен непустой 
             * и в токенах которые возвращаются с сервера нет этого токена*/
            if (!string.IsNullOrEmpty(token) && !firebaseToken.Contains(token))
            {
                _syncService.RegisterFCMToken(token, false);
            }
                return true;
        }
            return false;
       }

        public void LogOut()
        {
            // Runs before the local tables are deleted.
            _syncService.FillAndRegisterFCMToken(true);
            _authService.LogOut();
        }
    }
}
