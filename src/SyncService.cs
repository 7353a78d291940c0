/*
 * Keeps a local ChronosDatabase in step with a remote HTTP service. It pushes unsynced time logs,
 * activity media and messages, and pulls activities, media, messages, users, agendas, jobs and
 * localized content, merging each into its local table. Every request URL starts from
 * GetUrlWithTokenAndVersion, which appends the auth token that FillToken loads lazily from
 * UserInfo, plus the OS name and app version. SyncActivitiesAndMessages and SyncActivities share
 * the static SyncInProgress flag through SyncLock, so a caller arriving while another instance is
 * syncing gets an empty string back at once. Failures come back as error strings, or, in several
 * pull methods, as a rethrow after rolling back an open transaction.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Chronos
{
	public class SyncService : ISyncService
	{
		IGeneralService generalService;
		IAPIProvider _apiProvider;
		ChronosDatabase _db;
		/// <summary>
		/// Set only by FullSyncWithoutActivities and SyncContent. The sync_error lookups in
		/// GetActivities and SendActivities read it, so before either of those runs they query with
		/// the enum's default value.
		/// </summary>
		private Languages CurrentLanguage;
		IPlatformHelper _plHelper;
		string _OSName;
		string _AppVersion;
		/// <summary>
		/// Static, so it is shared by every SyncService instance; it is true while
		/// SyncActivitiesAndMessages or SyncActivities is running.
		/// </summary>
		static bool SyncInProgress;
		static readonly object SyncLock = new object();

		/// <summary>
		/// Starts empty. FillToken replaces it only while it is null or empty, so once a token is
		/// found it stays for the instance's lifetime.
		/// </summary>
		string _AuthToken = string.Empty;
		public SyncService(IAPIProvider apiProvider, ChronosDatabase db, IPlatformHelper plHelper,IGeneralService service)
		{
			generalService = service;
			_db = db;
			_plHelper = plHelper;
			_apiProvider = apiProvider;
			_OSName = plHelper.GetOS();
			_AppVersion = plHelper.GetVersionName();
			// Entry points call FillToken again, so a UserInfo row stored after construction is
			// still picked up.
			FillToken();
		}


		/// <summary>
		/// Returns the combined activity errors, or "" when another sync holds the flag;
		/// shouldRefreshMessages comes from SendMessages and is false on early return or exception.
		/// </summary>
		public string SyncActivitiesAndMessages(out bool shouldRefreshMessages)
		{
			shouldRefreshMessages = false;

			try
			{
				// Checking and setting the flag under one lock stops two callers from both seeing
				// false and starting together.
				lock (SyncLock)
				{
					if (SyncInProgress)
						return "";
					SyncInProgress = true;
				}

				FillToken();
				// Sending comes before fetching because SendActivities writes server IDs into
				// ExternalID, the key GetActivities joins on. Fetched first, a local unsynced log
				// would not match its server copy and would be inserted twice.
				var syncA = SendActivities();
				// The return value is ignored. This upload runs after SendActivities so the
				// ActivityMedia-to-TimeLogModel join can supply the server ExternalID as
				// activityID.
				SendActivityMediaAsync();

				// Send errors come first, then GetActivities' result; on full success both are "",
				// giving "".
				var activitiesErr = syncA + GetActivities();

				GetActivityMedia();
				GetMessages();
				SendMessages(out shouldRefreshMessages);
				SyncUsers();
				SyncInProgress = false;
				return activitiesErr;
			}
			catch (Exception ex)
			{
				// Clearing the flag here keeps one failed run from blocking every later activity
				// sync.
				SyncInProgress = false;
				return ex.Message;
			}
		}
		/// <summary>
		/// Uses whatever token is already loaded and takes no lock. The error strings from
		/// GetMessages and SyncUsers are dropped, so only an exception yields a non-empty result.
		/// </summary>
		public string SyncMessages(out bool shouldRefreshMessages)
		{
			shouldRefreshMessages = false;
			try
			{

				GetMessages();

				SendMessages(out shouldRefreshMessages);
				SyncUsers();
				return "";
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Writes one SyncModel row per call, success or failure. Succeeded is true only when
		/// SyncUsers returns exactly string.Empty; a null error from a null response counts as
		/// failure.
		/// </summary>
		public string FullSyncWithoutActivities()
		{
			var info = new SyncModel()
			{
				SycnDate = DateTime.Now,
				Succeeded = true
			};
			try
			{

				FillToken();

				// Storing the language in the field also affects later sync_error lookups.
				CurrentLanguage = _plHelper.GetCurrentLang();

				info.Language = CurrentLanguage;

				var error = SyncUsers();
				info.Succeeded = error == string.Empty;
				info.Message = error;
				_db.Insert(info);

				return error;
			}
			catch (Exception ex)
			{
				info.Succeeded = false;
				info.Message = ex.Message;
				_db.Insert(info);
				return ex.Message;
			}
		}
		/// <summary>
		/// Same guarded flow as SyncActivitiesAndMessages, limited to activities and their media.
		/// </summary>
		public string SyncActivities()
		{
			try
			{
				lock (SyncLock)
				{
					if (SyncInProgress)
						return "";
					SyncInProgress = true;
				}

				FillToken();
				var syncA = SendActivities();
				SendActivityMediaAsync();

				var activitiesErr = syncA + GetActivities();

				GetActivityMedia();

				SyncInProgress = false;
				return activitiesErr;
			}
			catch (Exception ex)
			{
				SyncInProgress = false;
				return ex.Message;
			}
		}


		/// <summary>
		/// Returns false without touching the database when no auth token is available. The local
		/// FCMConfig table is changed before the request is sent, so it is emptied, or left holding
		/// just this token, even when the post fails. The result is true only for a non-null
		/// successful response.
		/// </summary>
		public bool RegisterFCMToken(string token, bool remove = false)
		{
			FillToken();
			if (string.IsNullOrEmpty(_AuthToken))
				return false;
			var url = GetUrlWithTokenAndVersion("http://svc.example/tau/sendToken.asp");
			url += "&tokenFCM=" + token;
			if (remove)
			{
				url += "&action=remove";
				_db.Execute("Delete from FCMConfig");
			}
			else
			{
				_db.Execute("Delete from FCMConfig");
				_db.Insert(new FCMConfig
				{
					Token = token
				});
			}


			var response = _apiProvider.Post<BaseResponse>(url);
			return response != null && response.Success;
		}
		/// <summary>
		/// Re-sends the one stored token, or returns false when none is stored.
		/// </summary>
		public bool FillAndRegisterFCMToken(bool remove = false)
		{
			var fcmConfig = _db.Table<FCMConfig>().FirstOrDefault();
			if (fcmConfig != null)
			{
				return RegisterFCMToken(fcmConfig.Token, remove);
			}
			return false;
		}

		/// <summary>
		/// The whole Agenda table is replaced only when the response succeeds and carries a list;
		/// otherwise existing rows stay. Dates pass through ToLocalDate.
		/// </summary>
		public void SyncAgendas()
		{
			try
			{
				var url = GetUrlForAgenda();
				var response = _apiProvider.Post<AgendaResponse>(url);
				if (response.Success && response.Agendas != null)
				{
					_db.Execute("Delete from Agenda");
					_db.InsertAll(response.Agendas.Select(ag => new Agenda()
					{
						DateBegin = ag.DateBegin.ToLocalDate(_plHelper),
						DateEnd = ag.DateEnd.ToLocalDate(_plHelper),
						Description = ag.Description,
						JobID = ag.JobID,
						TaskID = ag.TaskID,
						JobDescription = ag.JobDescription,
						TaskDescription = ag.TaskDescription
					}));
				}
			}
			catch (Exception ex)
			{
				if (_db.IsInTransaction)
					_db.Rollback();

				throw ex;
			}
		}

		/// <summary>
		/// Returns true when the service answers successfully and false when it does not;
		/// exceptions are recorded as a failed SyncModel row and rethrown.
		/// </summary>
		public bool SyncContent()
		{
			var info = new SyncModel()
			{
				SycnDate = DateTime.Now,
				Succeeded = true,
				IsContentSync = true
			};

			try
			{
				CurrentLanguage = _plHelper.GetCurrentLang();
				info.Language = CurrentLanguage;
				var url = GetUrlWithTokenAndVersion("http://svc.example/tau/getContent.asp");
				url += "&language=" + CurrentLanguage.ToString();
				// Picks the newest successful content sync for this language (highest Id). Only
				// its date part, in invariant yyyy-MM-dd form, is sent as the timestamp.
				var last = _db.Query<SyncModel>($"Select * from SyncModel where Succeeded=1 and IsContentSync=1 and Language={(int)CurrentLanguage} order by Id desc limit 1").FirstOrDefault();
				if (last != null)
					url += "&timestamp=" + last.SycnDate.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);
				var response = _apiProvider.Post<ContentResponse>(url);
				if (response != null && response.Success)
				{
					// The activity editor setting is stored under a fixed config ID even when the
					// response has no Content.
					_db.InsertOrReplace(new Config()
					{
						ID = Constants.ActivityEditorConfigID,
						Value = response.ActivityEdit
					});
					if (response.Content != null)
					{
						// Left join by Name, keeping only stored rows in the current language. A
						// match reuses the existing Id so UpdateAll hits that row; no match gives
						// Id 0 and IsNew.
						var joined = from c in response.Content
									 join co in _db.Query<ContentModel>($"select * from ContentModel") on c.Name equals co.Name into joined2
									 from existing in joined2.Where(x => x.LangCode == CurrentLanguage).DefaultIfEmpty()
									 select new ContentModel()
									 {
										 Id = existing != null ? existing.Id : 0,
										 IsNew = existing == null,
										 LangCode = CurrentLanguage,
										 Name = c.Name,
										 Value = c.Value
									 };

						if (joined != null)
						{
							_db.InsertAll(joined.Where(n => n.IsNew).ToList(), true);
							_db.UpdateAll(joined.Where(n => !n.IsNew).ToList(), true);

						}
						// A successful response with null Content returns true but writes no
						// SyncModel row, so the next call sends the same timestamp again.
						_db.Insert(info);
					}
					return true;
				}
				else
				{
					// Failed responses are recorded without a message; no timestamp source is
					// created for them because the lookup needs Succeeded=1.
					info.Succeeded = false;
					_db.Insert(info);
				}
			}
			catch (Exception ex)
			{
				info.Succeeded = false;
				info.Message = ex.Message;
				_db.Insert(info);

				throw ex;
			}
			return false;
		}



		/// <summary>
		/// Clears and refills Job only when Success is true; an unsuccessful response leaves the
		/// table as it was.
		/// </summary>
		public void SyncJobs()
		{
			try
			{
				var url = GetUrlWithTokenAndVersion("http://svc.example/tau/getJobV3.asp");
				var response = _apiProvider.Post<JobResponse>(url);
				if (response.Success)
				{
					_db.DeleteAll<Job>();
					var list = response.Jobs.Select(j => new Job()
					{
						TaskID = j.TaskID,
						TaskDescription = j.TaskDescription,
						TaskType = j.TaskType,
						CustomerDescription = j.CustomerDescription,
						CustomerID = j.CustomerID,
						JobDescription = j.JobDescription,
						JobID = j.JobID,
						JobType = j.JobType,
						Location = j.Location
					});
					_db.InsertAll(list, true);
				}
			}
			catch (Exception ex)
			{
				if (_db.IsInTransaction)
					_db.Rollback();
				throw ex;
			}
		}

		public string GetActivities()
		{
			// While a task is running, nothing is fetched, and this message becomes part of the
			// string SyncActivities returns.
			if (generalService.GetCurretnTaskIdIfAny() != null)
				return "Please Finish Current Task To Refresh Data";
			var url = GetUrlWithTokenAndVersion("http://svc.example/tau/getActivityV3.asp");
			var response = _apiProvider.Post<GetActivityResponse>(url);
			try
			{
				var existingLogs = _db.Query<TimeLogModel>("select * from TimeLogModel");
				if (response != null && response.Success)
				{
					// Server activities with no local log matched by ExternalID, or whose matched
					// log is still open, go here. Example: activity 55 matching open local log ID
					// 7 gets ID 7 and is merged below; activity 56 with no match gets ID -1 and is
					// inserted. A begin of 08:00 and end of 09:30 gives 5,400,000 ms; no end gives
					// 0.
					var inserted = response.Activity.GroupJoin(existingLogs, t => t.ActivityID, l => l.ExternalID, (t, joined) => new { t, joined }).SelectMany(c => c.joined.DefaultIfEmpty(), (c, log) => new { activity = c.t, log }).Where(c => c.log == null || (c.log != null && !c.log.EndDate.HasValue)).Select(c => new TimeLogModel
					{
						ID = c.log != null ? c.log.ID : -1,
						JobID = c.activity.JobID,
						StartDate = c.activity.DateBegin.ToLocalDate(_plHelper),
						EndDate = !string.IsNullOrEmpty(c.activity.DateEnd) ? c.activity.DateEnd.ToLocalDate(_plHelper) : (DateTime?)null,
						LockStatus = (LockStatus)c.activity.LockStatus,
						TaskID = c.activity.TaskID,
						DurationInMilliseconds = (decimal)(string.IsNullOrEmpty(c.activity.DateEnd) ? 0 : (c.activity.DateEnd.ToLocalDate(_plHelper) - c.activity.DateBegin.ToLocalDate(_plHelper)).TotalMilliseconds),
						Note = c.activity.Note,
						JobDescription = c.activity.JobDescription,
						TaskDescription = c.activity.TaskDescription,
						IsSynced = true,
						ExternalID = c.activity.ActivityID,
						LatitudeBegin = c.activity.LatitudeBegin,
						LongitudeBegin = c.activity.LongitudeBegin
					});
					// Matched logs that are already closed are overwritten with server values. A
					// server coordinate not greater than zero keeps the stored one.
					var updated = response.Activity.GroupJoin(existingLogs, t => t.ActivityID, l => l.ExternalID, (t, joined) => new { t, joined }).SelectMany(c => c.joined.DefaultIfEmpty(), (c, log) => new { activity = c.t, log }).Where(c => c.log != null && c.log.EndDate.HasValue).Select(c => new TimeLogModel
					{
						ID = c.log != null ? c.log.ID : -1,
						JobID = c.activity.JobID,
						StartDate = c.activity.DateBegin.ToLocalDate(_plHelper),
						EndDate = !string.IsNullOrEmpty(c.activity.DateEnd) ? c.activity.DateEnd.ToLocalDate(_plHelper) : (DateTime?)null,
						LockStatus = (LockStatus)c.activity.LockStatus,
						TaskID = c.activity.TaskID,
						DurationInMilliseconds = (decimal)(string.IsNullOrEmpty(c.activity.DateEnd) ? 0 : (c.activity.DateEnd.ToLocalDate(_plHelper) - c.activity.DateBegin.ToLocalDate(_plHelper)).TotalMilliseconds),
						Note = c.activity.Note,
						JobDescription = c.activity.JobDescription,
						TaskDescription = c.activity.TaskDescription,
						IsSynced = true,
						ExternalID = c.activity.ActivityID,
						LatitudeBegin = c.activity.LatitudeBegin > 0 ? c.activity.LatitudeBegin : c.log.LatitudeBegin,
						LongitudeBegin = c.activity.LongitudeBegin > 0 ? c.activity.LongitudeBegin : c.log.LongitudeBegin
					});
					// Re-reads each matched open log. If it was closed after existingLogs was
					// read, the local end date wins and IsSynced goes false so the next
					// SendActivities pushes it. InProgress always comes from the stored row.
					foreach (var item in inserted.Where(x => x.ID > 0))
					{

						var toRemove = _db.Query<TimeLogModel>($"select * from TimeLogModel where ID = {item.ID}").FirstOrDefault();
						if (toRemove != null)
						{
							if (toRemove.EndDate != null)
							{
								item.EndDate = toRemove.EndDate;
								item.IsSynced = false;
							}


						}
						item.InProgress = toRemove.InProgress;
						_db.InsertOrReplace(item);
					}

					// Rows with ID -1 have no local counterpart and are inserted as new.
					_db.InsertAll(inserted.Where(x => x.ID <= 0), true);
					_db.UpdateAll(updated, true);
					return "";
				}
				else
				{
					// The failure text is the localized sync_error content for CurrentLanguage,
					// with a fixed fallback when none is stored.
					var cont = _db.Query<ContentModel>($"Select * from  ContentModel cm where cm.Name in ('sync_error') and LangCode={(int)CurrentLanguage}").FirstOrDefault();

					return cont != null ? cont.Value : "Something went's wrong";

				}
			}
			catch (Exception ex)
			{
				if (_db.IsInTransaction)
					_db.Rollback();
				throw ex;
			}
		}

		/// <summary>
		/// With id &gt; 0 only that log is sent, whatever its IsSynced value; otherwise every log
		/// with IsSynced=0 is sent. Failures are joined with newlines, one per failed log, e.g.
		/// "A\nB" for two.
		/// </summary>
		public string SendActivities(int id = -1)
		{
			var url = GetUrlWithTokenAndVersion("http://svc.example/tau/sendActivityV3.asp");
			string errMess = "";
			List<TimeLogModel> logs;
			if (id > 0)
				logs = _db.Query<TimeLogModel>($"Select * from TimeLogModel where ID={id}");
			else
				logs = _db.Query<TimeLogModel>("Select * from TimeLogModel where IsSynced=0");

			foreach (var item in logs)
			{
				var rurl = url + GetUrlForActivity(item);
				var res = _apiProvider.Post<SendActivityReponse>(rurl);
				if (res == null || !res.Success)
				{
					if (!string.IsNullOrEmpty(errMess))
						errMess += "\n";
					if (res != null)
						errMess += res.Error;
					else
					{
						var cont = _db.Query<ContentModel>($"Select * from  ContentModel cm where cm.Name in ('sync_error') and LangCode={(int)CurrentLanguage}").FirstOrDefault();

						string contentValue = cont != null ? cont.Value : "Something went's wrong";
						errMess += contentValue;
					}

				}
				else
				{
					var actId = res.ActivityID;
					// A successful response carrying ActivityID 0 leaves the log unsynced, so it
					// is sent again next time.
					if (actId > 0)
					{
						_db.Query<TimeLogModel>($"Update TimeLogModel set IsSynced=1, ExternalID={actId} where ID={item.ID}");
					}
				}
			}
			return errMess;
		}

		/// <summary>
		/// Without activityID, all media the service returns is fetched. Each item is upserted
		/// through FromDao, and "" comes back even when the response failed.
		/// </summary>
		public string GetActivityMedia(int? activityID = null)
		{
			var url = GetUrlWithTokenAndVersion("http://svc.example/tau/getActivityMedia.asp");
			if (activityID != null)
				url += "&activityID=" + activityID.Value;
			var response = _apiProvider.Post<GetActivityMediaResponse>(url);
			try
			{
				if (response != null && response.Success)
				{
					foreach (var item in response.ActivityMedia)
					{
						_db.InsertOrReplace(ActivityMedia.FromDao(item));
					}
				}
				return "";
			}
			catch (Exception ex)
			{
				if (_db.IsInTransaction)
					_db.Rollback();
				throw ex;
			}
		}

		/// <summary>
		/// Runs synchronously and always returns null. The left join puts the owning log's server
		/// ExternalID into ActivityID for the upload URL.
		/// </summary>
		public GetActivityMediaResponse SendActivityMediaAsync()
		{
			var toSend = _db.Query<ActivityMedia>(@"Select a.*,t.ExternalID as ActivityID
                                                from ActivityMedia a
                                                left join TimeLogModel t on a.ActivityLocalID = t.ID
                                                where a.IsSynced = 0").ToList();
			if (toSend != null)
			{
				foreach (var item in toSend)
				{
					string rurl = GetUrlWithTokenAndVersion("http://svc.example/tau/sendActivityMedia.asp")
						+ "&activityID=" + item.ActivityID + "&timeStamp=" + item.ActMediaTimestamp.ToUtcDateString(_plHelper);
					var filecontent = _plHelper.GetImageData(item.ImageLocalPath);
					// Media whose image data is empty or missing is skipped and stays pending with
					// IsSynced=0.
					if (filecontent != null && filecontent.Length > 0)
					{
						var response = _apiProvider.Upload<GetActivityMediaResponse>(rurl, filecontent);
						if (response != null && response.Success)
						{
							// Only after a successful upload are the local file and row removed;
							// the service's returned media rows then replace them.
							_plHelper.RemoveFileAtPath(item.ImageLocalPath);
							_db.Delete(item);
							foreach (var photo in response.ActivityMedia)
							{
								_db.InsertOrReplace(ActivityMedia.FromDao(photo));
							}
						}
					}
				}

			}


			return null;
		}

		/// <summary>
		/// A single upload with no database changes; the raw response, possibly null, goes to the
		/// caller.
		/// </summary>
		GetActivityMediaResponse ISyncService.SendActivityMediaAsync(byte[] filecontent, int activityID, DateTime uploadDate)
		{
			var rurl = GetUrlWithTokenAndVersion("http://svc.example/tau/sendActivityMedia.asp")
				+ "&activityID=" + activityID + "&timeStamp=" + uploadDate.ToUtcDateString(_plHelper);
			return _apiProvider.Upload<GetActivityMediaResponse>(rurl, filecontent);
		}

		public SendActivityReponse SendLocation(LocationDTO location)
		{
			var url = GetUrlForLocation(location);
			return _apiProvider.Post<SendActivityReponse>(url);
		}

		/// <summary>
		/// Left-joins server users to ContactUser by UserID. Matches are updated, the rest
		/// inserted, and local users missing from the response are left alone. Returns "" on
		/// success, the server Error (or null for no response) otherwise, and the full exception
		/// text on exceptions.
		/// </summary>
		public string SyncUsers()
		{
			try
			{
				var url = GetUrlWithTokenAndVersion("http://svc.example/tau/getUser.asp");
				var response = _apiProvider.Post<GetUsersResponse>(url);
				if (response != null && response.Success)
				{
					var joined = from new_user in response.Users
								 join old_user in _db.Query<ContactUser>($"select * from ContactUser") on new_user.UserID equals old_user.UserID into joined2
								 from ex_user in joined2.DefaultIfEmpty()
								 select new ContactUser()
								 {
									 FirstName = new_user.FirstName,
									 LastName = new_user.LastName,
									 Role = new_user.Role,
									 UserID = new_user.UserID,
									 IsNew = ex_user == null
								 };
					_db.UpdateAll(joined.Where(u => !u.IsNew), true);
					_db.InsertAll(joined.Where(u => u.IsNew), true);
					return string.Empty;
				}
				return response?.Error;
			}
			catch (Exception ex)
			{
				return ex.ToString();
			}
		}


		public string GetMessages()
		{
			// Only a null token stops the request; an empty token is still sent.
			if (_AuthToken == null)
				return "";
			var url = GetUrlWithTokenAndVersion("http://svc.example/tau/getMessage.asp");
			var response = _apiProvider.Post<GetMessageResponse>(url);

			try
			{
				if (response != null && response.Success)
				{
					// Matches by ExternalID equal to MessageID. Known messages keep their local ID
					// and CreateDate; new ones get ID 0 and the current time, which splits them
					// below into insert (ID 0) and update (ID > 0).
					var joined = from new_message in response.Messages
								 join m in
								  _db.Query<Message>("select * from message") on new_message.MessageID
								  equals m.ExternalID into joined2 from ex_mes in joined2.DefaultIfEmpty()
								 select new { new_message, ex_mes } into c
								 select new Message
								 {
									 ID = c.ex_mes != null ? c.ex_mes.ID : 0,
									 Content = c.new_message.Content,
									 CreateDate = c.ex_mes != null ? c.ex_mes.CreateDate : DateTime.Now,
									 DateRead = !string.IsNullOrEmpty(c.new_message.DateRead) ? c.new_message.DateRead.ToLocalDate(_plHelper) : (DateTime?)null,
									 DateSend = c.new_message.DateSend.ToLocalDate(_plHelper),
									 ExternalID = c.new_message.MessageID,
									 RecipientID = c.new_message.RecipientID,
									 SenderID = c.new_message.SenderID,
									 SenderFullName = c.new_message.SenderFullName
								 };
					_db.InsertAll(joined.Where(x => x.ID == 0), true);
					_db.UpdateAll(joined.Where(x => x.ID > 0), true);
					return "";
				}
				return "Something went's wrong";
			}
			catch (Exception ex)
			{

				throw ex;
			}
		}

        /// <summary>
        /// Messages for the given contact are returned without being stored. ID is set to the
        /// server MessageID; the result is null for a null token or an unsuccessful response.
        /// </summary>
        public List<Message> GetMessagesForAdmin(int contactId)
        {
            if (_AuthToken == null)
                return null;
            var url = GetUrlWithTokenAndVersion("http://svc.example/tau/getMessageAdmin.asp");
            url += string.Format("&MUID={0}", contactId);
            var response = _apiProvider.Post<GetMessageResponse>(url);

            try
            {
                if (response != null && response.Success)
                {
                    var joined = response.Messages.Select(msg => new Message
                    {
                        ID = msg.MessageID,
                        Content = msg.Content,
                        CreateDate = DateTime.Now,
                        DateRead = !string.IsNullOrEmpty(msg.DateRead) ? msg.DateRead.ToLocalDate(_plHelper) : (DateTime?)null,
                        DateSend = msg.DateSend.ToLocalDate(_plHelper),
                        ExternalID = msg.MessageID,
                        RecipientID = msg.RecipientID,
                        SenderID = msg.SenderID,
                        SenderFullName = msg.SenderFullName
                    });
                    return joined.ToList();



                }
                return null;
            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Unsent means ExternalID is null or 0. The flag turns true whenever such messages exist,
        /// even if every send fails.
        /// </summary>
        public void SendMessages(out bool shouldRefreshMessages)
		{
			shouldRefreshMessages = false;
			var mess = _db.Query<Message>($"Select * from Message where (ExternalID is null or ExternalID=0)");
			if (mess != null && mess.Count > 0)
			{
				shouldRefreshMessages = true;
				foreach (var item in mess)
				{
					int id = SendMessage(item);
					// Only a positive server ID is saved; other messages keep ExternalID unset and
					// are retried on the next call.
					if (id > 0)
					{
						item.ExternalID = id;
						_db.Update(item);
					}
				}
			}
		}

		/// <summary>
		/// Returns -1 for no response; otherwise the server MessageID, which SendMessages treats as
		/// failure when it is not positive.
		/// </summary>
		public int SendMessage(Message mess)
		{
			var url = GetUrlForMessage(mess);
			var response = _apiProvider.Post<SendMessageReponse>(url);
			if (response == null)
				return -1;
			return response.MessageID;
		}

		/// <summary>
		/// When no UserInfo row exists, the token becomes null and the load is tried again on the
		/// next call.
		/// </summary>
		private void FillToken()
		{
			if (string.IsNullOrEmpty(_AuthToken))
				_AuthToken = _db.Table<UserInfo>().FirstOrDefault()?.AuthToken;
		}

		/// <summary>
		/// Content is URL-encoded; the timestamp is the message's CreateDate converted by
		/// ToUtcDateString.
		/// </summary>
		private string GetUrlForMessage(Message mess)
		{
			var url = GetUrlWithTokenAndVersion("http://svc.example/tau/sendMessage.asp");
			url += "&Content=" + System.Net.WebUtility.UrlEncode(mess.Content) +
				"&TimeStamp=" + mess.CreateDate.ToUtcDateString(_plHelper);

			return url;
		}
		/// <summary>
		/// Builds only a parameter suffix beginning with "&amp;", with no base URL or token.
		/// </summary>
		private string GetUrlForActivityUpdate(TimeLogModel item)
		{
			var df = item.StartDate.ToUtcDateString(_plHelper);

			var url = "";
			if (item.ExternalID != 0)
			{
				url += string.Format("&ActivityID={0}", item.ExternalID);
			}

			url += string.Format("&TaskID={0}&Datebegin={1}", item.TaskID, df);
			if (item.EndDate != null)
			{
				var dend = item.EndDate.Value.ToUtcDateString(_plHelper);
				url += "&Dateend=" + dend;
			}
			return url;
		}
		/// <summary>
		/// Returns only "&amp;"-prefixed parameters, so callers append it to a
		/// GetUrlWithTokenAndVersion base, as SendActivities does. ActivityID is included once the
		/// log has a server ID. Coordinates are sent only when both are non-zero, and end
		/// coordinates only when EndDate is set.
		/// </summary>
		private string GetUrlForActivity(TimeLogModel item)
		{
			var df = item.StartDate.ToUtcDateString(_plHelper);

			var url = "";
			if (item.ExternalID != 0)
			{
				url += string.Format("&ActivityID={0}", item.ExternalID);
			}

			url += string.Format("&TaskID={0}&JobID={1}&Datebegin={2}", item.TaskID, item.JobID, df);
			if (!string.IsNullOrEmpty(item.Note))
			{
				url += "&Note=" + System.Net.WebUtility.UrlEncode(item.Note);
			}
			if (item.LatitudeBegin != 0 && item.LongitudeBegin != 0)
			{
				url += string.Format("&latitudeBegin={0}&longitudeBegin={1}", item.LatitudeBegin, item.LongitudeBegin);
			}
			if (item.EndDate != null)
			{
				var dend = item.EndDate.Value.ToUtcDateString(_plHelper);
				url += "&Dateend=" + dend;
				if (item.LatitudeEnd != 0 && item.LongitudeEnd != 0)
				{
					url += string.Format("&latitudeEnd={0}&longitudeEnd={1}", item.LatitudeEnd, item.LongitudeEnd);
				}
			}
			return url;
		}


		private string GetUrlForAgenda()
		{
			return GetUrlWithTokenAndVersion("http://svc.example/tau/getAgenda.asp");
		}

		/// <summary>
		/// Example: base "X" with token T gives "X?authkey=T&amp;appOS=O&amp;appVersion=V". A null
		/// token yields an empty authkey value.
		/// </summary>
		private string GetUrlWithTokenAndVersion(string url)
		{
			return url + "?authkey=" + _AuthToken
				+ "&appOS=" + _OSName + "&appVersion=" + _AppVersion;
		}

		/// <summary>
		/// The location's fields are appended as their default string forms, without encoding.
		/// </summary>
		private string GetUrlForLocation(LocationDTO location)
		{
			return GetUrlWithTokenAndVersion("http://svc.example/tau/sendLocation.asp")
				+ $"&TimeStamp={location.TimeStamp}&Latitude={location.Latitude}&Longitude={location.Longitude}";
		}

	}
}
