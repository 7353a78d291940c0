/*
 * Backs the activity detail screen: it edits one TimeLogModel, saves and sends it, and manages the
 * photos attached to it. A photo added before the activity has a server or local id is held in
 * imagesToUpload and merged into TaskMedia for display, and SaveModel later uploads it against the
 * saved activity's server id. Every upload goes through SendAndActivityMedia, which falls back to
 * an image file plus an unsynced ActivityMedia row. LocalizationConfig is read once at
 * construction and drives LocationIsEnabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Chronos
{
    public class TaskDetailsViewModel : BaseViewModel
    {
        private ISyncService _syncService;
        private IPlatformHelper _platformHelper;
        public Config LocalizationConfig;
        public List<ActivityMedia> TaskMedia;
        public TimeLogModel Task { get; set; }

        /// <summary>
        /// True only when a config was loaded and its Value is 1.
        /// </summary>
        public bool LocationIsEnabled => LocalizationConfig != null && LocalizationConfig.Value == 1;
        /// <summary>
        /// Holds photos waiting for the activity to be saved. SaveModel empties it after handing
        /// them on.
        /// </summary>
        public List<ImageToUploadModel> imagesToUpload = new List<ImageToUploadModel>();

        public TaskDetailsViewModel(IGeneralService service, ISyncService syncService, IPlatformHelper platformHelper) : base()
        {
            _service = service;
            _syncService = syncService;
            _platformHelper = platformHelper;
            Keys = "'done','timer_is_running_yet','choose_job','job','note','write_comm_here','timer','fill_job','create_task','start','complete','timer_geo_please_enable','timer_geo_title','On','Off','duration_error','change_endtime','change_enddate','endtime_error','change_starttime','select_starttime','save','company','description','task','select_task','saving','time_log','note','today','add_start','add_end','fill_task','start','starttime_error','new_activity','edit_activity','image_new_buttonname','image_new_text','image_screen_title','image_upload_open','image_start_add','image_add_photo_saving','image_add_gallery','image_numbering','image_ajout_annuler'";
            FillStrings();
            LocalizationConfig = service.GetLocalizationConfig();
            Task = new TimeLogModel();
            TaskMedia = new List<ActivityMedia>();
        }

        /// <summary>
        /// Asks the service on every read rather than caching the result.
        /// </summary>
        public bool TaskIsRunning
        {
            get
            {
                return _service.GetCurretnTaskIdIfAny() != null;
            }
        }
        /// <summary>
        /// Order matters: the task is saved, then sent, then read back to get the ExternalID that
        /// the queued photos need. The queue is emptied once they are uploaded.
        /// </summary>
        public int SaveModel()
        {
            // The duration is set only when an end date exists: 09:00 to 10:30 gives 5,400,000 ms.
            if (Task.EndDate != null)
            {
                Task.DurationInMilliseconds = (decimal)(Task.EndDate.Value - Task.StartDate).TotalMilliseconds;
            }
            int taskID = _service.SaveTask(Task);
            _syncService.SendActivities(taskID);
            var data = _service.GetTask(taskID);
            // If the send left data.ExternalID not positive, each queued photo is stored locally
            // instead of being uploaded.
            if (imagesToUpload.Count() > 0)
            {
                UploadImages(taskID, data.ExternalID);
                imagesToUpload.Clear();
            }
            return taskID;
        }

        public TimeLogModel GetSingleJob()
        {
            return _service.GetSingleJob();
        }
        public Job GetSingleTask(int jobId)
        {
            return _service.GetSingleTask(jobId);
        }

        public bool GetTask(int id)
        {
            Task = _service.GetTask(id);
            return Task != null;
        }

        public bool GetTaskById(int taskId, int jobId)
        {
            Task = _service.GetTaskById(taskId, jobId);
            return Task != null;
        }

        /// <summary>
        /// Always rebuilds TaskMedia. Stored media are loaded only when one of the ids is positive.
        /// Each queued photo is then appended with only its bytes and the current time. The method
        /// always returns true.
        /// </summary>
        public bool FillTaskMedia(int taskId, int taskLocalID)
        {
            TaskMedia = new List<ActivityMedia>();
            if (taskId > 0 || taskLocalID > 0)
            {
                TaskMedia = _service.GetActivityMedia(taskId, taskLocalID);
            }
            foreach (var item in imagesToUpload)
            {
                TaskMedia.Add(new ActivityMedia { ImageData = item.Data, ActMediaTimestamp = DateTime.Now });
            }
            return true;

        }

        /// <summary>
        /// Uploads at once if the server id is known, keeps the photo on the device for the next
        /// sync if only the local id is; otherwise the photo is queued. Returns null on success or
        /// the exception message on failure.
        /// </summary>
        public string UploadImage(byte[] imagecontent, int? externalID = null, int? taskLocalID = null)
        {
            try
            {
                if ((externalID != null && externalID > 0)
                    || (taskLocalID != null && taskLocalID > 0)
                    || (Task != null && Task.ExternalID != 0))
                {
                    // Ids that are not passed fall back to the current Task's server and local
                    // ids.
                    SendAndActivityMedia(imagecontent, DateTime.Now, externalID ?? Task?.ExternalID, taskLocalID ?? Task.ID);
                }
                else
                {
                    imagesToUpload.Add(new ImageToUploadModel { Data = imagecontent, CreateDate = DateTime.Now });
                }
                // Refreshes the displayed media after either path, so a queued photo appears at
                // once.
                FillTaskMedia(externalID ?? Task.ExternalID, taskLocalID ?? Task.ID);
                return null;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Hands every queued photo to SendAndActivityMedia with its capture time and the given
        /// server and local ids.
        /// </summary>
        private void UploadImages(int taskID, int externalID)
        {
            foreach (var img in imagesToUpload)
            {
                SendAndActivityMedia(img.Data, img.CreateDate, externalID, taskID);
            }
        }


        /// <summary>
        /// A photo whose activity has no server id yet, or whose upload fails, is saved to local
        /// storage to be sent later.
        /// </summary>
        private void SendAndActivityMedia(byte[] imagecontent, DateTime createDate, int? externalID = null, int? activityId = null)
        {
            // An upload is tried only for a positive server id. Otherwise response stays null and
            // the image goes straight to local storage.
            var response = (externalID ?? Task.ExternalID) > 0 ? _syncService.SendActivityMediaAsync(imagecontent,
                       externalID ?? Task.ExternalID,
                       createDate) : null;
            // On success the returned media records are saved locally. A success without records
            // saves nothing and keeps no local copy.
            if (response != null && response.Success && response.ActivityMedia != null)
            {
                _service.SaveActivityMedia(response.ActivityMedia);
            }
            if (response == null || !response.Success)
            {
                SaveImageInLocalStorage(imagecontent, externalID, activityId);

            }
        }

        /// <summary>
        /// Writes the image under a new GUID file name ending in .jpeg, then records an unsynced
        /// ActivityMedia row that points to the file. The row's id is one past the current maximum,
        /// for example 41 when the largest stored id is 40. If the platform save fails, nothing is
        /// recorded and the photo is not kept.
        /// </summary>
        private void SaveImageInLocalStorage(byte[] imagecontent, int? externalID = null, int? activityId = null)
        {
            var response = _platformHelper.SaveImageToLocalStorage(imagecontent, Guid.NewGuid().ToString() + ".jpeg");
            if (response.Success)
            {
                var maxId = _service.GetMaxActivityMediaID();
                var saveImage = new ActivityMedia
                {
                    ActMediaID = maxId + 1,
                    ActivityID = externalID ?? Task.ExternalID,
                    ActMediaTimestamp = DateTime.Now,
                    IsSynced = false,
                    ImageLocalPath = response.LocalPath,
                    ActivityLocalID = activityId ?? Task.ID
                };
                _service.SaveActivityMedia(saveImage);
            }
        }
    }

    /// <summary>
    /// Holds the bytes and capture time of one queued photo.
    /// </summary>
    public class ImageToUploadModel { public byte[] Data { get; set; } public DateTime CreateDate { get; set; } }
}
