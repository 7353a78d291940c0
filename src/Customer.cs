/*
 * Job is the stored row for one task under a job and a customer. Customer is an in-memory grouping
 * that ToCustomers builds from those rows.
 */
using System.Collections.Generic;
using SQLite;
namespace Chronos
{
    public class Job
    {
		/// <summary>
		/// A local auto-increment key, separate from the server's TaskID, JobID and CustomerID.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int  ID
		{ 
			get;
			set;
		}

		[Indexed]
        public int TaskID { get; set; }

		[Indexed]
        public int JobID { get; set; }


		[Indexed]
        public int CustomerID { get; set; }
        public string CustomerDescription { get; set; }
        public string JobDescription { get; set; }
        public string JobType { get; set; }
        public string TaskDescription { get; set; }
        public string TaskType { get; set; }
        public string Location { get; set; }
    }

    public class Customer
    {
        public int CustomerID { get; set; }
        public string CustomerDescription { get; set; }
        /// <summary>
        /// Filled by ToCustomers with one Job row per distinct JobID.
        /// </summary>
        public List<Job> Jobs { get; set; }
    }
}
