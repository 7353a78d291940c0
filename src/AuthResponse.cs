/*
 * Sign-in reply that Json.NET reads from the keys authkey, userID, token and role. The token key
 * fills DeviceTokens.
 */
using Newtonsoft.Json;
namespace Chronos {
    public class AuthResponse : BaseResponse {
        [JsonProperty("authkey")]
        public string Authkey { get; set;}
        
        [JsonProperty("userID")]        
        public int UserId { get; set; }

        [JsonProperty("token")]        
        public string DeviceTokens { get; set; }               

        [JsonProperty("role")]        
        public int Role { get; set; }               

     }
}
