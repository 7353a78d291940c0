using System;
using System.Collections.Generic;

namespace Chronos
{
    /// <summary>
    /// Local data access used by the screens.
    /// </summary>
    public interface IGeneralService
    {
        bool IsActivityEditEnabled();

        /// <summary>
        /// Gets a single Job entity.  When app is locked, no jobs are selectable. 
        /// </summary>
        /// <param name="jobId">Job ID as in external database</param>
        /// <returns>A single Job entity.</returns>
        Job GetSingleTask(int jobId);
        
        /// <summary>
        /// Gets a single Activity entity model. When app is locked, no jobs are selectable. 
        /// </summary>
        /// <returns> Entity model of Activity.</returns>
        TimeLogModel GetSingleJob();
       
        /// <summary>
        /// Gets all available job objects matching with query
        /// </summary>
        /// <param name="query">Query to be searched for.</param>
        /// <returns>A list of Job objects</returns>
        List<Job> GetJobs(string query);

        /// <summary>
        /// Gets all the tesks objects matching with the query and jobId.
        /// </summary>
        /// <param name="query">Query to be searched for.</param>
        /// <param name="jobId">job ID for the jobs for selecting the Task.</param>
        /// <returns>A list of Job objects</returns>
        List<Job> GetTaskForSelector(string query, int? jobId = null);

        /// <summary>
        /// Gets a list of all Agendas that are set to a specific date.
        /// </summary>
        /// <param name="date">date to search Agendas for.</param>
        /// <returns> Entity model of agendas.</returns>
        List<Agenda> GetAgendas(DateTime? date = null);

        /// <summary>
        /// Save Activity and locks the save function until HH:mm of the same day.
        /// Saves or updates an TimeLogModel.
        /// </summary>
        /// <param name="log">timelog that needs to be saved.</param>
        /// <returns>The Unique Identifier since log is stored in local db.</returns>
        int SaveTask(TimeLogModel log);

        /// <summary>
        /// Check if there exists unsynced tasks in local db.
        /// </summary>
        bool UnsyncedTasksExists();

        /// <summary>
        /// Gets a single task from local db.
        /// </summary>
        /// <param name="id">The Unique Identifier of the task.</param>
        /// <returns> Returns a single task from local db.</returns> 
        TimeLogModel GetTask(int id);

        /// <summary>
        /// Gets single Task of from local db
        /// </summary>
        /// <param name="taskId">the ID of the task</param>
        /// <param name="jobId">the ID of the job</param>
        /// <returns>Returns a single task from local db.</returns> 
        TimeLogModel GetTaskById(int taskId, int jobId);

        /// <summary>
        /// Gets all tasks from local db.
        /// </summary>
        /// <param name="date">date to search for.</param>
        /// <returns>All tasks from local db that match with date.</returns>
        List<TimeLogModel> GetTasks(DateTime date);


        /// <summary>
        /// Gets the id of the currently running timer (if there is one).
        /// </summary>
        /// <returns>a task _id, NULL in case there exixts no runing timer.</returns>
        int? GetCurretnTaskIdIfAny();

        /// <summary>
        /// Gets the currently running timer (if there is one).
        /// </summary>
        /// <returns>a TimeLogModel, NULL in case there exixts no runing timer.</returns>
        TimeLogModel GetCurretnTaskIfAny();

        /// <summary>
        /// Gets all un-synced tasks.
        /// </summary>
        /// <returns>All unsynced tasks.</returns>
        List<TimeLogModel> GetUnsyncedTasks();

        /// <summary>
        /// Loads a content strings For a passed set of keys.
        /// </summary>
        /// <param name="keys">The keys to search for.</param>
        /// <returns>A list of content texts mnatching the keys.</returns>
        Dictionary<string, string> GetContentStrings(string keys);

        /// <summary>
        /// Messages stored locally.
        /// </summary>
        List<Message> GetMessages();
       
        UserInfo GetCurrentUser();
        void SaveMessage(Message mess);
        void UpdateMessage(Message mess);

        /// <summary>
        /// May return null, and callers treat null as location off.
        /// </summary>
        Config GetLocalizationConfig( );
        /// <summary>
        /// 1 enables location and 0 disables it.
        /// </summary>
        void SetLocationConfigValue(int val);
        int GetNotificationCount();
        void UpdateNotificationCount(int count);
        List<ContactUser> GetUsers();
        /// <summary>
        /// Matches media either by server id or by local activity id.
        /// </summary>
        List<ActivityMedia> GetActivityMedia(int activityID, int activityLocalID);
        UserInfo GetUser();
        /// <summary>
        /// Used to give new local media the next id.
        /// </summary>
        int GetMaxActivityMediaID();
        void SaveActivityMedia(ActivityMedia media);
        void SaveActivityMedia(ActivityMediaDTO[] data);
    }
}
