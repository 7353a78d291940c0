/*
 * Base request fields: the app's version and operating system strings.
 */
namespace Chronos {
	public class BaseRequest {
		public string AppVersion { get; set; }

		public string AppOS { get; set; }

	}
}
