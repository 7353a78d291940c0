/*
 * Declares the server sync operations the view models use. These sync agendas, jobs, users,
 * content, activities and messages, send locations, messages and activity photos, and register the
 * notification token. The out flags report whether messages need refreshing.
 */
namespace Chronos
{
    public interface ISyncService
    {
        string FullSyncWithoutActivities();
        void SyncAgendas();
        void SyncJobs();
        string SyncUsers();
        string SyncActivities();
        string SyncActivitiesAndMessages(out bool shouldRefreshMessages);
        string SyncMessages(out bool shouldRefreshMessages);
        string GetActivities();
        string SendActivities(int id = -1);
        bool SyncContent();

        SendActivityReponse SendLocation(LocationDTO location);
        string GetMessages();

        System.Collections.Generic.List<Message> GetMessagesForAdmin(int contactId);
        int SendMessage(Message mess);
        bool RegisterFCMToken(string token, bool remove = false);
        bool FillAndRegisterFCMToken(bool remove = false);

        /// <summary>
        /// TaskDetailsViewModel calls this overload to upload one photo with its activity id and
        /// capture time. It returns the response object directly.
        /// </summary>
        GetActivityMediaResponse SendActivityMediaAsync(byte[] filecontent, int activityID, System.DateTime uploadDate);

        GetActivityMediaResponse SendActivityMediaAsync();
    }
}
