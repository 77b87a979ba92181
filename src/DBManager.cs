using System;
using System.IO;
using System.Net;

namespace Doodle_Defense
{
    public partial class DBManager
    {
        #region Response Completed

        /// <summary>
        /// Ends the request, keeps the body of the answer (an error text when it failed),
        /// frees the request lock and passes the answer on to the waiting callback.
        /// </summary>
        static void Response_Completed(IAsyncResult result)
        {
            // Set only when the request or the read threw. An answer the server sent is never
            // marked as failed, even when it cannot be parsed.
            bool failed = false;

            try
            {
                HttpWebRequest request = (HttpWebRequest)result.AsyncState;

                using (WebResponse response = request.EndGetResponse(result))
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    _LastMessageReceived = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                _LastMessageReceived = "Failed to connect to server";
                failed = true;
            }

            // Cleared before any callback runs, so a callback can start its next request at once.
            _WasRequestMade = false;

            // Every other kind reads the error text and gets its failed value. A score list would
            // hand that text to the XML reader, so it ends here with null instead.
            if (failed && _LastRequest == LastRequest.GETHIGHSCORES)
            {
                //no score list came: the caller gets none, as when the request can not be made
                _LastRequest = LastRequest.NONE;
                if (GetHighscoresCallback != null)
                {
                    GetHighscoresCallback(null);
                }
                return;
            }

            ServerResponseReceived();
        }

        #endregion
    }
}
