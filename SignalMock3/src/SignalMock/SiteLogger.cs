/*
 * Appends one tab-separated line per order, settlement or logout to a single file under the user's
 * application-data folder, creating the folder on the first write.
 */
using System;
using System.IO;

namespace SignalMock
{
    public enum SITE_LOG_KIND
    {
        SITE_LOG_KIND_LOGIN,
        SITE_LOG_KIND_LOGOUT,
        SITE_LOG_KIND_ORDER,
        SITE_LOG_KIND_SETTLE,
        SITE_LOG_KIND_SETTLEALL
    }

    /// <summary>
    /// 注文ログ。%APPDATA%/FxAgent/order.log に一行ずつ追記する。全ての注文画面とスレッドで共有する。
    /// </summary>
    public class SiteLogger
    {
        /// <summary>
        /// Static, so writes from every SiteLogger instance and thread are serialized on one lock.
        /// </summary>
        static Object m_logObj = new Object();
        public static string m_sLogPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FxAgent"), "order.log");

        public void writeLog(SITE_LOG_KIND kind, bool bError, string sText)
        {
            // Substring(14) strips the "SITE_LOG_KIND_" prefix, so a settle-all failure is logged
            // as time, "SETTLEALL", "NG" and then the text.
            string strLine = String.Format("{0:yyyy/MM/dd HH:mm:ss}\t{1}\t{2}\t{3}", DateTime.Now, kind.ToString().Substring(14), bError ? "NG" : "OK", sText);
            lock (m_logObj)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(m_sLogPath));
                File.AppendAllText(m_sLogPath, strLine + Environment.NewLine);
            }
        }
    }
}
