using System;
using System.Net;

namespace dlytmusic.DataAccess
{
    // A WebClient whose requests time out after the given milliseconds
    public class BEWebClient : WebClient
    {
        private int timeout;

        public BEWebClient(int timeoutms)
        {
            timeout = timeoutms;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = timeout;
            return request;
        }
    }
}
