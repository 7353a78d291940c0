/*
 * SQLite row for one sync attempt: auto-increment Id, success flag, time, message, language, and
 * whether it synced content.
 */
using SQLite;
using System;
namespace Chronos {
    public class SyncModel {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public bool Succeeded { get; set; }
        public DateTime SycnDate { get; set; }
        public string Message { get; set; }
        public Languages Language { get; set; }
        public bool IsContentSync { get; set; }
    }
}
