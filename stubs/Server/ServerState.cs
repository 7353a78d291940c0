using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;

namespace Chronos.Stubs
{
    /// <summary>
    /// Stand-in for the company's time-tracking server (not the real one): answers the calls the app
    /// makes from its own state, kept in memory and seeded at start from seed.json. What the app
    /// sends is stored and shows in later answers.
    /// </summary>
    public class ServerState
    {
        const string DateTimeFormat = "dd.MM.yyyy HH:mm:ss";

        public class User
        {
            public int Id { get; set; }
            public string Code { get; set; }
            public string FirstName { get; set; }
            public string LastName { get; set; }
            public int Role { get; set; }
            public List<string> Tokens { get; set; } = new List<string>();
        }

        public class JobTask
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
        }

        public class Job
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public string Type { get; set; }
            public string Location { get; set; }
            public List<JobTask> Tasks { get; set; }
        }

        public class Customer
        {
            public int Id { get; set; }
            public string Name { get; set; }
            public List<Job> Jobs { get; set; }
        }

        /// <summary>
        /// A dated seed entry: Day counts from today, Begin and End are HH:mm.
        /// </summary>
        public class Entry
        {
            public int User { get; set; }
            public int To { get; set; }
            public int Day { get; set; }
            public string Begin { get; set; }
            public string End { get; set; }
            public int Job { get; set; }
            public int Task { get; set; }
            public string Text { get; set; }
        }

        public class Seed
        {
            public int ActivityEdit { get; set; }
            public string TextsUpdated { get; set; }
            public List<User> Users { get; set; }
            public List<Customer> Customers { get; set; }
            public List<Entry> Agenda { get; set; }
            public List<Entry> Activities { get; set; }
            public List<Entry> Messages { get; set; }
            public Dictionary<string, Dictionary<string, string>> Texts { get; set; }
        }

        public class Activity
        {
            public int Id, UserId, JobId, TaskId;
            public string Note;
            public DateTime Begin;
            public DateTime? End;
            public double LatitudeBegin, LongitudeBegin, LatitudeEnd, LongitudeEnd;
        }

        public class Photo
        {
            public int Id, ActivityId;
            public byte[] Data;
            public DateTime TimeStamp;
            public string Url;
        }

        public class Message
        {
            public int Id, SenderId;
            public int? RecipientId;
            public DateTime DateSend;
            public string Content;
        }

        public class Position
        {
            public int UserId;
            public DateTime TimeStamp;
            public double Latitude, Longitude;
        }

        readonly Seed _seed;
        readonly DateTime _textsUpdated;
        readonly Dictionary<string, User> _keys = new Dictionary<string, User>();
        public List<Activity> Activities { get; } = new List<Activity>();
        public List<Photo> Photos { get; } = new List<Photo>();
        public List<Message> Messages { get; } = new List<Message>();
        public List<Position> Positions { get; } = new List<Position>();

        /// <summary>
        /// Every call received, as path and query, in order.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();

        public List<User> Users => _seed.Users;

        public ServerState(Seed seed)
        {
            _seed = seed;
            _textsUpdated = ParseDate(seed.TextsUpdated).Value;
            foreach (var a in seed.Activities)
            {
                Activities.Add(new Activity { Id = Activities.Count + 1, UserId = a.User, JobId = a.Job, TaskId = a.Task, Note = a.Text, Begin = At(a.Day, a.Begin), End = At(a.Day, a.End) });
            }
            foreach (var m in seed.Messages)
            {
                Messages.Add(new Message { Id = Messages.Count + 1, SenderId = m.User, RecipientId = m.To == 0 ? (int?)null : m.To, DateSend = At(m.Day, m.Begin), Content = m.Text });
            }
        }

        public static ServerState Load(string path)
        {
            var options = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };
            return new ServerState(JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), options));
        }

        static DateTime At(int day, string time)
        {
            return DateTime.Today.AddDays(day) + TimeSpan.ParseExact(time, @"hh\:mm", CultureInfo.InvariantCulture);
        }

        static DateTime? ParseDate(string text)
        {
            return DateTime.TryParseExact(text, DateTimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : (DateTime?)null;
        }

        static string Format(DateTime? date)
        {
            return date?.ToString(DateTimeFormat, CultureInfo.InvariantCulture) ?? "";
        }

        static double? ParseNumber(string text)
        {
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number) ? number : (double?)null;
        }

        static IResult Refuse(HttpContext context, int status, string reason)
        {
            context.Features.Get<IHttpResponseFeature>().ReasonPhrase = reason;
            return Results.StatusCode(status);
        }

        User FindUser(int id)
        {
            return _seed.Users.FirstOrDefault(u => u.Id == id);
        }

        IEnumerable<(Customer customer, Job job, JobTask task)> Pairs()
        {
            return from c in _seed.Customers from j in c.Jobs from t in j.Tasks select (c, j, t);
        }

        (Customer customer, Job job, JobTask task) FindPair(int jobId, int taskId)
        {
            return Pairs().FirstOrDefault(p => p.job.Id == jobId && p.task.Id == taskId);
        }

        public IResult Handle(string call, HttpContext context, IFormCollection form)
        {
            lock (this)
            {
                var query = context.Request.Query;
                Calls.Add(context.Request.Path + context.Request.QueryString);
                Console.WriteLine("server: " + call + " " + context.Request.QueryString);
                if (call == "userAuthenticate.asp")
                {
                    return Authenticate(context, query);
                }
                if (!_keys.TryGetValue(query["authkey"].ToString(), out var user))
                {
                    return Refuse(context, 401, "Unknown authkey");
                }
                switch (call)
                {
                    case "sendToken.asp":
                        user.Tokens.Remove(query["tokenFCM"]);
                        if (query["action"] != "remove")
                        {
                            user.Tokens.Add(query["tokenFCM"]);
                        }
                        return Results.Json(new { });
                    case "getJobV3.asp":
                        return Results.Json(new { jobs = Pairs().Select(p => new { jobID = p.job.Id, customerID = p.customer.Id, customer = p.customer.Name, job = p.job.Name, jobType = p.job.Type, taskID = p.task.Id, task = p.task.Name, taskType = p.task.Type, location = p.job.Location }) });
                    case "getAgenda.asp":
                        return Results.Json(new { Agenda = from a in _seed.Agenda where a.User == user.Id let p = FindPair(a.Job, a.Task) select new { datebegin = Format(At(a.Day, a.Begin)), dateend = Format(At(a.Day, a.End)), jobID = a.Job, job = p.job?.Name, taskID = a.Task, task = p.task?.Name, description = a.Text } });
                    case "sendActivityV3.asp":
                        return SendActivity(context, query, user);
                    case "getActivityV3.asp":
                        return Results.Json(new { Activity = from a in Activities where a.UserId == user.Id let p = FindPair(a.JobId, a.TaskId) select new { ActivityID = a.Id, JobID = a.JobId, TaskID = a.TaskId, task = p.task?.Name, job = p.job?.Name, LockStatus = 0, a.Note, DateBegin = Format(a.Begin), DateEnd = Format(a.End), a.LatitudeBegin, a.LongitudeBegin } });
                    case "sendActivityMedia.asp":
                        return SendPhoto(context, query, form, user);
                    case "getActivityMedia.asp":
                        var activityIds = Activities.Where(a => a.UserId == user.Id && (query["activityID"].Count == 0 || a.Id.ToString() == query["activityID"])).Select(a => a.Id).ToList();
                        return PhotosOf(activityIds);
                    case "getContent.asp":
                        return GetContent(query);
                    case "sendLocation.asp":
                        var time = ParseDate(query["TimeStamp"]);
                        var latitude = ParseNumber(query["Latitude"]);
                        var longitude = ParseNumber(query["Longitude"]);
                        if (time == null || latitude == null || longitude == null)
                        {
                            return Refuse(context, 400, "Unreadable position");
                        }
                        Positions.Add(new Position { UserId = user.Id, TimeStamp = time.Value, Latitude = latitude.Value, Longitude = longitude.Value });
                        return Results.Json(new { });
                    case "sendMessage.asp":
                        var message = new Message { Id = Messages.Count + 1, SenderId = user.Id, DateSend = ParseDate(query["TimeStamp"]) ?? DateTime.Now, Content = query["Content"] };
                        Messages.Add(message);
                        return Results.Json(new { MessageID = message.Id });
                    case "getMessage.asp":
                        return MessagesOf(user.Id);
                    case "getMessageAdmin.asp":
                        if (user.Role != 255)
                        {
                            return Refuse(context, 403, "Admins only");
                        }
                        return MessagesOf(int.TryParse(query["MUID"], out var contactId) ? contactId : 0);
                    case "getUser.asp":
                        return Results.Json(new { user = _seed.Users.Select(u => new { UserID = u.Id, u.FirstName, u.LastName, u.Role }) });
                }
                return Refuse(context, 404, "Unknown call");
            }
        }

        IResult Authenticate(HttpContext context, IQueryCollection query)
        {
            var user = int.TryParse(query["username"], out var id) ? FindUser(id) : null;
            if (user == null)
            {
                return Refuse(context, 404, "Unknown user");
            }
            if (query["password"].Count == 0)
            {
                return Results.Json(new { });
            }
            if (query["password"] != user.Code)
            {
                return Refuse(context, 401, "Wrong code");
            }
            var key = Guid.NewGuid().ToString("N");
            _keys[key] = user;
            return Results.Json(new { authkey = key, userID = user.Id, token = string.Join(",", user.Tokens), role = user.Role });
        }

        IResult SendActivity(HttpContext context, IQueryCollection query, User user)
        {
            int.TryParse(query["JobID"], out var jobId);
            int.TryParse(query["TaskID"], out var taskId);
            var begin = ParseDate(query["Datebegin"]);
            var end = ParseDate(query["Dateend"]);
            if (FindPair(jobId, taskId).job == null)
            {
                return Refuse(context, 400, "Unknown job and task");
            }
            if (begin == null || (query["Dateend"].Count > 0 && end == null))
            {
                return Refuse(context, 400, "Unreadable date");
            }
            var activity = new Activity { Id = Activities.Count + 1, UserId = user.Id };
            if (query["ActivityID"].Count > 0)
            {
                activity = Activities.FirstOrDefault(a => a.UserId == user.Id && a.Id.ToString() == query["ActivityID"]);
                if (activity == null)
                {
                    return Refuse(context, 400, "Unknown activity");
                }
            }
            else
            {
                Activities.Add(activity);
            }
            activity.JobId = jobId;
            activity.TaskId = taskId;
            activity.Begin = begin.Value;
            activity.End = end;
            activity.Note = query["Note"];
            activity.LatitudeBegin = ParseNumber(query["latitudeBegin"]) ?? 0;
            activity.LongitudeBegin = ParseNumber(query["longitudeBegin"]) ?? 0;
            activity.LatitudeEnd = ParseNumber(query["latitudeEnd"]) ?? 0;
            activity.LongitudeEnd = ParseNumber(query["longitudeEnd"]) ?? 0;
            return Results.Json(new { ActivityID = activity.Id });
        }

        IResult SendPhoto(HttpContext context, IQueryCollection query, IFormCollection form, User user)
        {
            var activity = Activities.FirstOrDefault(a => a.UserId == user.Id && a.Id.ToString() == query["activityID"]);
            var file = form?.Files["file"];
            if (activity == null || file == null)
            {
                return Refuse(context, 400, activity == null ? "Unknown activity" : "No file");
            }
            var data = new MemoryStream();
            file.CopyTo(data);
            var id = Photos.Count + 1;
            Photos.Add(new Photo
            {
                Id = id,
                ActivityId = activity.Id,
                Data = data.ToArray(),
                TimeStamp = ParseDate(query["timeStamp"]) ?? DateTime.Now,
                Url = "http://" + context.Request.Host + "/tau/media/" + id + ".jpeg"
            });
            return PhotosOf(new List<int> { activity.Id });
        }

        IResult PhotosOf(List<int> activityIds)
        {
            return Results.Json(new { ActivityMedia = Photos.Where(p => activityIds.Contains(p.ActivityId)).Select(p => new { ActMediaID = p.Id, ActivityID = p.ActivityId, p.Url, ActMediaTimestamp = Format(p.TimeStamp) }) });
        }

        public IResult GetPhoto(int id)
        {
            lock (this)
            {
                var photo = Photos.FirstOrDefault(p => p.Id == id);
                return photo == null ? Results.NotFound() : Results.Bytes(photo.Data, "image/jpeg");
            }
        }

        IResult GetContent(IQueryCollection query)
        {
            var since = DateTime.TryParseExact(query["timestamp"], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.MinValue;
            var changed = _textsUpdated >= since && _seed.Texts.TryGetValue(query["language"].ToString(), out var texts) ? texts : new Dictionary<string, string>();
            return Results.Json(new { ActivityEdit = _seed.ActivityEdit, Content = changed.Select(t => new { Name = t.Key, t.Value, Updated = Format(_textsUpdated) }) });
        }

        /// <summary>
        /// A user's messages: those they sent, those addressed to them, and an admin's with no
        /// recipient. A worker's message carries no recipient and goes to the office.
        /// </summary>
        IResult MessagesOf(int userId)
        {
            return Results.Json(new
            {
                Message = from m in Messages
                          let sender = FindUser(m.SenderId)
                          where m.SenderId == userId || m.RecipientId == userId || (m.RecipientId == null && sender?.Role == 255)
                          select new
                          {
                              MessageID = m.Id,
                              SenderID = m.SenderId,
                              RecipientID = m.RecipientId,
                              DateSend = Format(m.DateSend),
                              DateRead = "",
                              m.Content,
                              SenderFullName = sender?.FirstName + " " + sender?.LastName
                          }
            });
        }
    }
}
