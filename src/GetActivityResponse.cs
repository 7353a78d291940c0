/*
 * Server reply that lists activities. Each ActivityDTO carries job and task IDs, names read from
 * the JSON keys task and job, a lock status, begin and end dates as plain strings, and starting
 * location readings. GetActivityResponse adds the array under the key Activity to the base success
 * and error fields.
 */
using Newtonsoft.Json;

namespace Chronos
{
	public class ActivityDTO
	{

		public int ActivityID { get; set;  }

		public int JobID { get; set;  }

		public int TaskID { get; set;  }

		[JsonProperty("task")]
		public string TaskDescription { get; set;  }

		[JsonProperty("job")]
		public string JobDescription { get; set;  }

		public int LockStatus { get; set;  }

		public string Title { get; set;  }

		public string Location { get; set;  }

		public string Note { get; set;  }

		public string DateBegin { get; set;  }

		public string DateEnd { get; set;  }

		public double LatitudeBegin { get; set;  }

		public double LongitudeBegin { get; set;  }

		public string Accuracy { get; set;  }

		public string Altitude { get; set;  }

		public string AltitudeAccuracy { get; set;  }

		public double Speed { get; set;  }

		public string Heading { get; set;  }
	}

	public class GetActivityResponse : BaseResponse
	{
		[JsonProperty("Activity")]
		public ActivityDTO[] Activity { get; set;  }
	}
}
