/*
 * Backs the app information screen. It loads the texts for its listed keys and reads the location
 * config once at construction, so that the location state shown is the one stored at that time.
 */
using static System.Environment;

namespace Chronos
{
    public class AppInfoViewModel : BaseViewModel
    {
        public Config _systemConfig;
        private ISyncService _syncService;
        public AppInfoViewModel(IGeneralService service, ISyncService syncService) : base()
        {
            _service = service;
            _syncService = syncService;
            Keys = "'info_localisation_app','information_title','info_user','info_version','brand','info_model','info_os','info_latitude','info_longitude','info_localisation','user_id_number'";
            FillStrings();
            _systemConfig = service.GetLocalizationConfig();
        }
        public bool IsAppLocationEnabled()
        {
            // This is true only when a config was loaded and its Value equals 1. A null config
            // gives false.
            return _systemConfig?.Value == 1;
        }
    }
}
