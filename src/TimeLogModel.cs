/*
 * SQLite row for one time-log entry: local auto-increment ID, server ExternalID, job and task IDs
 * with their text, a start and optional end, duration, a sync flag and location readings.
 */
using System;
using SQLite;

namespace Chronos {

    public class TimeLogModel {
        [SQLite.PrimaryKey, SQLite.AutoIncrement]
        public int ID { get; set; }

        /// <summary>
        /// TimeLogViewModel uploads images straight to the server only when this is non-zero.
        /// </summary>
        public int ExternalID { get; set; }

        public LockStatus LockStatus { get; set; }

        /// <summary>
        /// Derived from LockStatus and kept out of the table.
        /// </summary>
        [Ignore]
        public bool IsUnLocked { get { return LockStatus == LockStatus.Unlocked; } }

        public int TaskID { get; set; }

        public int JobID { get; set; }

        public string Description { get; set; }

        public string CustomerDescription { get; set; }

        public string TaskDescription { get; set; }

        public string TaskType { get; set; }



        public string JobDescription { get; set; }

        public string Note { get; set; }

        public DateTime StartDate { get; set; }

        /// <summary>
        /// Null while the log is running, which is exactly what the current-task queries look for.
        /// </summary>
        public DateTime? EndDate { get; set; }

        public decimal DurationInMilliseconds { get; set; }

        public bool InProgress { get; set; }

        /// <summary>
        /// Cleared by every SaveTask, and rows left false are returned by GetUnsyncedTasks.
        /// </summary>
        public bool IsSynced { get; set; }



        public double LatitudeBegin { get; set; }

        public double LongitudeBegin { get; set; }

        public double LatitudeEnd { get; set; }

        public double LongitudeEnd { get; set; }

        public string Accuracy { get; set; }

        public string Altitude { get; set; }

        public string AltitudeAccuracy { get; set; }

        public double Speed { get; set; }

        public string Heading { get; set; }

        public override string ToString() {
            return string.Format("[TimeLogModel: ID={0}, ExternalID={1}, TaskID={2}, TaskDescription={3}, Note={4}, StartDate={5}, EndDate={6}, DurationInMilliseconds={7}, InProgress={8}, IsSynced={9}, TaskType={10}]", ID, ExternalID, TaskID, TaskDescription, Note, StartDate, EndDate, DurationInMilliseconds, InProgress, IsSynced, TaskType);
        }
    }
}
