/*
 * Local data access over a ChronosDatabase for jobs and tasks, time logs, agendas, messages,
 * users, media, and Config rows held at fixed IDs from Constants. Most reads are SQL whose columns
 * fill model properties by name, so the select list decides which fields a result carries. Saving
 * a log clears IsSynced, so the unsynced queries return it again. Several Config reads fall back
 * to defaults when a row is missing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;

namespace Chronos {
    public class GenetalService: IGeneralService {
        ChronosDatabase _database;
        IPlatformHelper _plHelper;

        public GenetalService(ChronosDatabase database, IPlatformHelper plHelper) {
            _database = database;
            _plHelper = plHelper;
        }

        /// <summary>
        /// Null or empty text lists every job sorted by description, ignoring case. Otherwise the
        /// text is bound twice as a substring test on JobDescription or Location, so 'ware' matches
        /// a Location of 'Warehouse'.
        /// </summary>
        public List<Job> GetJobs(string query) {
            if (string.IsNullOrEmpty(query)) {
                return _database.Query<Job>("Select * from Job Order by JobDescription COLLATE NOCASE").ToList();
            } else {
                return _database.Query<Job>("Select * from Job where JobDescription like '%' || ? || '%' or Location like '%' || ? || '%' Order by JobDescription COLLATE NOCASE", query, query).ToList();
            }
        }

        /// <summary>
        /// Grouping by JobID leaves one row per distinct job, so a row comes back only when exactly
        /// one job exists. No jobs or several jobs give null.
        /// </summary>
        public TimeLogModel GetSingleJob() {
            string query = "Select * from Job Group By JobID";
            var job = _database.Query<TimeLogModel>(query);
            if (job != null && job.Count == 1) {
                return job.First();
            } else {
                return null;
            }
        }

        /// <summary>
        /// With a date, only agendas whose DateBegin falls on that calendar day are kept, compared
        /// through SQLite date() against an invariant yyyy-MM-dd string. Without a date, all
        /// agendas are returned.
        /// </summary>
        public List<Agenda> GetAgendas(DateTime? date = null) {
            var dateQuery = date != null ? "where date(DateBegin) = '" + ((DateTime)date).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'" : "";
            return _database.Query<Agenda>("Select * from Agenda " + dateQuery);
        }

        /// <summary>
        /// Null when no Job row has this task and job pair.
        /// </summary>
        public TimeLogModel GetTaskById(int taskId, int jobId) {
            // Only job and task columns are selected, so the returned model has no log ID, dates
            // or note set.
            string query = string.Format(@"Select 
                                j.JobDescription,
                                j.JobID,
                                j.CustomerDescription,
                                j.TaskDescription,
                                j.TaskID,
                                j.TaskType
                           from Job j 
                           where j.TaskID={0} and j.JobID={1}", taskId, jobId);
            return _database.Query<TimeLogModel>(query).FirstOrDefault();
        }

        /// <summary>
        /// Every save clears IsSynced, so the log is listed as unsynced again. An ID above zero
        /// updates the stored row, and anything else inserts a new one. The ID is read from the
        /// model after the write.
        /// </summary>
        public int SaveTask(TimeLogModel log) {
            log.IsSynced = false;
            if (log.ID > 0) {
                _database.Update(log);
            } else {
                _database.Insert(log);
            }
            return log.ID;
        }

        /// <summary>
        /// Returns the job's task only when the job has exactly one, with just TaskID and
        /// TaskDescription filled.
        /// </summary>
        public Job GetSingleTask(int jobId) {
            string query = string.Format(@"Select 
                                 TaskID,
                                 TaskDescription
                           from Job where JobID = {0}", jobId);
            var tasks = _database.Query<Job>(query);
            if (tasks.Count == 1) {
                return tasks.First();
            } else {
                return null;
            }
        }

        /// <summary>
        /// Without search text, the job filter is the WHERE clause itself. With text, it becomes an
        /// AND after the bracketed task, job or location match. For example, jobId 7 and 'pa' give
        /// where (three substring tests on 'pa') and JobID = 7.
        /// </summary>
        public List<Job> GetTaskForSelector(string query, int? jobId = null) {
            var jobQuery = jobId == null ? "" : string.Format("where JobID = {0}", jobId.Value);
            if (string.IsNullOrEmpty(query)) {
                return _database.Query<Job>("Select * from Job " + jobQuery + " Order by TaskDescription COLLATE NOCASE").ToList();
            } else {
                jobQuery = jobQuery.Replace("where", "and");
                return _database.Query<Job>("Select * from Job where (TaskDescription like '%' || ? || '%' Or JobDescription like '%' || ? || '%' or Location like '%' || ? || '%') " + jobQuery + " Order by TaskDescription COLLATE NOCASE", query, query, query).ToList();
            }
        }

        /// <summary>
        /// The left join keeps the log even when its job row is gone; null if no log has this ID.
        /// </summary>
        public TimeLogModel GetTask(int logId) {
            var query = string.Format(@"Select 
                                tm.*, 
                                j.JobDescription,
                                j.JobID,
                                j.CustomerDescription,
                                j.TaskDescription,
                                j.TaskType
                           from TimeLogModel tm 
                           Left join Job j on tm.TaskID=j.TaskID and tm.JobID=j.JobID
                           where tm.ID={0}", logId);

            // LastOrDefault takes the final row when the join yields more than one row for this
            // log.
            return _database.Query<TimeLogModel>(query).LastOrDefault();
        }

        /// <summary>
        /// Keeps logs whose EndDate lies in the 24 hours starting at date, latest end first, with
        /// both bounds written as invariant yyyy-MM-dd HH:mm:ss. Running logs have no EndDate, so
        /// they never match.
        /// </summary>
        public List<TimeLogModel> GetTasks(DateTime date) {
            var queryFrom = date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            var queryTo = date.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            var query = @"Select 
                                tm.ID,
                                tm.StartDate,
                                tm.EndDate,
                                tm.Note,
                                tm.DurationInMilliseconds,
                                j.TaskDescription,
                                j.TaskType,
                                j.TaskID,
                                j.JobID
                          from TimeLogModel tm 
                          Left join Job j on tm.TaskID=j.TaskID and tm.JobID=j.JobID
                          where tm.EndDate >= '"+queryFrom+"' and tm.EndDate <'"+queryTo+@"' 
                          order by tm.EndDate Desc";
            return _database.Query<TimeLogModel>(query);
        }

        public List<TimeLogModel> GetUnsyncedTasks() {
            // Returns logs with IsSynced 0, plus logs tied by ActivityLocalID to at least one
            // unsynced ActivityMedia row, newest ID first.
            var query = @"Select 
                                tm.*,
                                j.JobID,
                                j.TaskID,
                                j.TaskDescription as TaskDescription
                           from TimeLogModel tm
                           Left join Job j on tm.TaskID=j.TaskID and tm.JobID=j.JobID
                           where IsSynced=0 or tm.ID in (Select a.ActivityLocalID from ActivityMedia a where a.IsSynced=0) 
                           Order by ID desc";
            return _database.Query<TimeLogModel>(query);
        }

        /// <summary>
        /// A running log has no EndDate. If several are open, the highest ID wins, and null means
        /// none is running.
        /// </summary>
        public TimeLogModel GetCurretnTaskIfAny() {
            return _database.Query<TimeLogModel>("Select * from TimeLogModel where EndDate is null order by ID desc").FirstOrDefault();
        }

        /// <summary>
        /// Checks only the logs' IsSynced flag, so unsynced media alone do not count here, unlike
        /// in GetUnsyncedTasks.
        /// </summary>
        public bool UnsyncedTasksExists() {
            var query = @"Select * from TimeLogModel tm where IsSynced=0";

            return _database.Query<TimeLogModel>(query).Count() > 0;
        }

        /// <summary>
        /// Value is an integer, so zero reads as false and any other number as true. Any exception
        /// while reading or converting the row returns true.
        /// </summary>
        public bool IsActivityEditEnabled() {
            try {
                return Convert.ToBoolean(_database.Get<Config>(Constants.ActivityEditorConfigID).Value);
            } catch (Exception) {
                return true;
            }
        }

        public int? GetCurretnTaskIdIfAny() {
            var logModel = _database.Query<TimeLogModel>("Select * from TimeLogModel where EndDate is null order by ID desc").FirstOrDefault();
            if (logModel != null) {
                return logModel.ID;
            } else {
                return null;
            }
        }

        /// <summary>
        /// keys is inserted straight into the IN clause, so it must already be comma-separated
        /// quoted names, as the view models' Keys are. For example, 'sync','edit' becomes cm.Name
        /// in ('sync','edit'). Any exception, including ToDictionary meeting a duplicate Name,
        /// leaves the dictionary empty.
        /// </summary>
        public Dictionary<string, string> GetContentStrings(string keys) {
            Dictionary<string, string> stringCollection = new Dictionary<string, string>();
            try {
                Languages lang = _plHelper.GetCurrentLang();
                string query = string.Format(@"Select * from  ContentModel cm where cm.Name in ({0}) and LangCode={1}", keys, (int)lang);
                var list = _database.Query<ContentModel>(query).ToList();
                if (list != null) {
                    stringCollection = list.ToDictionary(m => m.Name, m => m.Value);
                }
            } catch (Exception) {
             
            }
            return stringCollection;
        }


        public List<Message> GetMessages() {
            return _database.Query<Message>("Select * from Message order by DateSend");
        }

        /// <summary>
        /// Takes the first UserInfo row as the signed-in user, or null when the table is empty.
        /// </summary>
        public UserInfo GetCurrentUser() {
            return _database.Query<UserInfo>("Select * from UserInfo").FirstOrDefault();
        }

        public void SaveMessage(Message mess) {
            _database.Insert(mess);
        }

        /// <summary>
        /// Messages without a positive ID are ignored rather than inserted.
        /// </summary>
        public void UpdateMessage(Message mess) {
            if (mess.ID > 0) {
                _database.Update(mess);
            }
        }

        /// <summary>
        /// A missing localization row is created with Value 1 and then read again. TimeLogViewModel
        /// treats Value 1 as location enabled.
        /// </summary>
        public Config GetLocalizationConfig() {
            var config = _database.Query<Config>(string.Format("Select * from Config where ID={0}", Constants.LocalizationConfigID)).FirstOrDefault();
            if (config == null) {
                SetLocationConfigValue(1);
                config = _database.Query<Config>(string.Format("Select * from Config where ID={0}", Constants.LocalizationConfigID)).FirstOrDefault();
            }
            return config;
        }
        /// <summary>
        /// Inserts the localization row with val when it is absent, otherwise updates its Value.
        /// </summary>
        public void SetLocationConfigValue(int val) {
            var currentConfig = _database.Query<Config>(string.Format("Select * from Config where ID={0}", Constants.LocalizationConfigID)).FirstOrDefault();
            if (currentConfig == null) {
                currentConfig = new Config {
                    Value = val,
                    ID = Constants.LocalizationConfigID,
                };
                _database.Insert(currentConfig);
            } else {
                currentConfig.Value = val;
                _database.Update(currentConfig);
            }
        }

        /// <summary>
        /// The notification count lives in a Config row, and a missing row counts as 0.
        /// </summary>
        public int GetNotificationCount() {
            var currentConfig = _database.Table<Config>().FirstOrDefault(c => c.ID == Constants.NitificationConfigID);
            if (currentConfig == null) {
                return 0;
            }
            return currentConfig.Value;
        }

        public void UpdateNotificationCount(int count) {
            var currentConfig = _database.Table<Config>().FirstOrDefault(c => c.ID == Constants.NitificationConfigID);
            if (currentConfig == null) {
                var conf = new Config { ID = Constants.NitificationConfigID, Value = count };
                _database.Insert(conf);
            } else {
                currentConfig.Value = count;
                _database.Update(currentConfig);
            }
        }

        /// <summary>
        /// Excludes the current user by ID, then sorts by first name and, among equal names, by
        /// Role descending. It needs a UserInfo row, since curUser.ID is read directly.
        /// </summary>
        public List<ContactUser> GetUsers() {
            var curUser = GetCurrentUser();
            return _database.Query<ContactUser>(string.Format("Select * from ContactUser where UserID != {0}", curUser.ID)).OrderBy(c => c.FirstName).ThenByDescending(c => c.Role).ToList();
        }

        /// <summary>
        /// Each side of the OR applies only to a positive ID. A log with ExternalID 0 therefore
        /// still finds media attached through its local ID.
        /// </summary>
        public List<ActivityMedia> GetActivityMedia(int activityID, int activityLocalID) {
            return _database.Query<ActivityMedia>("Select * from ActivityMedia where (ActivityID > 0 and ActivityID = ?) or (ActivityLocalID>0 and ActivityLocalID=?)", activityID, activityLocalID);
        }

        /// <summary>
        /// Selects only AuthToken, so the other UserInfo fields stay unset.
        /// </summary>
        public  UserInfo GetUser() {
            return _database.Query<UserInfo>("Select AuthToken from UserInfo").FirstOrDefault();
        }

        /// <summary>
        /// Highest stored ActMediaID. TimeLogViewModel adds one to it for a new local media row.
        /// </summary>
        public int GetMaxActivityMediaID() {
            return _database.ExecuteScalar<int>("Select ActMediaID from ActivityMedia order by ActMediaID desc limit 1");
        }

        public void SaveActivityMedia(ActivityMedia media) {
            _database.InsertOrReplace(media);
        }

        /// <summary>
        /// Each server DTO is converted with ActivityMedia.FromDao and upserted one at a time.
        /// </summary>
        public void SaveActivityMedia(ActivityMediaDTO[] data) {
            foreach (var mediaItem in data) {
                _database.InsertOrReplace(ActivityMedia.FromDao(mediaItem));
            }
        }
    }
}
