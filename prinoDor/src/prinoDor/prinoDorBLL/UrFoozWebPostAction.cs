using System.Text;
using System.Net;
using System.Web.Services.Protocols;
using System.IO;

namespace prinoDor.prinoDorBLL
{
    public class UrFoozWebPostAction
    {
        private UrFoozWebPostCompletedHandler _completed;
        private byte[] _data;
        private string _url;

        public event UrFoozWebPostCompletedHandler Completed
        {
            add { _completed += value; }
            remove { _completed -= value; }
        }

        public UrFoozWebPostAction()
        {
        }

        /** 
         * @brief Specifies the object that these methods are invoked on. Use this constructor
         * @param data The data to post
         * @param url The url to post it to
         * **/
        public UrFoozWebPostAction(byte[] data, string url)
        {
            _data = data;
            _url = url;
        }

        /**
 * @brief Method that starts the posting: endRequest
 * **/
        public void Post()
        {
            if (_data == null || _data.Length == 0
                || string.IsNullOrEmpty(_url))
            {
                throw new System.ArgumentException("Post data is invalid or URL is invalid");
            }

            Post(_data, _url);
        }

        /**
         * @brief Used by non WebService based code to post data
         * @param data The data to post
         * @param url The url to post to
         * **/
        public void Post(byte[] data, string url)
        {
            try
            {
                _data = data;
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                req.ContentType = "application/x-www-form-urlencoded";
                req.ServicePoint.Expect100Continue = false;
                req.KeepAlive = false;
                req.ContentLength = _data.Length;
                req.Method = "POST";
                //Start the POST
                //handle the callback
                req.BeginGetRequestStream(new System.AsyncCallback(endRequest), req);
            }
            catch (System.Exception ex)
            {
                if (_completed != null)
                {
                    _completed(string.Empty);
                }
            }
        }

        /**
         * @brief Handles the end POST request and writes down the data. Also starts the response
         * and is handled by endResponse
         * **/
        private void endRequest(System.IAsyncResult iar)
        {
            try
            {
                HttpWebRequest req = (HttpWebRequest)iar.AsyncState;
                using (Stream stream = req.EndGetRequestStream(iar))
                {
                    stream.Write(_data, 0, _data.Length);
                    req.BeginGetResponse(new System.AsyncCallback(endResponse), req);
                    stream.Close();
                    stream.Dispose();
                }
            }
            catch (System.Exception ex)
            {
                if (_completed != null)
                {
                    _completed(string.Empty);
                }
            }
        }

        /**
         * @brief Handles the server response
         * **/
        private void endResponse(System.IAsyncResult iar)
        {
            WebResponse resp = null;
            try
            {
                HttpWebRequest req = (HttpWebRequest)iar.AsyncState;
                resp = req.EndGetResponse(iar);
                Stream stream = resp.GetResponseStream();
                string strResponse = new StreamReader(stream, System.Text.Encoding.ASCII).ReadToEnd();

                if (_completed != null)
                {
                    _completed(strResponse);
                }
                stream.Close();
                stream.Dispose();
                resp.Close();
                resp = null;

            }
            catch (System.Exception)
            {
                //POST failed
                if (_completed != null)
                {
                    _completed(string.Empty);
                }
            }
            finally
            {
                if (resp != null)
                {
                    resp.Close();
                }
            }
        }
    }
}
