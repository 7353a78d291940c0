/*
 * An SQLite connection that creates every table the app uses when it is constructed, then seeds
 * default text resources. FillDefaultResources copies the same key/value set into ContentModel for
 * three language codes, and only when that table is empty. UserInfo holds the signed-in user that
 * the auth code writes.
 */
using System;
using SQLite;
using System.Collections.Generic;
using System.Linq;
namespace Chronos
{
    public class ChronosDatabase : SQLiteConnection
    {
        /// <summary>
        /// The 75 name/value pairs are stored for German, French and Italian alike. Most values
        /// repeat their key, but some differ, for example "version" maps to "Version" and
        /// "send_message" maps to "send".
        /// </summary>
        private Dictionary<string, string> Strings_De = new Dictionary<string, string>()
        {
            { "app_name", "CHRONOS" },
            { "next", "next" },
            { "done", "done" },
            { "verify_id", "verify_id" },
            { "verify_code", "verify_code" },
            { "not_valid_id", "not_valid_id" },
            { "not_valid_code", "not_valid_code" },
            { "drawer_close", "drawer_close" },
            { "drawer_open", "drawer_open" },
            { "timer", "timer" },
            { "messages", "messages" },
            { "history", "history" },
            { "map", "map" },
            { "sync", "sync" },
            { "settings", "settings" },
            { "log_out", "log_out" },
            { "start_task", "start_task" },
            { "create_task", "create_task" },
            { "job_selector", "job_selector" },
            { "search", "search" },
            { "write_comm_here", "write_comm_here" },
            { "job", "job" },
            { "note", "note" },
            { "complete", "complete" },
            { "fill_job", "fill_job" },
            { "today", "today" },
            { "languages", "languages" },
            { "change_lang", "change_lang" },
            { "choose_job", "choose_job" },
            { "sync_completed", "sync_completed" },
            { "no_data_to_transfer", "no_data_to_transfer" },
            { "version", "Version" },
            { "start", "Start" },
            { "send_location", "send_location" },
            { "location_has_been_sent", "location_has_been_sent" },
            { "location_is_unknown", "location_is_unknown" },
            { "location_unknown", "location_unknown" },
            { "write_message_here", "write_message_here" },
            { "send", "send" },
            { "sync_error", "sync_error" },
            { "timer_geo_yes", "timer_geo_yes" },
            { "timer_geo_no", "timer_geo_no" },
            { "close", "close" },
            { "timer_geo_please_enable", "timer_geo_please_enable" },
            { "timer_geo_title", "timer_geo_title" },
            { "send_message", "send" },
            { "activity_journal_message", "up to date activity journal is only available when online" },
            { "user_id_number", "user_id_number" },
            { "language_change_is_impossible", "language_change_is_impossible" },
            { "contacts", "contacts" },
            { "myself", "myself" },
            { "On", "On" },
            { "Off", "Off" },
            { "image_new_buttonname", "image_new_buttonname" },
            { "image_new_text", "image_new_text" },
            { "take_photo", "take_photo" },
            { "image_screen_title", "image_screen_title" },
            { "image_upload_gallery", "image_upload_gallery" },
            { "image_start_add", "image_start_add" },
            { "image_add_photo_saving", "image_add_photo_saving" },
            { "image_add_gallery", "image_add_gallery" },
            { "images", "images" },
            { "image_timer_running_buttonname", "image_timer_running_buttonname" },
            { "image_upload_open", "image_upload_open" },
            { "image_ajout_annuler", "image_ajout_annuler" },
            { "image_timer_running_numbering", "image_timer_running_numbering" },
            { "image_numbering", "image_numbering" },
            { "espanol", "spanishK" },
            { "english", "englishK" },
            { "croatian", "croatianK" },
            { "portugues", "portugueseK" },
            { "albanian", "albanianK" },
            { "italian", "italian" },
            { "german", "german" },
            { "french", "french" }
        };

        /// <summary>
        /// The false argument makes sqlite-net store DateTime values as text, not ticks. The
        /// database path comes from the injected helper.
        /// </summary>
        public ChronosDatabase(ISQLiteHelperService helper) : base(helper.GetDBPath(), false)
        {
            // In sqlite-net, CreateTable creates a missing table or adds new columns to an
            // existing one, so it can run on every start.
            CreateTable<Agenda>();
            CreateTable<UserInfo>();
            CreateTable<Job>();
            CreateTable<TimeLogModel>();
            CreateTable<ContentModel>();
            CreateTable<SyncModel>();
            CreateTable<Message>();
            CreateTable<Config>();
            CreateTable<ContactUser>();
            CreateTable<FCMConfig>();
            CreateTable<ActivityMedia>();
            // Runs last, after the ContentModel table exists.
            FillDefaultResources();
        }

        private void FillDefaultResources()
        {
            // Seeding happens only on an empty table, so a partly filled table is not topped up. A
            // first run inserts 75 × 3 = 225 rows.
            if (Table<ContentModel>().Count() == 0)
            {
                // The true argument runs each batch of 75 inserts in one transaction.
                InsertAll(Strings_De.Select(x => new ContentModel() { LangCode = Languages.de, Name = x.Key, Value = x.Value }), true);
                InsertAll(Strings_De.Select(x => new ContentModel() { LangCode = Languages.fr, Name = x.Key, Value = x.Value }), true);
                InsertAll(Strings_De.Select(x => new ContentModel() { LangCode = Languages.it, Name = x.Key, Value = x.Value }), true);
            }
        }
    }

  /// <summary>
  /// The single row for the signed-in user, written by AuthService.ValidateUserCode.
  /// </summary>
  public class UserInfo
    {
        /// <summary>
        /// The key is not auto-incremented, because it takes the user ID returned by the server.
        /// </summary>
        [PrimaryKey]
        public int ID { get; set; }
        public string UserName { get; set; }
        public string AuthToken {get;set;}
        public int Role { get; set; }
        /// <summary>
        /// Stored next to Role but derived from it when the row is written.
        /// </summary>
        public bool IsAdmin { get; set; }
    }
}
