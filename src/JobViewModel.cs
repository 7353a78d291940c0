/*
 * Job picker model. It loads its strings, lists all jobs converted to customers by ToCustomers and
 * keeps them in Customers, lists tasks optionally for one job, and starts a job sync.
 */
using System.Collections.Generic;

namespace Chronos {
    public class JobViewModel: BaseViewModel {
        ISyncService _syncService;

        public List<Customer> Customers { get; set; }

        public JobViewModel(IGeneralService service, ISyncService syncService) {
            _service = service;
            _syncService = syncService;
            Keys = "'sync','choose_job'";
            FillStrings();
        }

	    public List<Customer> GetJobs() {
            Customers = (_service.GetJobs(null)).ToCustomers();
            return Customers;
		}

		public void SyncJobs() {
            _syncService.SyncJobs();
        }

        public List<Job> GetTasks(int? jobId = null) {
            // Zero counts as no job, so every task is listed.
            jobId = (jobId == null || jobId == 0) ? null : jobId;
            return _service.GetTaskForSelector(null, jobId);
        }
    }
}
