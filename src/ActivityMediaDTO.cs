using System;
using Newtonsoft.Json;
using SQLite;

namespace Chronos
{
    /// <summary>
    /// Photo attached to an activity, either already uploaded or stored on the device.
    /// </summary>
    public class ActivityMedia
    {
        /// <summary>
        /// Unique identifier of a ActivityMedia entity
        /// (PK, int, not null)
        /// </summary>
        [PrimaryKey]
        public int ActMediaID { get; set; }

        /// <summary>
        /// (FK, int, not null)
        /// </summary>
        public int ActivityID { get; set; }

        /// <summary>
        /// Sets or gets the media URL.
        /// (nvarchar(max), not null)
        /// </summary>
        public string Url { get; set; }

        /// <summary>
        /// (DATETIME, not null)
        /// </summary>
        public DateTime ActMediaTimestamp { get; set; }

        /// <summary>
        /// Get or Set local ActivityID value
        /// </summary>
        public int ActivityLocalID { get; set; }
        [Ignore]
        public byte[] ImageData { get; set; }

        /// <summary>
        /// Get or Set ImageLocalPath value
        /// </summary>
        public string ImageLocalPath { get; set; }

        /// <summary>
        /// Get or Set if ActivityMedia is sync with the server
        /// </summary>
        public bool IsSynced { get; set; }

        /// <summary>
        /// Creates a ActivityMedia entity from a JSON DTO.
        /// </summary>
        /// <param name="data">The JSON entity.</param>
        /// <returns>An activityMedia entity.</returns>
        public static ActivityMedia FromDao(ActivityMediaDTO data)
        {
            // Falls back to the current time when the server timestamp cannot be parsed.
            DateTime activityMediaTimestamp = DateTime.Now;
            try
            {
                activityMediaTimestamp = data.ActMediaTimestamp.ToLocalDate();
            }
            catch
            { }
            // Media that comes from the server is marked as synced, and its local activity id is
            // set to -1.
            return new ActivityMedia
            {
                ActMediaID = data.ActMediaID,
                ActivityID = data.ActivityID,
                Url = data.Url,
                ActMediaTimestamp = activityMediaTimestamp,
                IsSynced = true,
                ActivityLocalID = -1
            };
        }
    }
    public class GetActivityMediaResponse : BaseResponse
    {
        [JsonProperty("ActivityMedia")]
        public ActivityMediaDTO[] ActivityMedia { get; set; }
    }

    /// <summary>
    /// Photo record as the server sends it; the timestamp arrives as a string.
    /// </summary>
    public class ActivityMediaDTO
    {
        public int ActMediaID { get; set; }
        public int ActivityID { get; set; }
        public string Url { get; set; }
        public string ActMediaTimestamp { get; set; }
    }

    /// <summary>
    /// Result of saving a photo on the device.
    /// </summary>
    public class SaveLocalImageResponse
    {
        public bool Success { get; set; }
        public string LocalPath { get; set; }
    }
}
