/*
 * A fixed catalogue of the trading sites the program supports, each with its currency pairs, the
 * pages it uses around login, and login credentials. The catalogue is a static ArrayList, so each
 * item must be cast to SiteInfo when it is read.
 */
using System.Collections;

namespace SignalMock3
{
    /// <summary>
    /// One site's settings; every field is public and can be changed after creation.
    /// </summary>
    public class SiteInfo
    {
        public string site_name;            // プラグインのdll名と名前空間
        public string[] site_currency;      // プラグインのSITECURRENCYと同じ順序
        public string site_url_one;         // ログイン後のページのドメイン
        public string site_url_two;         // ログインページ
        public string site_url_three;       // ログアウトページ
        /// <summary>
        /// Both credential fields are empty strings in every catalogue entry.
        /// </summary>
        public string login_user;
        public string login_pwd;
    }

    public class SiteList
    {
        /// <summary>
        /// Held in one static list shared by the whole process, in the order written here.
        /// </summary>
        public static ArrayList items = new ArrayList
        {
            new SiteInfo
            {
                // The pair lists differ in length and order (13, 20 and 12 pairs), so an index
                // only has meaning for its own site: index 0 is USD/JPY here but EUR/USD in the
                // third entry.
                site_name = "Calnonex",
                site_currency = new string[] { "USD/JPY", "EUR/JPY", "GBP/JPY", "AUD/JPY", "NZD/JPY", "CAD/JPY", "CHF/JPY", "SGD/JPY", "EUR/USD", "GBP/USD", "AUD/USD", "ZAR/JPY", "HKD/JPY" },
                site_url_one = "https://demo.calnonex.co.jp/",
                site_url_two = "https://demo.calnonex.co.jp/fxcwebpresen-otc/Login.do",
                site_url_three = "https://demo.calnonex.co.jp/fxcwebpresen-otc/Logout.do",
                login_user = "",
                login_pwd = ""
            },
            new SiteInfo
            {
                site_name = "SbiFx",
                site_currency = new string[] { "USD/JPY", "EUR/JPY", "GBP/JPY", "AUD/JPY", "NZD/JPY", "CAD/JPY", "CHF/JPY", "CNY/JPY", "HKD/JPY", "KRW/JPY", "ZAR/JPY", "SGD/JPY", "MXN/JPY", "TRY/JPY", "NOK/JPY", "SEK/JPY", "PLN/JPY", "EUR/USD", "GBP/USD", "AUD/USD" },
                site_url_one = "https://fx-demo.sbisec.co.jp/",
                site_url_two = "https://fx-demo.sbisec.co.jp/forex_demo/trade/client/login.aspx",
                site_url_three = "https://fx-demo.sbisec.co.jp/forex_demo/trade/client/logoff.aspx",
                login_user = "",
                login_pwd = ""
            },
            new SiteInfo
            {
                site_name = "Yjfx",
                site_currency = new string[] { "EUR/USD", "USD/JPY", "EUR/JPY", "AUD/JPY", "GBP/JPY", "NZD/JPY", "CAD/JPY", "CHF/JPY", "GBP/USD", "ZAR/JPY", "AUD/USD", "NZD/USD" },
                site_url_one = "https://d.gaikaex.net/",
                site_url_two = "https://d.gaikaex.net/servlet/login",
                site_url_three = "https://d.gaikaex.net/servlet/logout",
                login_user = "",
                login_pwd = ""
            }
        };
    }
}
