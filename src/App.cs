namespace Chronos
{
    /// <summary>
    /// The start: the platform's code creates it with its own helpers, then builds each screen's
    /// view model from what it exposes.
    /// </summary>
    public class App
    {
        public ChronosDatabase Database { get; private set; }
        public IAPIProvider ApiProvider { get; private set; }
        public IGeneralService GeneralService { get; private set; }
        public IAuthService AuthService { get; private set; }
        public IPlatformHelper PlatformHelper { get; private set; }

        public App(ISQLiteHelperService sqliteHelper, IPlatformHelper platformHelper)
        {
            PlatformHelper = platformHelper;
            Database = new ChronosDatabase(sqliteHelper);
            ApiProvider = new APIProvider();
            GeneralService = new GenetalService(Database, platformHelper);
            AuthService = new AuthService(Database, ApiProvider, platformHelper);
        }

        /// <summary>
        /// A new one for each screen: SyncService keeps the first auth key it reads, so a
        /// long-lived one would go on syncing as the earlier user after a sign-out.
        /// </summary>
        public ISyncService CreateSyncService()
        {
            return new SyncService(ApiProvider, Database, PlatformHelper, GeneralService);
        }
    }
}
