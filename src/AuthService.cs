/*
 * Signs users in and out against the auth service and the local database. Both validation steps
 * post an empty body, with the user name, and the code when given, in the query string. A
 * successful code check replaces the stored UserInfo row, and LogOut empties the user-data tables.
 */
using System.Linq;

namespace Chronos
{
    public class AuthService : IAuthService
    {
		private ChronosDatabase _database;
		private IAPIProvider _apiProvider;
		private IPlatformHelper _plHelper;
		public AuthService (ChronosDatabase database, IAPIProvider apiProvider,IPlatformHelper plHelp)
		{
			
			_database = database;
		   _apiProvider = apiProvider;
			_plHelper = plHelp;
		}


        /// <summary>
        /// Post sets Success from the HTTP status alone, so any 2xx reply counts as a valid ID
        /// whatever the body holds.
        /// </summary>
        public bool ValidateUser(string userID)
        {
            var valid = DoPost(userID, null);
            if (valid!=null && valid.Success == true)
            {
                return true;
            }

            return false;
        }

       
        /// <summary>
        /// Returns the server's device-token string once an auth key is issued, and null otherwise.
        /// </summary>
        public string ValidateUserCode(string username, string code)
        {
            var result = DoPost(username, code);
            if (result != null && result.Authkey!=null)
            {
				// Old rows are removed before the insert, so the new user ends up as the only
				// UserInfo row.
				_database.Execute("delete from UserInfo");
				// IsAdmin is stored as a flag that is true only when Role equals
				// Constants.RoleAdmin.
				_database.Insert(new UserInfo() { AuthToken = result.Authkey, 
					UserName = username ,ID=result.UserId,Role=result.Role,IsAdmin= result.Role==Constants.RoleAdmin});

                return result.DeviceTokens;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Clears the user-data tables but leaves ContentModel and ActivityMedia rows in place, so
        /// seeded text resources stay after sign-out.
        /// </summary>
        public void LogOut()
        {
			_database.DeleteAll<Agenda>();
			_database.DeleteAll<UserInfo>();
			_database.DeleteAll<Job>();
			_database.DeleteAll<TimeLogModel>();
			_database.DeleteAll<SyncModel>();
			_database.DeleteAll<Message>();
            _database.DeleteAll<Config>();
            _database.DeleteAll<ContactUser>();
            _database.DeleteAll<FCMConfig>();




            _database.Execute("delete from UserInfo; delete from TimeLogModel; \n            delete from Messsage; delete from Job; delete from SyncModel; delete from Agenda");
        }

        private AuthResponse DoPost(string userName, string password)
        {
			// With userName "u1" and password "42" the query is "?username=u1&password=42". With a
			// null or empty password only the username part is added.
			var url = Constants.AuthURL+string.Format("?username={0}{1}", userName, string.IsNullOrEmpty(password) ? "" : "&password=" + password);
			return _apiProvider.Post<AuthResponse>(url, "");
        }


	}
}
