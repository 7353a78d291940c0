/*
 * History screen model. It loads its four strings on construction, returns the logs that ended in
 * the 24 hours from a given time, and starts an activity sync.
 */
using System.Collections.Generic;
using System;

namespace Chronos {
    public class HistoryViewModel: BaseViewModel {
        ISyncService _syncService;

        public readonly string _dateFormat = "dd MMMMM yyyy";

        public HistoryViewModel(IGeneralService service, ISyncService syncService) {
            _service = service;
            _syncService = syncService;
            Keys = "'done','today','history','activity_journal_message'";
            FillStrings();
        }

        public void SyncActivities() {
            _syncService.SyncActivities();
        }

        public List<TimeLogModel> FillData(DateTime date) {
            return _service.GetTasks(date);
        }
    }
}
