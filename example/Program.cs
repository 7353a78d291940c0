// Plays the phone's part: creates App with the device stand-ins, then walks through a user's day
// as the screens would, printing what each step returns. Run it through example/run.
using System;
using System.IO;
using System.Linq;
using Chronos;
using Chronos.Stubs;

// The first argument names the data folder. Without one, a new temp folder named by a fresh GUID
// is used, so no database file or photos from an earlier run are found in it.
var folder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "chronos-example-" + Guid.NewGuid().ToString("N"));
var device = new PlatformHelper(Path.Combine(folder, "photos"));
var app = new App(new SQLiteHelperService(folder), device);

var auth = new AuthViewModel(app.AuthService, app.GeneralService, app.CreateSyncService());
// The string is built left to right, so the id check runs before the code check. The accepted code
// signs user 1001 in with this phone's push token.
Console.WriteLine("sign in: id 1001 known: " + auth.ValidateUserID("1001") + ", code accepted: " + auth.ValidateCode("1001", "4321", "push-token-of-this-phone"));

// Built after sign-in, so its CurrentUser is the user who just signed in.
var main = new MainViewModel(app.GeneralService, app.CreateSyncService());
main.FullSyncWithoutActivities();
Console.WriteLine("main menu: user " + main.CurrentUser.ID + ", role " + main.CurrentUser.Role + ", running timer: " + (main.CurrentTaskId()?.ToString() ?? "none"));

var jobs = new JobViewModel(app.GeneralService, app.CreateSyncService());
// Fills the local job list that GetJobs then groups by customer.
jobs.SyncJobs();
foreach (var customer in jobs.GetJobs())
{
    Console.WriteLine("customer " + customer.CustomerDescription + ": " + string.Join(", ", customer.Jobs.Select(j => j.JobDescription)));
}

var timer = new TimeLogViewModel(app.GeneralService, app.CreateSyncService(), device);
// A start an hour back and no end date: SaveModel stores this as the running timer, whose id
// CurrentTaskId then returns.
timer.Model = new TimeLogModel { JobID = 100, TaskID = 1, StartDate = DateTime.Now.AddHours(-1) };
timer.SaveModel();
Console.WriteLine("timer started: running timer " + main.CurrentTaskId());
timer = new TimeLogViewModel(app.GeneralService, app.CreateSyncService(), device);
// A fresh view model loads the running log by its id; Value would throw if no timer were running.
timer.FillModel(main.CurrentTaskId().Value);
timer.Model.EndDate = DateTime.Now;
timer.SaveModel();
// Reloaded so that Model shows the server id the save gave the log.
timer.FillModel(timer.Model.ID);
Console.WriteLine("timer stopped: log " + timer.Model.ID + " has server id " + timer.Model.ExternalID + ", running timer: " + (main.CurrentTaskId()?.ToString() ?? "none"));

var details = new TaskDetailsViewModel(app.GeneralService, app.CreateSyncService(), device);
// Task 2 of job 100, with the task id first.
details.GetTaskById(2, 100);
details.Task.StartDate = DateTime.Today.AddHours(7);
// 07:00 to 08:30, so the duration printed below is 5,400,000 ms / 60,000 = 90 min.
details.Task.EndDate = DateTime.Today.AddHours(8.5);
details.Task.Note = "Back room, first layer";
details.UploadImage(new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3, 0xFF, 0xD9 });
// The save also sends the photo added above, and it returns the local id used to reload the
// activity.
var activityId = details.SaveModel();
details.GetTask(activityId);
// Takes the server id and the local id, and fills TaskMedia with the photos and their server Urls.
details.FillTaskMedia(details.Task.ExternalID, details.Task.ID);
Console.WriteLine("activity saved: " + details.Task.TaskDescription + ", " + details.Task.DurationInMilliseconds / 60000 + " min, server id " + details.Task.ExternalID + ", photos: " + string.Join(", ", details.TaskMedia.Select(m => m.Url)));

var history = new HistoryViewModel(app.GeneralService, app.CreateSyncService());
history.SyncActivities();
foreach (var log in history.FillData(DateTime.Today))
{
    // EndDate is nullable, so a log that is still running prints nothing after the dash.
    Console.WriteLine("history today: " + log.StartDate.ToString("HH:mm") + "-" + log.EndDate?.ToString("HH:mm") + " " + log.TaskDescription + " " + log.Note);
}

var messages = new MessageViewModel(app.GeneralService, app.CreateSyncService());
var message = new Message { Content = "Shop front done.", SenderID = messages.CurrentUser.ID, DateSend = DateTime.Now, CreateDate = DateTime.Now };
// Sends at once and writes the server's id into message.ExternalID.
messages.SendMessage(message);
Console.WriteLine("message sent: server id " + message.ExternalID);
messages.SyncMessages();
foreach (var row in messages.GetMessages())
{
    // Rows come grouped by day: a header row whose Content names the day, then that day's
    // messages.
    Console.WriteLine(row.IsHeader ? "messages of " + row.Content : "  " + row.SenderFullName + ": " + row.Content);
}

auth.LogOut();
Console.WriteLine("signed out: current user " + (app.GeneralService.GetCurrentUser()?.ID.ToString() ?? "none"));
