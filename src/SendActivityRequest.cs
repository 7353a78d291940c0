/*
 * Activity payload holding IDs, a note, the begin time, an end typed as object, decimal start
 * coordinates, and the other location readings as strings.
 */
using System;

namespace Chronos {

    public class SendActivityRequest {
        public int ActivityID { get; set;  }

        public int JobID { get; set;  }

        public string Note { get; set;  }

        public DateTime Datebegin { get; set;  }

        public object Dateend { get; set;  }

        public decimal Latitude { get; set;  }

        public decimal Longitude { get; set;  }

        public string Accuracy { get; set;  }

        public string Altitude { get; set;  }

        public string Altitudeaccuracy { get; set;  }

        public string Speed { get; set;  }

        public string Heading { get; set;  }
    }
}
