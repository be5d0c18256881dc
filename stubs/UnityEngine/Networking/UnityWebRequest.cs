// Stand-in for the Unity engine's UnityWebRequest: posts a WWWForm as a real multipart HTTP request (HttpClient).
// Env var BUG_REPORT_URL, when set, replaces the address the code posts to (stand-in setting, not in Unity).
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly string m_Url;
        private readonly WWWForm m_Form;
        private UnityWebRequestAsyncOperation m_Operation;
        private volatile bool m_Done;
        private string m_Error;
        private long m_ResponseCode;
        private bool m_NetworkError;

        private UnityWebRequest(string url, WWWForm form)
        {
            m_Url = url;
            m_Form = form;
        }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            string redirect = Environment.GetEnvironmentVariable("BUG_REPORT_URL");
            return new UnityWebRequest(string.IsNullOrEmpty(redirect) ? uri : redirect, formData);
        }

        public bool isNetworkError
        {
            get { return m_Done && m_NetworkError; }
        }

        public bool isHttpError
        {
            get { return m_Done && !m_NetworkError && m_ResponseCode >= 400; }
        }

        public string error
        {
            get { return m_Done ? m_Error : null; }
        }

        /// <summary>
        /// In this stub the value is 0 until the request finishes and then 1; Unity reports the
        /// fraction of the body sent so far.
        /// </summary>
        public float uploadProgress
        {
            get { return m_Done ? 1f : 0f; }
        }

        /// <summary>
        /// A second call returns the same operation in this stub; Unity throws
        /// InvalidOperationException when a request is sent twice.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation == null)
            {
                m_Operation = new UnityWebRequestAsyncOperation();
                Task.Run(Send);
            }
            return m_Operation;
        }

        /// <summary>
        /// Empty in this stub; Unity's Dispose frees the request's native resources.
        /// </summary>
        public void Dispose()
        {
        }

        private async Task Send()
        {
            try
            {
                MultipartFormDataContent content = new MultipartFormDataContent();
                foreach (WWWForm.Part part in m_Form.parts)
                {
                    if (part.data == null)
                    {
                        content.Add(new StringContent(part.text), part.name);
                    }
                    else
                    {
                        ByteArrayContent bytes = new ByteArrayContent(part.data);
                        bytes.Headers.ContentType = MediaTypeHeaderValue.Parse(part.mimeType);
                        content.Add(bytes, part.name, part.fileName);
                    }
                }
                using (HttpResponseMessage response = await client.PostAsync(m_Url, content))
                {
                    m_ResponseCode = (long)response.StatusCode;
                    if (m_ResponseCode >= 400)
                    {
                        m_Error = "HTTP/1.1 " + m_ResponseCode + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                m_NetworkError = true;
                m_Error = e.GetBaseException().Message;
            }
            m_Done = true;
            // Completes on the worker thread; coroutines waiting on the operation resume on the next frame.
            m_Operation.Complete();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }
    }
}
