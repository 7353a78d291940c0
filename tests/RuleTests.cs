/*
 * Exercises the app's rules against a local server and database set up by Stage: string and date
 * conversions, side-by-side layout of overlapping agendas, filtering tasks and agendas to one day,
 * merging activities from the server, and how refusals, a stopped server and a gateway timeout
 * reach callers. Most tests build a Stage in a using block, so the server, database and device
 * folder are torn down after each one; the conversion and overlap tests need none. These tests
 * change the process-wide HttpClient.DefaultProxy and the current culture, and they rely on
 * Stage's assembly attribute that turns off parallel test runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Chronos.Tests
{
    /// <summary>
    /// The rules, branches and error paths the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Fixed base day; Entry counts hours from its midnight, so 13.5 means 13:30.
        /// </summary>
        static readonly DateTime Day = new DateTime(2026, 3, 5);

        /// <summary>
        /// Builds an unsaved agenda from begin to end hours after Day's midnight; negative values
        /// or values past 24 fall on the neighbouring days.
        /// </summary>
        static Agenda Entry(double begin, double end)
        {
            return new Agenda { DateBegin = Day.AddHours(begin), DateEnd = Day.AddHours(end) };
        }

        [Fact]
        public void Conversions()
        {
            Assert.Equal(TaskType.Sick, "sickleave".ToEnum());
            Assert.Equal(TaskType.Holiday, "vacation".ToEnum());
            Assert.Equal(TaskType.Work, "work".ToEnum());
            Assert.Equal(TaskType.Unknown, "overtime".ToEnum());
            Assert.Equal(TaskType.Unknown, "".ToEnum());

            Assert.Equal("de-DE", Languages.de.ToLanguageCode());
            // A null receiver counts as empty instead of throwing.
            Assert.True(((List<object>)null).IsNullOrEmpty());
            Assert.True(new List<object>().IsNullOrEmpty());
            Assert.False(new List<object> { 1 }.IsNullOrEmpty());

            var date = Day.AddHours(13.5);
            // With null as the argument, a time 13.5 hours after midnight prints as day.month.year
            // 13:30:00 on a 24-hour clock.
            Assert.Equal("05.03.2026 13:30:00", date.ToUtcDateString(null));
            Assert.Equal(date, "05.03.2026 13:30:00".ToLocalDate());
            // A date with no time part reads back as midnight, equal to Day.
            Assert.Equal(Day, "05.03.2026".ToLocalDate());
        }

        [Fact]
        public void DatesReadTheSameOnAThaiCalendarDevice()
        {
            var culture = CultureInfo.CurrentCulture;
            // Switches to a culture whose default calendar is not Gregorian; the finally block
            // restores the old culture so later tests are unaffected.
            CultureInfo.CurrentCulture = new CultureInfo("th-TH");
            try
            {
                Assert.Equal("05.03.2026 13:30:00", Day.AddHours(13.5).ToUtcDateString(null));
                using (var s = new Stage())
                {
                    s.Service.SaveTask(new TimeLogModel { StartDate = Day.AddHours(8), EndDate = Day.AddHours(9) });
                    s.App.Database.Insert(Entry(8, 9));
                    Assert.Single(s.Service.GetTasks(Day));
                    Assert.Single(s.Service.GetAgendas(Day));
                    Assert.True(s.Sync().SyncContent());
                    // Syncing twice checks that dates stored and read back under this culture
                    // still work; the last server call must carry today's date in invariant
                    // yyyy-MM-dd form.
                    Assert.True(s.Sync().SyncContent());
                    Assert.EndsWith("&timestamp=" + DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), s.Server.Calls.Last());
                }
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void OverlappingAgendasAreSetSideBySide()
        {
            var lone = new List<Agenda> { Entry(8, 9), Entry(10, 11) };
            // Entries 8–9 and 10–11 don't overlap, so they form two groups, keyed by their start
            // hours 8 and 10, and neither is marked.
            Assert.Equal(new[] { 8, 10 }, lone.GetOverlappingGroups().Keys);
            lone.SetOverlappingStatus();
            Assert.All(lone, a => Assert.Equal(Overlapping.None, a.Overlapping));

            var sameHour = new List<Agenda> { Entry(8, 8.5), Entry(8.5, 9) };
            // 8:00–8:30 and 8:30–9:00 only touch, yet both start in hour 8 and so share one group.
            Assert.Equal(sameHour, sameHour.GetOverlappingGroups()[8]);

            var sameStart = new List<Agenda> { Entry(8, 10), Entry(8, 9) };
            Assert.Equal(sameStart, sameStart.GetOverlappingGroups()[8]);
            sameStart.SetOverlappingStatus();
            // Two entries with the same start split the width in half, in list order.
            Assert.Equal(new Overlapping?[] { Overlapping.HalfLeft, Overlapping.HalfRight }, sameStart.Select(a => a.Overlapping));

            var chained = new List<Agenda> { Entry(8, 10), Entry(9, 11), Entry(10.5, 12) };
            // 8–10 overlaps 9–11, which overlaps 10.5–12, so all three chain into one group even
            // though the first and last never meet; they take the left, center and right slots.
            Assert.Equal(chained, chained.GetOverlappingGroups().Single().Value);
            chained.SetOverlappingStatus();
            Assert.Equal(new Overlapping?[] { Overlapping.Left, Overlapping.Center, Overlapping.Right }, chained.Select(a => a.Overlapping));
        }

        [Fact]
        public void TasksAndAgendasOfOneDay()
        {
            using (var s = new Stage())
            {
                // Each offset saves a task ending at that hour and an agenda starting at it: -0.5
                // and 24 land on the days before and after, 0 and 23.5 on Day.
                foreach (var hours in new[] { -0.5, 0, 23.5, 24 })
                {
                    s.Service.SaveTask(new TimeLogModel { StartDate = Day.AddHours(hours - 1), EndDate = Day.AddHours(hours) });
                    s.App.Database.Insert(Entry(hours, hours + 1));
                }
                // Only the tasks ending at 23.5 and at 0 belong to Day, and they come latest
                // first; the task ending at 24 is left out, while agendas come earliest first.
                Assert.Equal(new DateTime?[] { Day.AddHours(23.5), Day }, s.Service.GetTasks(Day).Select(l => l.EndDate));
                Assert.Equal(new[] { Day, Day.AddHours(23.5) }, s.Service.GetAgendas(Day).Select(a => a.DateBegin));
                // Without a day argument, all four agendas are returned.
                Assert.Equal(4, s.Service.GetAgendas().Count);
            }
        }

        [Fact]
        public void ActivitiesFromTheServerAreMerged()
        {
            using (var s = new Stage())
            {
                var known = new TimeLogModel { JobID = 100, TaskID = 1, StartDate = DateTime.Today.AddHours(6), EndDate = DateTime.Today.AddHours(7) };
                s.Service.SaveTask(known);
                var sync = s.Sync();
                // Sends the local activity first so the server holds a copy whose note it can
                // change.
                sync.SendActivities(known.ID);
                s.Server.Activities.Last().Note = "changed on the server";

                // An empty string means the fetch succeeded: the server's note overwrites the
                // local one, and an activity unknown locally is inserted as synced with its server
                // ID.
                Assert.Equal("", sync.GetActivities());
                Assert.Equal("changed on the server", s.Service.GetTask(known.ID).Note);
                var added = s.App.Database.Table<TimeLogModel>().Single(l => l.ID != known.ID);
                Assert.Equal(("First coat", 1, true), (added.Note, added.ExternalID, added.IsSynced));

                // A task saved with no end date blocks the fetch, which returns this text instead
                // of refreshing.
                s.Service.SaveTask(new TimeLogModel { JobID = 100, TaskID = 1, StartDate = DateTime.Now });
                Assert.Equal("Please Finish Current Task To Refresh Data", sync.GetActivities());
            }
        }

        [Fact]
        public void RefusalsAreReportedAndKeptForLater()
        {
            using (var s = new Stage())
            {
                var log = new TimeLogModel { JobID = 9, TaskID = 9, StartDate = DateTime.Now.AddHours(-1), EndDate = DateTime.Now };
                s.Service.SaveTask(log);
                var sync = new SyncViewModel(s.Service, s.Sync());
                // Job and task 9 are not in the server's data, so the upload is refused; the
                // refusal text is shown and the log stays in the list FillData returns.
                sync.SyncData(Languages.fr);
                Assert.Equal("Unknown job and task", sync.DisplayText);
                Assert.Equal(log.ID, sync.FillData().Single().ID);

                var timer = new TimeLogViewModel(s.Service, s.Sync(), s.Device);
                timer.Model = log;
                // Photo upload for an external ID the server doesn't know returns null, nothing
                // reaches the server, and the local media stays unsynced.
                log.ExternalID = 999;
                Assert.Null(timer.UploadImage(Stage.Photo));
                Assert.Empty(s.Server.Photos);
                Assert.False(timer.TaskMedia.Single().IsSynced);
            }
        }

        [Fact]
        public void WithTheServerStoppedCallersSeeTheFailure()
        {
            using (var s = new Stage())
            {
                // A first sync succeeds while the server runs, so the failures below come from
                // stopping it.
                Assert.True(s.Sync().SyncContent());
                s.StopServer();
                Assert.False(new AuthViewModel(s.App.AuthService, s.Service, s.Sync()).ValidateUserID("1001"));
                Assert.Equal("Erreur de synchronisation", new MapViewModel(s.Service, s.Sync()).SendLocation(new LocationDTO { TimeStamp = DateTime.Now.ToString(Helpers.DateTimeFormat) }));
                var unsent = new Message { Content = "Sent offline.", DateSend = DateTime.Now, CreateDate = DateTime.Now };
                s.Service.SaveMessage(unsent);
                s.Sync().SyncMessages(out _);
                Assert.Equal(0, s.Service.GetMessages().Single(m => m.ID == unsent.ID).ExternalID);
            }
        }

        [Fact]
        public void AGatewayTimeoutKeepsPhotosForTheNextSync()
        {
            using (var s = new Stage())
            {
                var timer = new TimeLogViewModel(s.Service, s.Sync(), s.Device);
                timer.Model = new TimeLogModel { JobID = 100, TaskID = 1, StartDate = DateTime.Now.AddHours(-1), EndDate = DateTime.Now };
                var id = timer.SaveModel();
                timer.FillModel(id);
                // A second local app answers every request with 504; pointing the shared default
                // proxy at it sends all app calls there.
                var gateway = WebApplication.Create();
                gateway.Urls.Add("http://127.0.0.1:0");
                gateway.Run(context => { context.Response.StatusCode = 504; return Task.CompletedTask; });
                gateway.StartAsync().Wait();
                ((WebProxy)HttpClient.DefaultProxy).Address = new Uri(gateway.Urls.First());

                // Upload from the timer view model and from the task details view model both
                // return null under the timeout.
                Assert.Null(timer.UploadImage(Stage.Photo));
                var details = new TaskDetailsViewModel(s.Service, s.Sync(), s.Device);
                Assert.True(details.GetTask(id));
                Assert.Null(details.UploadImage(Stage.Photo, details.Task.ExternalID, id));
                s.Sync().SendActivityMediaAsync();
                // Both photos are still unsynced after the media send, so a later sync can retry
                // them.
                Assert.Equal(2, s.App.Database.Table<ActivityMedia>().Count(m => !m.IsSynced));
                gateway.StopAsync().Wait();
            }
        }
    }
}
