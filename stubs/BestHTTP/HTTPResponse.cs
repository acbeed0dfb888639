// Stand-in for BestHTTP's response: status, reason phrase and body text.
namespace BestHTTP {
	public class HTTPResponse {
		public int StatusCode { get; private set; }
		public string Message { get; private set; }
		public string DataAsText { get; private set; }

		public bool IsSuccess {
			get { return StatusCode >= 200 && StatusCode < 300; }
		}

		public HTTPResponse(int statusCode, string message, string dataAsText) {
			StatusCode = statusCode;
			Message = message;
			DataAsText = dataAsText;
		}
	}
}
