/*
 * Drives each screen's view models through App against the in-memory server state, one test per
 * job. Each test opens a Stage, builds view models from s.Service and a fresh s.Sync(), and then
 * checks both the local tables (s.App.Database) and what the server recorded in its Activities,
 * Photos, Messages, Positions and Calls lists. Going by the asserts, Stage() starts with user 1001
 * signed in, Stage(0) starts with nobody signed in, and s.SignIn switches the user. Expected names
 * and counts come from the server's seed data. Calls must run in order: sign in first, then sync,
 * then read the local tables.
 */
using System;
using System.Linq;
using Xunit;

namespace Chronos.Tests
{
    /// <summary>
    /// One test a job of ../shared/jobs.md, through App and the view models against the server stand-in.
    /// </summary>
    public class JobTests
    {
        /// <summary>
        /// A time on today's date, e.g. Today(8.5) is 08:30. Whole minutes survive the server's
        /// seconds-precision date text, so values read back compare equal.
        /// </summary>
        static DateTime Today(double hours)
        {
            return DateTime.Today.AddHours(hours);
        }

        [Fact]
        public void SignIn()
        {
            // Starts with no user, so the sign-in path itself is exercised.
            using (var s = new Stage(0))
            {
                var auth = new AuthViewModel(s.App.AuthService, s.Service, s.Sync());
                Assert.True(auth.ValidateUserID("1003"));
                // An id that the seeded users don't hold gives false.
                Assert.False(auth.ValidateUserID("999"));
                Assert.False(auth.ValidateCode("1003", "0000", "phone-token"));
                // A wrong code must leave nobody signed in.
                Assert.Null(s.Service.GetCurrentUser());

                Assert.True(auth.ValidateCode("1003", "2468", "phone-token"));
                var user = s.Service.GetCurrentUser();
                // Role 255 is what makes IsAdmin true, and the server asks for the same role
                // before it answers getMessageAdmin.asp.
                Assert.Equal((1003, 255, true), (user.ID, user.Role, user.IsAdmin));
                Assert.NotEmpty(user.AuthToken);
                // The push token handed to ValidateCode ends up in the server user's token list.
                Assert.Equal(new[] { "phone-token" }, s.Server.Users.Single(u => u.Id == 1003).Tokens);

                // A second sign-in with the same token must not send it again: Calls holds exactly
                // one sendToken.asp.
                Assert.True(new AuthViewModel(s.App.AuthService, s.Service, s.Sync()).ValidateCode("1003", "2468", "phone-token"));
                Assert.Single(s.Server.Calls, c => c.Contains("sendToken.asp"));
            }
        }

        [Fact]
        public void SignOut()
        {
            using (var s = new Stage(0))
            {
                var auth = new AuthViewModel(s.App.AuthService, s.Service, s.Sync());
                Assert.True(auth.ValidateCode("1001", "4321", "phone-token"));
                // Fills the local time logs with 1001's activities, so the sign-out below has
                // something to wipe.
                new HistoryViewModel(s.Service, s.Sync()).SyncActivities();
                Assert.NotEmpty(s.App.Database.Table<TimeLogModel>());

                // Sign-out must reach the server, which drops the token, and must clear both the
                // current user and the local logs.
                auth.LogOut();
                Assert.Empty(s.Server.Users.Single(u => u.Id == 1001).Tokens);
                Assert.Null(s.Service.GetCurrentUser());
                Assert.Empty(s.App.Database.Table<TimeLogModel>());

                // Each s.Sync() here is created after the switch, so it syncs as 1002, and 1001's
                // logs must not come back.
                s.SignIn(1002);
                new HistoryViewModel(s.Service, s.Sync()).SyncActivities();
                Assert.Empty(s.App.Database.Table<TimeLogModel>());
                Assert.Equal(1002, new MainViewModel(s.Service, s.Sync()).CurrentUser.ID);
            }
        }

        [Fact]
        public void MainMenuAndFullSync()
        {
            using (var s = new Stage())
            {
                var main = new MainViewModel(s.Service, s.Sync());
                Assert.Equal(1001, main.CurrentUser.ID);
                Assert.Null(main.CurrentTaskId());
                // The assert expects one contact row per seeded user, three in all, and one
                // SyncModel row marked Succeeded.
                main.FullSyncWithoutActivities();
                Assert.Equal(3, s.App.Database.Table<ContactUser>().Count());
                Assert.True(s.App.Database.Table<SyncModel>().Single().Succeeded);

                // A log with no EndDate is the running one, so CurrentTaskId reports its id.
                var id = s.Service.SaveTask(new TimeLogModel { JobID = 100, TaskID = 1, StartDate = DateTime.Now });
                Assert.Equal(id, main.CurrentTaskId());
            }
        }

