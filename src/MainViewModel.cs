/*
 * Main menu model. It loads menu strings, reads the current user once at construction, reports any
 * running log, and starts syncs.
 */
namespace Chronos {
    public class MainViewModel: BaseViewModel {
        ISyncService _syncService;
        public UserInfo  CurrentUser { get; private set;}

        public MainViewModel(IGeneralService service, ISyncService syncService) {
            _service = service;
            _syncService = syncService;
            Keys = "'log_out','planification','timer','messages','history','map','sync','settings','contacts'";
            FillStrings();
            CurrentUser = _service.GetCurrentUser();
        }

        /// <summary>
        /// Unlike CurrentUser, this reads the UserInfo row again on every call.
        /// </summary>
        public UserInfo CurrentUserId() {
            return _service.GetCurrentUser();
        }

        public int? CurrentTaskId() {
            
            return _service.GetCurretnTaskIdIfAny();
        }

        public void FullSyncWithoutActivities() {
            _syncService.FullSyncWithoutActivities();
            // Strings are reloaded after the sync, so Loc uses the content rows present
            // afterwards.
            FillStrings();
        }

        public void SyncActivities() {
            _syncService.SyncActivities();
        }
    }
}
