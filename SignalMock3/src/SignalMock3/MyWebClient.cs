/*
 * A WebClient that applies a timeout in milliseconds to each request it creates, set through the
 * constructor or the Timeout property, with a default of 60000 (60 seconds).
 */
using System;
using System.Net;

namespace SignalMock3
{
    public class MyWebClient : WebClient
    {
        public int Timeout
        {
            get { return timeout; }
            set { timeout = value; }
        }

        private int timeout;

        public MyWebClient()
        {
            this.timeout = 60000;//기정으로 60초.
        }

        public MyWebClient(int timeout)
        {
            this.timeout = timeout;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest wr = base.GetWebRequest(address);
            wr.Timeout = this.timeout;
            return wr;
        }

    }
}
