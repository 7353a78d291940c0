/*
 * Backs the planning screen. Agenda is the SQLite row for a planned slot, AgendaDTO and
 * AgendaResponse carry agendas from the server JSON, and PlanificationViewModel loads agendas and
 * logged activities for a selected day. The sync methods call the sync service, and the local
 * reads then supply what is displayed. After an activity sync, the edit permission is read again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Chronos
{
    #region models 

    public class Agenda
    {
        #region datamodel
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int AgendaId { get; set; }
        public DateTime DateBegin { get; set; }
        public DateTime DateEnd { get; set; }
        public string Description { get; set; }
        public int JobID { get; set; }
        public int TaskID { get; set; }
        public string JobDescription { get; set; }
        public string TaskDescription { get; set; }
        #endregion datamodel
        /// <summary>
        /// Duration is in hours, taken from the minute difference: 08:00 to 09:30 gives 90/60 =
        /// 1.5. It is negative when DateEnd comes before DateBegin.
        /// </summary>
        [SQLite.Ignore]
        public double Duration => (DateEnd - DateBegin).TotalMinutes/60d;
        #region planification
        /// <summary>
        /// Not stored in the database, so it is null on every row read back.
        /// </summary>
        [SQLite.Ignore]
        public Overlapping? Overlapping { get; set; }
        #endregion planification
    }

    public class UpdateActivityRequest
    {
        public DateTime DateBegin { get; set; }
        public DateTime DateEnd { get; set; }
    }
    #endregion models

    #region dtos

    public class AgendaDTO
    {
        [JsonProperty("datebegin")]
        public string DateBegin { get; set; }
        [JsonProperty("dateend")]
        public string DateEnd { get; set; }
        [JsonProperty("jobID")]
        public int JobID { get; set; }
        [JsonProperty("job")]
        public string JobDescription { get; set; }
        [JsonProperty("taskID")]
        public int TaskID { get; set; }
        [JsonProperty("task")]
        public string TaskDescription { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
    }

    public class AgendaResponse : BaseResponse
    {
        [JsonProperty("Agenda")]
        public AgendaDTO[] Agendas { get; set; }
    }
    #endregion
    public class PlanificationViewModel : BaseViewModel
    {
        private ISyncService _syncService;

        public List<Agenda> Agendas { get; set; }
        public List<TimeLogModel> Tasks { get; set; }
        public DateTime SelectedDate { get; set; }

        /// <summary>
        /// Keeps the agendas that start on the selected calendar day, drops zero-length ones and
        /// sorts the rest by start time. The result is null when Agendas has not been loaded. It is
        /// recomputed on every read, so changing SelectedDate changes the result.
        /// </summary>
        public List<Agenda> TodaysAgendas => Agendas?.Where(x =>
        x.DateBegin.Date == SelectedDate.Date && x.Duration != 0
        ).OrderBy(x=>x.DateBegin).ToList();
        public readonly string DateFormat = "dd MMMMM yyyy";
        public bool CanEditActivities { get; set; }

        public PlanificationViewModel(IGeneralService service, ISyncService syncService) : base()
        {
            _service = service;
            _syncService = syncService;
            SelectedDate = DateTime.Now;
            Keys = "'sync','done','today','history','activity_journal_message','edit','work','vacation','sick_leave','planification','hours','schedule','sync_error'";
            FillStrings();
            CanEditActivities = _service.IsActivityEditEnabled();
        }

        /// <summary>
        /// Success here means the agenda sync threw no exception. Any exception is swallowed and
        /// reported as false.
        /// </summary>
        public bool SynAgendas()
        {
            try
            {
                _syncService.SyncAgendas();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads agendas from local storage with no date argument and reports whether a list came
        /// back.
        /// </summary>
        public bool GetAgendas()
        {
            Agendas = _service.GetAgendas();
            return Agendas != null;
        }

        /// <summary>
        /// Content is synced before jobs, and the content result is ignored.
        /// </summary>
        public void SyncContent()
        {
            _syncService.SyncContent();
            _syncService.SyncJobs();
        }

        /// <summary>
        /// CanEditActivities is captured at construction, so it is read again after syncing.
        /// Without this, the flag would keep its old value.
        /// </summary>
        public void SyncActivities()
        {
            _syncService.SyncActivities();
            CanEditActivities = _service.IsActivityEditEnabled();
        }

        /// <summary>
        /// Caches the day's tasks in Tasks as well as returning them.
        /// </summary>
        public List<TimeLogModel> GetTasks(DateTime date)
        {
            Tasks = _service.GetTasks(date);
            return Tasks;
        }
    }
}