        [Fact]
        public void JobAndTaskPicker()
        {
            using (var s = new Stage())
            {
                var jobs = new JobViewModel(s.Service, s.Sync());
                // Fills the local job list that GetJobs and GetTasks read.
                jobs.SyncJobs();
                var customers = jobs.GetJobs();
                // Sorted here because the order GetJobs returns is not asserted.
                Assert.Equal(new[] { "Absences", "Bakery Favre", "Town hall" }, customers.Select(c => c.CustomerDescription).OrderBy(n => n));
                Assert.Equal(new[] { "Oven maintenance", "Shop renovation" }, customers.Single(c => c.CustomerID == 10).Jobs.Select(j => j.JobDescription));
                Assert.Equal(new[] { "Painting", "Plastering" }, jobs.GetTasks(100).Select(t => t.TaskDescription));
                // Job id 0 picks no single job; the assert expects seven entries, the same count
                // that GetJobs(null) gives in Planning.
                Assert.Equal(7, jobs.GetTasks(0).Count);

                // Lower-case search text still matches. The job shows twice because the server
                // sends one row per job and task pair.
                Assert.Equal(new[] { "Roof repair", "Roof repair" }, s.Service.GetJobs("nyon").Select(j => j.JobDescription));
                // The job filter 200 leaves one of the two matches for "paint".
                Assert.Equal(new[] { 200 }, s.Service.GetTaskForSelector("paint", 200).Select(j => j.JobID));
                Assert.Equal(2, s.Service.GetTaskForSelector("paint").Count);
                Assert.Null(s.Service.GetSingleJob());
                Assert.Equal("Inspection", s.Service.GetSingleTask(101).TaskDescription);
                // Job 100 has two tasks (Painting, Plastering) and gives null, while job 101 gives
                // its task Inspection.
                Assert.Null(s.Service.GetSingleTask(100));
            }
        }

        [Fact]
        public void Timer()
        {
            using (var s = new Stage())
            {
                var timer = new TimeLogViewModel(s.Service, s.Sync(), s.Device);
                timer.Model = new TimeLogModel { JobID = 100, TaskID = 1, StartDate = DateTime.Now.AddHours(-1) };
                // With no EndDate the saved log becomes the running task, and SaveModel returns
                // its local id.
                var id = timer.SaveModel();
                Assert.Equal(id, s.Service.GetCurretnTaskIfAny().ID);

                timer.FillModel(id);
                // ExternalID is the server's activity id. The object is the server's own, so later
                // asserts see it change when the app updates the activity.
                var activity = s.Server.Activities.Single(a => a.Id == timer.Model.ExternalID);
                Assert.Null(activity.End);
                timer.Model.EndDate = DateTime.Now;
                // Saving again sends the same ActivityID, so the server fills End on the existing
                // activity instead of adding one.
                timer.SaveModel();
                Assert.NotNull(activity.End);
                Assert.Null(s.Service.GetCurretnTaskIfAny());

                // Null means no error. This log has a server id, so the photo goes up at once and
                // TaskMedia shows its server Url.
                Assert.Null(timer.UploadImage(Stage.Photo));
                Assert.Equal(Stage.Photo, s.Server.Photos.Single(p => p.ActivityId == activity.Id).Data);
                Assert.Equal(s.Server.Photos[0].Url, timer.TaskMedia.Single().Url);

                timer.Model = new TimeLogModel { JobID = 100, TaskID = 2, StartDate = DateTime.Now };
                // Saved only locally, with no server id, so the next photo is kept on the device
                // and not sent: the server still holds one photo.
                s.Service.SaveTask(timer.Model);
                timer.UploadImage(Stage.Photo);
                Assert.Single(s.Server.Photos);
                Assert.Equal(Stage.Photo, s.Device.GetImageData(timer.TaskMedia.Single(m => !m.IsSynced).ImageLocalPath));

                Assert.True(timer.LocationIsEnabled);
                // The return tells whether the value changed: location is already on with 1, so
                // only 0 changes it and turns LocationIsEnabled off.
                Assert.False(timer.UpdateConfic(1));
                Assert.True(timer.UpdateConfic(0));
                Assert.False(timer.LocationIsEnabled);
            }
        }

