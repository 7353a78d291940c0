/*
 * Declares one method that returns the database file path.
 */
namespace Chronos
{
    public interface ISQLiteHelperService
    {
        string GetDBPath();
    }
}
