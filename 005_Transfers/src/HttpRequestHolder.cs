/*
 * Holds one HttpWebRequest together with its last error and sync stage, and swaps in a new request
 * while resetting that error and stage.
 */
namespace Transfers
{
	using System;
	using System.Net;

	public class HttpRequestHolder
	{
		public HttpWebRequest Request;
		public Exception LastError;
		public SyncStage State;

		public HttpRequestHolder() {
		}
		/// <summary>
		/// Drops the request but, unlike ResetRequest, leaves LastError and State untouched.
		/// </summary>
		public void ClearRequest() {
            Request = null;
		}
		public void ResetRequest(HttpWebRequest request) {
            ResetRequest(request, false);
		}
		public void ResetRequest(HttpWebRequest request, bool skipStreamRelease) {
           	if (Request != null) {
                // Unless the caller opts out, the old request's body stream is fetched and closed
                // when its method differs from string table entry 855; any failure there is
                // ignored, so the swap always happens.
                if (Request.Method != StringTable.ReadString(855) && skipStreamRelease == false) {
                    try {
                        System.IO.Stream stream = Request.GetRequestStream();
                        if (stream != null) {
                            stream.Close();
                            stream.Dispose();
                        }
                    } catch (Exception) {}
                }
            }
            Request = request;
            LastError = null;
            State = SyncStage.Stage0;
		}
	} // class HttpRequestHolder

} // namespace Transfers