        [Fact]
        public void ActivityEditor()
        {
            using (var s = new Stage())
            {
                // GetTaskById reads the local job list, so it must be filled first.
                s.Sync().SyncJobs();
                var details = new TaskDetailsViewModel(s.Service, s.Sync(), s.Device);
                Assert.False(details.GetTask(999));
                // Neither an unknown local id nor an unknown task and job pair loads anything.
                Assert.False(details.GetTaskById(9, 9));
                Assert.True(details.GetTaskById(2, 100));
                details.Task.StartDate = Today(7);
                details.Task.EndDate = Today(8.5);
                // A photo added before the first save has no activity on the server yet; the save
                // sends it after the activity gets its server id.
                details.UploadImage(Stage.Photo);
                Assert.Single(details.TaskMedia);

                var id = details.SaveModel();
                // SaveModel derives the duration: 07:00 to 08:30 is 1.5 h, which is 5,400,000 ms.
                Assert.Equal(5400000m, details.Task.DurationInMilliseconds);
                Assert.True(details.GetTask(id));
                // Reloading by the local id fills the task name from the job data.
                Assert.Equal("Plastering", details.Task.TaskDescription);
                var activity = s.Server.Activities.Single(a => a.Id == details.Task.ExternalID);
                Assert.Equal((100, 2, Today(8.5)), (activity.JobId, activity.TaskId, activity.End));
                Assert.Equal(activity.Id, s.Server.Photos.Single().ActivityId);

                // Loads the server's photo with its Url, so the next save must not upload it a
                // second time.
                details.FillTaskMedia(details.Task.ExternalID, id);
                Assert.NotNull(details.TaskMedia.Single().Url);
                details.SaveModel();
                Assert.Single(s.Server.Photos);
                // The end date is set, so the task is not running.
                Assert.False(details.TaskIsRunning);
            }
        }

        [Fact]
        public void History()
        {
            using (var s = new Stage())
            {
                // Two finished logs saved only locally, the first with a photo.
                var timer = new TimeLogViewModel(s.Service, s.Sync(), s.Device);
                timer.Model = new TimeLogModel { JobID = 100, TaskID = 1, StartDate = Today(6), EndDate = Today(7) };
                s.Service.SaveTask(timer.Model);
                timer.UploadImage(Stage.Photo);
                s.Service.SaveTask(new TimeLogModel { JobID = 200, TaskID = 4, StartDate = Today(9), EndDate = Today(10) });

                var history = new HistoryViewModel(s.Service, s.Sync());
                history.SyncActivities();
                // The assert counts the seeded activities plus the two sent by this sync.
                Assert.Equal(3, s.Server.Activities.Count);
                var photo = s.App.Database.Table<ActivityMedia>().Single();
                // After the sync the local photo row carries the server's Url and is marked
                // synced.
                Assert.Equal((s.Server.Photos.Single().Url, true), (photo.Url, photo.IsSynced));
                // Yesterday holds just the seeded activity.
                Assert.Equal("First coat", history.FillData(DateTime.Today.AddDays(-1)).Single().Note);
                // Today's logs come latest first: ending 10:00, then 07:00.
                Assert.Equal(new DateTime?[] { Today(10), Today(7) }, history.FillData(DateTime.Today).Select(l => l.EndDate));
            }
        }

        [Fact]
        public void Planning()
        {
            using (var s = new Stage())
            {
                var plan = new PlanificationViewModel(s.Service, s.Sync());
                // True before any sync; after the server's settings are synced below it turns
                // false.
                Assert.True(plan.CanEditActivities);
                Assert.True(plan.SynAgendas());
                Assert.True(plan.GetAgendas());
                var today = plan.TodaysAgendas;
                Assert.Equal(new[] { "Paint the shop front", "Oven check with the technician", "Tiles on the north side" }, today.Select(a => a.Description));
                // The first two agenda entries overlap and form one group, and the third stands
                // alone.
                Assert.Equal(2, today.GetOverlappingGroups().Count);
                today.SetOverlappingStatus();
                // Entries that overlap are drawn as left and right halves; the one on its own
                // stays full width.
                Assert.Equal(new Overlapping?[] { Overlapping.HalfLeft, Overlapping.HalfRight, Overlapping.None }, today.Select(a => a.Overlapping));

                plan.SyncContent();
                // A new view model reads the French texts the sync stored (the device language is
                // French unless set).
                Assert.Equal("Planification", new PlanificationViewModel(s.Service, s.Sync()).Loc("planification"));
                Assert.Equal(7, s.Service.GetJobs(null).Count);
                plan.SyncActivities();
                Assert.False(plan.CanEditActivities);
                // One activity lies on yesterday's date.
                Assert.Single(plan.GetTasks(DateTime.Today.AddDays(-1)));
            }
        }

