/*
 * Server reply with a jobs array read by Json.NET. Each JobDTO pairs one job with one task and its
 * customer, and the customer, job and task keys fill the description properties.
 */
using Newtonsoft.Json;
namespace Chronos {
    public class JobResponse : BaseResponse {
        [JsonProperty("jobs")]
        public JobDTO[] Jobs { get; set;}
     }

    public class JobDTO {
        [JsonProperty("jobID")]
        public int JobID { get; set;}

        [JsonProperty("customerID")]
        public int CustomerID { get; set;}

        [JsonProperty("customer")]
        public string CustomerDescription { get; set;}

        [JsonProperty("job")]
        public string JobDescription { get; set;}

        [JsonProperty("jobType")]
        public string JobType { get; set;}

        [JsonProperty("taskID")]
        public int TaskID { get; set;}

        [JsonProperty("task")]
        public string TaskDescription { get; set;}

        [JsonProperty("taskType")]
        public string TaskType { get; set;}

        [JsonProperty("location")]
        public string Location { get; set;}

    }
}
