/*
 * Timer screen model holding the log being edited, its media and the localization Config. Saving
 * stores the log, then asks the sync service to send it. Images go straight to the server when the
 * log has a server ID and the upload succeeds. Otherwise they become local files, recorded as
 * unsynced media rows.
 */
using System;
using System.Collections.Generic;

namespace Chronos {
	public class TimeLogViewModel: BaseViewModel {
		ISyncService _syncService;
        IPlatformHelper _platformHelper;
        public List<ActivityMedia> TaskMedia;

        public Config LocalizationConfig;

        public TimeLogModel Model { get; set; }

        /// <summary>
        /// Location is on only when the config row exists and has Value 1.
        /// </summary>
        public bool LocationIsEnabled {get { return LocalizationConfig != null && LocalizationConfig.Value == 1;}}


		public TimeLogViewModel(IGeneralService service, ISyncService syncService, IPlatformHelper platformHelper) {
			_service = service;
            _syncService = syncService;
            _platformHelper = platformHelper;
            Model = new TimeLogModel();
            Keys = "'saving','choose_job','task','job','note','write_comm_here','timer','fill_job','create_task','start','complete','timer_geo_please_enable','timer_geo_title','On','Off','image_timer_running_buttonname','image_new_buttonname','image_new_text','image_screen_title','image_upload_open','image_start_add','image_add_photo_saving','image_add_gallery','images','image_timer_running_numbering','image_ajout_annuler' ";
            FillStrings();
            LocalizationConfig = service.GetLocalizationConfig();
		}

        public void FillModel(int id) {
            Model = _service.GetTask(id);
            FillTaskMedia();
        }

        public void FillTaskMedia() {
            TaskMedia = _service.GetActivityMedia(Model.ExternalID, Model.ID);
        }

        /// <summary>
        /// Saving comes first, so the sync service gets the stored ID to send.
        /// </summary>
        public int SaveModel() {
            var id = _service.SaveTask(Model);
            _syncService.SendActivities(id);
            return id;
        }

        /// <summary>
        /// Returns false without writing when the value already matches. Otherwise it saves the
        /// value and re-reads the config, so LocationIsEnabled follows the change.
        /// </summary>
        public bool UpdateConfic(int useLocation) {
            if (LocalizationConfig != null && LocalizationConfig.Value == useLocation) {
                return false;
            }
            _service.SetLocationConfigValue(useLocation);
            LocalizationConfig = _service.GetLocalizationConfig();
            return true;
        }

        /// <summary>
        /// Returns null on success, or the exception text on failure. A successful reply stores its
        /// media, a missing or failed reply falls back to local storage, and a success without
        /// media stores nothing. The media list is reloaded afterwards.
        /// </summary>
        public string UploadImage(byte[] imagecontent) {
            try {
                if (Model != null &&  Model.ExternalID != 0) {
                    var resp =_syncService.SendActivityMediaAsync(imagecontent, Model.ExternalID, DateTime.Now);
                    if (resp != null && resp.Success && resp.ActivityMedia != null) {
                        _service.SaveActivityMedia(resp.ActivityMedia);
                    } else if (resp == null || !resp.Success) {
                        SaveImageInLocalStorage(imagecontent, Model.ExternalID, Model.ID);
                    }
                } else {
                    SaveImageInLocalStorage(imagecontent, Model.ExternalID, Model.ID);
                }

                TaskMedia = _service.GetActivityMedia(Model.ExternalID, Model.ID);
            } catch (Exception ex) {
                return ex.Message;
            }
            return null;
        }

        /// <summary>
        /// Names the file with a new GUID. A row is added only when the file is saved, with
        /// ActMediaID one above the current maximum, IsSynced false and the local path.
        /// </summary>
        void SaveImageInLocalStorage(byte[] imagecontent, int? externalID, int? activityId) {
            var resp = _platformHelper.SaveImageToLocalStorage(imagecontent, Guid.NewGuid().ToString() + ".jpeg");
            if (resp.Success) {
                var maxMediaId = _service.GetMaxActivityMediaID();

                var media = new ActivityMedia {
                    ActMediaID = maxMediaId + 1,
                    ActivityID = externalID ?? -1,
                    ActMediaTimestamp = DateTime.Now,
                    IsSynced = false,
                    ImageLocalPath = resp.LocalPath,
                    ActivityLocalID = activityId ?? -1,
                };
                _service.SaveActivityMedia(media);
            }
        }
    }
}