        [Fact]
        public void Messages()
        {
            using (var s = new Stage())
            {
                var messages = new MessageViewModel(s.Service, s.Sync());
                var message = new Message { Content = "Shop front done.", SenderID = 1001, DateSend = DateTime.Now, CreateDate = DateTime.Now };
                // Sends at once and writes the server's new id into ExternalID.
                messages.SendMessage(message);
                Assert.Equal(s.Server.Messages.Last().Id, message.ExternalID);
                // An empty string means no error.
                Assert.Equal("", messages.SyncMessages());
                var rows = messages.GetMessages();
                // Rows are grouped by day: a header row per day, followed by that day's messages.
                Assert.Equal(new[] { true, false, false, true, false }, rows.Select(r => r.IsHeader));
                Assert.Equal(("today", "Claire Morel"), (rows[3].Content, rows[4].SenderFullName));

                s.Service.SaveMessage(new Message { Content = "Ladder is here.", SenderID = 1001, DateSend = DateTime.Now, CreateDate = DateTime.Now });
                s.Service.SaveTask(new TimeLogModel { JobID = 100, TaskID = 1, StartDate = Today(6), EndDate = Today(7) });
                // One call sends both the local message and the local log. refresh is true because
                // something changed.
                Assert.Equal("", s.Sync().SyncActivitiesAndMessages(out var refresh));
                Assert.True(refresh);
                Assert.Equal((4, 2), (s.Server.Messages.Count, s.Server.Activities.Count));
                // Nothing is left to send or fetch, so refresh stays false.
                Assert.Equal("", s.Sync().SyncMessages(out refresh));
                Assert.False(refresh);

                messages.SyncContacts();
                // The assert expects two of the three users.
                Assert.Equal(2, messages.Getusers().Count);
                s.Service.UpdateNotificationCount(3);
                // The count is stored locally and reset by RemoveNotificationCount.
                Assert.Equal(3, s.Service.GetNotificationCount());
                messages.RemoveNotificationCount();
                Assert.Equal(0, s.Service.GetNotificationCount());

                s.SignIn(1002);
                new MessageViewModel(s.Service, s.Sync()).SendMessage(new Message { Content = "Need more tiles.", SenderID = 1002, DateSend = DateTime.Now, CreateDate = DateTime.Now });
                s.SignIn(1003);
                // The admin reads 1001's conversation: the server passes MUID 1001, so 1002's
                // message is absent, while the admin's message with no recipient is included.
                var conversation = new MessageViewModel(s.Service, s.Sync()).GetMessagesForAdmin(1001);
                Assert.Equal(new[] { "Please bring the ladder tomorrow.", "The office is closed on Friday.", "Shop front done.", "Ladder is here." }, conversation.Where(m => !m.IsHeader).Select(m => m.Content));
            }
        }

        [Fact]
        public void Contacts()
        {
            using (var s = new Stage())
            {
                s.Sync().SyncUsers();
                // ContactsViewModel takes no sync service and only reads the users stored by
                // SyncUsers.
                Assert.Equal(new[] { "Anna", "Bruno" }, new ContactsViewModel(s.Service).Getusers().Select(u => u.FirstName));
            }
        }

        [Fact]
        public void Map()
        {
            using (var s = new Stage())
            {
                var map = new MapViewModel(s.Service, s.Sync());
                // Null means sent. The timestamp must be in a format the server can read,
                // otherwise it refuses.
                Assert.Null(map.SendLocation(new LocationDTO { TimeStamp = DateTime.Now.ToString(Helpers.DateTimeFormat), Latitude = 46.52, Longitude = 6.63 }));
                Assert.Equal((46.52, 6.63), (s.Server.Positions.Single().Latitude, s.Server.Positions.Single().Longitude));
                // The query carries the device's app version ahead of the timestamp.
                Assert.Contains("&appVersion=" + s.Device.GetVersionName() + "&TimeStamp=", s.Server.Calls.Last());
                // The server's refusal reason comes back as the error text.
                Assert.Equal("Unreadable position", map.SendLocation(new LocationDTO { TimeStamp = "soon" }));
            }
        }

