/*
 * Base reply fields: a success flag and an error text.
 */
namespace Chronos {
	public class BaseResponse {
		public bool Success { get; set; }

		public string Error { get; set; }
	}
}
