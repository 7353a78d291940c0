/*
 * Declares user validation, code validation and logout operations.
 */
namespace Chronos
{
    public interface IAuthService
    {
        bool ValidateUser(string userID);
        string ValidateUserCode(string username, string code);
        void LogOut();
    }
}
