using System.IO;

namespace Chronos.Stubs
{
    /// <summary>
    /// Stand-in for the phone's ISQLiteHelperService (not a device): the database file lies in the
    /// folder given to the constructor.
    /// </summary>
    public class SQLiteHelperService : ISQLiteHelperService
    {
        readonly string _folder;

        public SQLiteHelperService(string folder)
        {
            _folder = folder;
            Directory.CreateDirectory(folder);
        }

        public string GetDBPath()
        {
            return Path.Combine(_folder, "chronos.db3");
        }
    }
}
