/*
 * Models users in three forms. UserDTO is the server form, GetUsersResponse wraps an array of them
 * read from the JSON "user" field, and ContactUser is the SQLite row keyed by UserID.
 */
using Newtonsoft.Json;
using SQLite;

namespace Chronos
{
    public class UserDTO
    {
        public int UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int Role { get; set; }
    }

    public class GetUsersResponse : BaseResponse
    {
        [JsonProperty("user")]
        public UserDTO[] Users { get; set; }
    }

    public class ContactUser
    {
        [PrimaryKey]
        public int UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public int Role { get; set; }

        /// <summary>
        /// IsNew is not stored in the database, so every row read back starts with it false.
        /// </summary>
        [Ignore]
        public bool IsNew { get; set; }
    }
}
