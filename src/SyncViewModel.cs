/*
 * Sync screen model. It loads its strings, lists logs awaiting upload, and runs an activity sync
 * whose outcome is shown through DisplayText.
 */
using System;
using System.Collections.Generic;

namespace Chronos {
    public class SyncViewModel: BaseViewModel {
        ISyncService _syncService;

        public string DisplayText { get; set; }

        public SyncViewModel(IGeneralService service, ISyncService syncService) {
            _service = service;
            _syncService = syncService;
            Keys = "'sync','sync_completed','no_data_to_transfer','edit','work','vacation','sick_leave'";
            FillStrings();

        }

        public List<TimeLogModel> FillData() {
            return _service.GetUnsyncedTasks();
        }
        /// <summary>
        /// DisplayText is cleared, then holds the text SyncActivities returns, or only the
        /// exception message if the sync throws.
        /// </summary>
        public void SyncData(Languages lang) {
            DisplayText = "";
            try {
                DisplayText += _syncService.SyncActivities();
            } catch (Exception ex) {
                DisplayText = ex.Message;
            }
        }
    }
}
