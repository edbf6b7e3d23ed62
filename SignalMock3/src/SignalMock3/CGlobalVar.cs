/*
 * Holds static values shared across the program: a heartbeat interval, logging fields, integer
 * option flags and a site address, all read or changed without creating an instance.
 */
using System;

using System.Windows.Forms;

namespace SignalMock3
{
    class CGlobalVar
    {
        public const int HEARTBEAT_INTERVAL = 300;
        private static string m_sLogFile = "";
        private static Object m_logObj = new Object();

        /// <summary>
        /// bWriteLog defaults to true, so callers may pass only the message text.
        /// </summary>
        public static void addLog(string sLog ,bool bWriteLog=true )
        {
        }


        public static int m_nAppendSpeedOrder = 1;
        public static int m_nShowBrowser = 1;                   // 初期ではブラウザ画面を表示するかどうか。



        public static string SITEURL =  "http://www.vendor-help.example/faqs/";
    }
}