        [Fact]
        public void SyncScreen()
        {
            using (var s = new Stage())
            {
                s.Service.SaveTask(new TimeLogModel { JobID = 100, TaskID = 1, StartDate = Today(6), EndDate = Today(7) });
                var timer = new TimeLogViewModel(s.Service, s.Sync(), s.Device);
                timer.Model = new TimeLogModel { JobID = 200, TaskID = 4, StartDate = Today(8), EndDate = Today(9) };
                s.Service.SaveTask(timer.Model);
                timer.UploadImage(Stage.Photo);
                // Sends only the second log by its id; the assert then expects two entries still
                // pending on the sync screen.
                s.Sync().SendActivities(timer.Model.ID);

                var sync = new SyncViewModel(s.Service, s.Sync());
                Assert.Equal(2, sync.FillData().Count);
                sync.SyncData(Languages.fr);
                // An empty DisplayText means that every pending entry was sent without error; the
                // photo is not sent twice.
                Assert.Equal("", sync.DisplayText);
                Assert.Empty(sync.FillData());
                Assert.Single(s.Server.Photos);
            }
        }

        [Fact]
        public void Settings()
        {
            using (var s = new Stage())
            {
                var settings = new SettingsViewModel(s.Service, s.Sync());
                var languages = settings.GetData(Languages.de);
                Assert.Equal(8, languages.Count);
                // GetData marks the language it is given as current; it does not read the device
                // language.
                Assert.Equal(Languages.de, languages.Single(l => l.IsCurrent).Lang);
                Assert.True(settings.SyncContent());

                settings = new SettingsViewModel(s.Service, s.Sync());
                // The labels come from the synced French texts, while the values come from the
                // language and location settings.
                Assert.Equal(("Langues", "Français"), (settings.GetLanguageModel(Languages.fr).Label, settings.GetLanguageModel(Languages.fr).Value));
                Assert.Equal(("Localisation", "Oui"), (settings.GetLocationModel().Label, settings.GetLocationModel().Value));
                Assert.Equal(new[] { false, true }, settings.GetConfigData().Select(c => c.IsCurrent));
                Assert.Equal("Informations", settings.GetInfoModel().Label);

                var raised = 0;
                settings.SettingsChanged += (sender, e) => raised++;
                settings.UpdateConfic(1);
                settings.UpdateConfic(0);
                settings.UpdateConfic(0);
                // The event fires only on a real change: 1 leaves the value as it was, the first 0
                // changes it, and the second 0 changes nothing.
                Assert.Equal(1, raised);
                Assert.Equal(0, s.Service.GetLocalizationConfig().Value);
            }
        }

        [Fact]
        public void AppInfo()
        {
            using (var s = new Stage())
            {
                // Location is on until the setting is set to 0.
                Assert.True(new AppInfoViewModel(s.Service, s.Sync()).IsAppLocationEnabled());
                s.Service.SetLocationConfigValue(0);
                var info = new AppInfoViewModel(s.Service, s.Sync());
                Assert.False(info.IsAppLocationEnabled());
                // With no texts synced, Loc falls back to the key itself.
                Assert.Equal("user_id_number", info.Loc("user_id_number"));
            }
        }

        [Fact]
        public void TranslatedTexts()
        {
            using (var s = new Stage())
            {
                var main = new MainViewModel(s.Service, s.Sync());
                Assert.Equal("timer", main.Loc("timer"));
                // An unknown key also falls back to itself.
                Assert.Equal("no_such_key", main.Loc("no_such_key"));

                Assert.True(s.Sync().SyncContent());
                s.Device.Language = Languages.de;
                // Each sync fetches the texts of the device's current language.
                Assert.True(s.Sync().SyncContent());
                main = new MainViewModel(s.Service, s.Sync());
                Assert.Equal(("Zeiterfassung", "Planung"), (main.Loc("timer"), main.Loc("planification")));
                s.Device.Language = Languages.fr;
                // The French texts are still stored after the German sync, so the texts are kept
                // per language.
                Assert.Equal("Chronomètre", new MainViewModel(s.Service, s.Sync()).Loc("timer"));

                Assert.True(s.Sync().SyncContent());
                // After a sync has run, the next one asks only for texts changed since today's
                // date.
                Assert.EndsWith("&language=fr&timestamp=" + DateTime.Now.ToString("yyyy-MM-dd"), s.Server.Calls.Last());
            }
        }
    }
}
