/*
 * Automates a foreign-exchange trading web site through an embedded WinForms WebBrowser, and a few
 * plain HTTP reads for rates. Login fills the login form and then polls until a frameset with a
 * "header" frame appears. Orders, settlements, the position list and account figures are all
 * driven through the "order" frame: navigate it to a page, wait for the frame to load, fill
 * inputs, click buttons and read the result text. Rates come from one URL listing every pair and
 * are cached for 100 ms. Most operations return 0 or true on success and -1 or false otherwise,
 * and exceptions inside their try blocks are swallowed.
 */
using CFxSite;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Text;
using System.Threading;

namespace SbiFx
{
    /// <summary>
    /// Site adapter over CFxSiteAbstract. It keeps the user's credentials, because the trading
    /// password typed into order forms is the same value as the login password. Currency indexes
    /// passed in by callers are positions in siteCurrency, and pairCurrency holds the same 20 pairs
    /// in the same order.
    /// </summary>
    public class FxSite : CFxSiteAbstract
    {
        /// <summary>
        /// Shared list of the 20 supported pairs; every currency index used by the rate, lot-unit
        /// and profit methods points into this array.
        /// </summary>
        public static string[] siteCurrency = new string[] { "USD/JPY", "EUR/JPY", "GBP/JPY", "AUD/JPY", "NZD/JPY", "CAD/JPY", "CHF/JPY", "CNY/JPY", "HKD/JPY", "KRW/JPY", "ZAR/JPY", "SGD/JPY", "MXN/JPY", "TRY/JPY", "NOK/JPY", "SEK/JPY", "PLN/JPY", "EUR/USD", "GBP/USD", "AUD/USD" };
        /// <summary>
        /// Same 20 pair names as siteCurrency, used as the meigaraId query value in order and
        /// settlement URLs. It is only filled by InitializeBrowser, so that method must have run
        /// with a browser set before any order or settlement call.
        /// </summary>
        private string[] pairCurrency;
        public override string[] SITECURRENCY { get { return siteCurrency; } }

        /// <summary>
        /// Login form page; Fx_Login navigates here first.
        /// </summary>
        public string m_sLoginURL = "https://fx-demo.sbisec.co.jp/forex_demo/trade/client/login.aspx";
        /// <summary>
        /// Page that Fx_LogOut navigates to.
        /// </summary>
        public string m_sLogoutURL = "https://fx-demo.sbisec.co.jp/forex_demo/trade/client/logoff.aspx";
        /// <summary>
        /// Rate endpoint; Fx_GetRateByCurrency appends a comma-separated list of slash-free pair
        /// codes to this query.
        /// </summary>
        public string m_rateUrl = "https://fx-demo.sbisec.co.jp/forex_demo/trade/client/util/getRateManualByMeigaraIds.aspx?meigaraId=";
        /// <summary>
        /// Set by Fx_Login or Fx_SetSiteLoginInfo; read by nothing else in this class.
        /// </summary>
        private string m_sUsername = "";
        /// <summary>
        /// Reused as the trading password in the orderpass field on both new-order and settlement
        /// pages.
        /// </summary>
        private string m_sPassword = "";
        /// <summary>
        /// Scratch list that Fx_GetPositionList fills row by row, so Fx_PositionList is only
        /// replaced once a whole page has parsed.
        /// </summary>
        public ArrayList m_PositionListTemp = new ArrayList();
        /// <summary>
        /// Time of the last rate download. It starts at the default DateTime, so the first rate
        /// request always downloads.
        /// </summary>
        private DateTime m_dtRateUpdateTime = new DateTime();
        /// <summary>
        /// Raw text of the last rate download, shared by all currency lookups until the 100 ms
        /// cache window passes.
        /// </summary>
        private string m_sRatesContent = "";

        /// <summary>
        /// Sets defaults that Fx_SetSiteProperty may later overwrite: leverage 10 and a lot unit of
        /// 10000.
        /// </summary>
        public FxSite()
        {
            site_url = "https://fx-demo.sbisec.co.jp";
            site_property.leverage = 10;
            Fx_LotUnit = 10000;//Lot Unit

            // ServicePointManager is process-wide, so this forces TLS 1.2 for every HTTP request
            // in the process, including the WebClient used for rates.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

        }
        public string strSesn = "";
        /// <summary>
        /// Wires the browser's DocumentCompleted handler, turns off script error dialogs and fills
        /// pairCurrency. With no browser it returns at once and pairCurrency stays null.
        /// </summary>
        public override void InitializeBrowser()
        {
            if (Fx_Browser == null)
            {
                return;
            }
            Fx_Browser.DocumentCompleted += webBrowser_DocumentCompleted;
            TrySetSuppressScriptErrors(Fx_Browser, true);
            Fx_Browser.ScriptErrorsSuppressed = true;
            //サイト通貨ペア名
            pairCurrency = new string[]{
                   "USD/JPY",  //米ドル
	                   "EUR/JPY",  //ユーロ
	                   "GBP/JPY",  //英ポンド
	                   "AUD/JPY",  //豪ドル
	                   "NZD/JPY",  //NZドル
	                   "CAD/JPY",  //カナダドル
	                   "CHF/JPY",  //スイスフラン
	                   "CNY/JPY",  //中国人民元
	                   "HKD/JPY",  //香港ドル
                       "KRW/JPY",  //ウォン
		               "ZAR/JPY",  //南アフリカランド
		               "SGD/JPY",  //シンガポールドル
		               "MXN/JPY",  //メキシコペソ
		               "TRY/JPY",  //トルコリラ
		               "NOK/JPY",  //ノルウェークローネ
		               "SEK/JPY",  //スウェーデンクローナ
		               "PLN/JPY",  //ポーランドズロチ
		               "EUR/USD",  //ユーロドル
		               "GBP/USD",  //ポンドドル
		               "AUD/USD",  //豪ドルドル
            };

        }

        /// <summary>
        /// Logs in through the browser. It loads the login page (40 s limit), puts the credentials
        /// into MemberId and PassWord, clicks "login", waits for the next page, then polls every
        /// 100 ms for up to 10 s. Success means a frameset of at least three frames that includes
        /// "header". A recognised error message returns its own result, and any exception returns
        /// NO_REPLY.
        /// </summary>
        public override LOGIN_RESULT Fx_Login(string struser, string strpwd)
        {
            this.m_sUsername = struser;
            this.m_sPassword = strpwd;
            try
            {
                // Blank or whitespace credentials are rejected before any navigation takes place.
                if (string.IsNullOrWhiteSpace(m_sUsername) || string.IsNullOrWhiteSpace(m_sPassword))
                {
                    return LOGIN_RESULT.LOGIN_RESULT_INCORRECT_LOGIN_INFO;
                }
                Fx_Browser.Navigate(this.m_sLoginURL);
                if (WaitLoadPage(40) == -1)
                {
                    Console.WriteLine("Load Home Page TimeOuted");
                    return LOGIN_RESULT.LOGIN_RESULT_TIMEOUT;
                }
                Console.WriteLine("home-page load completed");

                //login form
                HtmlDocument doc = GetDocument();   //入力する場合はhtmlを取得するメソッドを使用する。
                // Any missing document or form element returns OTHER_ERROR, because the page is
                // not the expected login form.
                if (doc == null)
                {
                    return LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR;
                }

                HtmlElement eleLoginId = doc.GetElementById("MemberId");
                if (eleLoginId == null)
                {
                    return LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR;
                }
                eleLoginId.Focus();
                // The values are written as attributes, and DoEvents plus a short sleep let the
                // page take them in before the submit click.
                eleLoginId.SetAttribute("Value", this.m_sUsername);
                HtmlElement elePassword = doc.GetElementById("PassWord");
                if (elePassword == null)
                {
                    return LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR;
                }
                elePassword.Focus();
                elePassword.SetAttribute("Value", this.m_sPassword);
                Application.DoEvents();
                Thread.Sleep(100);

                HtmlElement submit = doc.GetElementById("login");
                if (submit == null)
                {
                    return LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR;
                }
                submit.InvokeMember("Click");
                // Starts the timer that CheckTimeOuted(10) measures in the polling loop below.
                StartCheckTime();
                if (WaitLoadPage(40) == -1)
                {
                    Console.WriteLine("LOGIN TimeOuted");
                    return LOGIN_RESULT.LOGIN_RESULT_TIMEOUT;
                }
                // The loop ends only on the frameset appearing, a recognised error, or the 10 s
                // timeout. An error URL whose text LoginError does not recognise keeps polling
                // until that timeout.
                while (true)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                    if (CheckTimeOuted(10))
                    {
                        Console.WriteLine("Login Timeouted");
                        return LOGIN_RESULT.LOGIN_RESULT_TIMEOUT;
                    }
                    // The frameset check must come before the error check, so a logged-in page
                    // wins even if the URL later changes.
                    if (GetDocument() != null
                        && GetDocument().Window != null
                        && GetDocument().Window.Frames != null
                        && GetDocument().Window.Frames.Count >= 3
                        && GetDocument().Window.Frames["header"] != null)
                    {
                        break;
                    }
                    // "result=error" in the URL means the login page came back with a message;
                    // LoginError then reads the body to pick a specific result.
                    if (Fx_Browser.Url.AbsoluteUri.IndexOf("result=error") > -1)
                    {
                        string message = "";
                        LOGIN_RESULT result = LOGIN_RESULT.LOGIN_RESULT_NO_REPLY;
                        if (LoginError(ref message, ref result))
                        {
                            Console.WriteLine(message);
                            return result;
                        }
                    }
                }
                Application.DoEvents();
                Thread.Sleep(500);
            }
            catch (Exception)
            {
                return LOGIN_RESULT.LOGIN_RESULT_NO_REPLY;
            }

            return LOGIN_RESULT.LOGIN_RESULT_SUCCESS;
        }

        public override bool Fx_CheckLogin()
        {
            HtmlDocument doc = null;
            doc = GetDocument();
            if (doc == null)
            {
                return false;
            }
            // Treats the session as logged in only when the top document holds an element with id
            // "priceFrame".
            HtmlElement trade = doc.GetElementById("priceFrame");
            if (trade == null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 通貨対毎の枚数
        /// </summary>
        /// <param name="nCurrencyIndex"></param>
        /// <returns></returns>
        public override double getCurrencyLotUnit(int nCurrencyIndex)
        {
            // Most pairs trade in units of 10000, but HKD, CNY, KRW and MXN against JPY use
            // 100000. For example, index 0 ("USD/JPY") gives 10000 and index 12 ("MXN/JPY") gives
            // 100000.
            double lotUnit = Fx_LotUnit;
            switch (siteCurrency[nCurrencyIndex])
            {
                case "HKD/JPY":
                case "CNY/JPY":
                case "KRW/JPY":
                case "MXN/JPY":
                    lotUnit = 100000;
                    break;
                default:
                    break;
            }
            return lotUnit;
        }
        /// <summary>
        /// Reads the top page's body text after a failed login. It returns true and sets the
        /// message and result for either a wrong ID/password text or the account being logged in on
        /// another screen, and false when neither text is found.
        /// </summary>
        private bool LoginError(ref string message, ref LOGIN_RESULT loginResult)
        {
            HtmlDocument docMain = GetDocument();
            if (docMain == null)
            {
                return false;
            }
            string str = docMain.Body.InnerText;
            if (str.IndexOf("ログインIDまたはログインパスワードが違います", StringComparison.OrdinalIgnoreCase) > 0)
            {
                message = "ログインIDまたはログインパスワードが違います。";
                loginResult = LOGIN_RESULT.LOGIN_RESULT_INCORRECT_LOGIN_INFO;
                return true;
            }
            //同じアカウントで他画面ログインしている場合
            if (str.IndexOf("別画面でログイン中のためご利用いただけません。", StringComparison.OrdinalIgnoreCase) > 0)
            {
                // Maps the "logged in elsewhere" text to LOGIN_RESULT_OTHERWINDOW, which is
                // distinct from bad credentials.
                message = "別画面でログイン中のためご利用いただけません。";
                loginResult = LOGIN_RESULT.LOGIN_RESULT_OTHERWINDOW;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Navigates to the logoff page with a 3 s load limit and returns 0 when it loads or -1 on
        /// timeout.
        /// </summary>
        public override int Fx_LogOut()
        {
            Fx_Browser.Navigate(m_sLogoutURL);
            if (WaitLoadPage(3) == -1)
            {
                Console.WriteLine("Load Home Page TimeOuted");
                // The DocumentCompleted handler is detached only on the timeout path; after a
                // successful logout it stays attached.
                Fx_Browser.DocumentCompleted -= webBrowser_DocumentCompleted;
                return -1;
            }
            Console.WriteLine("home-page load completed");
            return 0;
        }

        /// <summary>
        /// Places a market order in three page steps within the "order" frame. Step one is the
        /// new-order form, filled with the lot count and password. Step two is a confirmation page
        /// whose "注文発注" submit is clicked. Step three is a result page where "order accepted" text
        /// returns 0. Every other outcome, including a swallowed exception, returns -1, and a
        /// "market orders not accepted now" page also sets m_sLastOrderMessage.
        /// </summary>
        public override int Fx_CreateOrder(ORDER_INFO reqInfo)
        {
            this.m_sLastOrderMessage = "";
            // A sell request maps to "BID" and a buy request to "ASK", which then pick urikai=-1
            // or urikai=1 in the order URL.
            String biddingKind = reqInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_SELL ? "BID" : "ASK";
            int symbolID = reqInfo.symbolID;
            double lots = reqInfo.lots;
            try
            {
                HtmlDocument doc = GetDocument();
                // Resets the header frame to the same top menu page before each order, as the
                // settlement and position methods also do.
                doc.Window.Frames["header"].Navigate("https://fx-demo.sbisec.co.jp/forex_demo/trade/client/topframe0.aspx?type=1&menu=0");
                string bidUrl = "https://fx-demo.sbisec.co.jp/forex_demo/trade/client/cyuumon/sinkicyuumon.aspx?";
                // All order pages load inside the frame named "order"; without it nothing can be
                // placed.
                HtmlWindow idOrder = doc.Window.Frames["order"];
                if (idOrder == null)
                {
                    return -1;
                }
                HtmlDocument docHs = idOrder.Document;
                //サイト用銘柄名
                string symbolName = "meigaraId=" + pairCurrency[symbolID];
                // The sign of urikai tells the order page the side: -1 for a sell (BID) and 1 for
                // a buy (ASK).
                string urikai = "";
                if (biddingKind == "BID")
                    urikai = "urikai=-1";
                else
                    urikai = "urikai=1";
                string mini = "mini=0";
                // The file-time value changes on every call, so each order URL differs from the
                // last one.
                string date = "date=" + DateTime.Now.ToFileTimeUtc().ToString();
                
                idOrder.Navigate(bidUrl + symbolName + "&" + urikai + "&" + mini + "&" + date);
                if (WaitFrameLoad(idOrder) == -1)
                {
                    return -1;
                }
                HtmlElement maisuu = null;
                HtmlElement password = null;
                HtmlElement next = null;
                // maisuu takes the lot count, orderpass the trading password, and Skip_Submit
                // moves on to the confirmation page; all three must be present.
                maisuu = docHs.GetElementById("maisuu");
                password = docHs.GetElementById("orderpass");
                next = docHs.GetElementById("Skip_Submit");
                if ( maisuu == null || password == null || next == null)
                {
                    return -1;
                }
                else
                {
                    // lots is written with its default ToString, so a value of 2 becomes "2".
                    maisuu.SetAttribute("value", lots.ToString());
                    password.SetAttribute("value", m_sPassword);
                    Application.DoEvents();
                    Thread.Sleep(100);
                }

                next.InvokeMember("Click");

                if (WaitFrameLoad(idOrder) == -1)
                {
                    return -1;
                }
                HtmlElement order = null;
                // A wrong trading password, or text containing the no-session page path, ends the
                // order with -1 before the confirmation button is searched for.
                string browserText = GetBrowserText();
                if (browserText.IndexOf("取引パスワードが違います", StringComparison.OrdinalIgnoreCase) > -1 ||
                    browserText.IndexOf("/ygmo/jsp/ygmo/pc/common/_ygmoNoSession.jsp?SID=web2", StringComparison.OrdinalIgnoreCase) > -1)
                {
                    return -1;
                }
                // The market-closed notice is checked on the frame body, and its message is kept
                // for callers in m_sLastOrderMessage.
                if (docHs.Body.InnerText.Trim().IndexOf("ただいま成行注文はお受けできません") > -1)
                {
                    m_sLastOrderMessage = "ただいま成行注文はお受けできません。";
                    return -1;
                }
                // The confirmation button is found by type "submit" and a value containing "注文発注",
                // not by id; the first match is clicked.
                HtmlElementCollection hec = docHs.GetElementsByTagName("input");
                foreach (HtmlElement he in hec)
                {
                    if (string.Compare(he.GetAttribute("type"), "submit") == 0 && he.GetAttribute("value").Contains("注文発注"))
                    {
                        order = he;
                        break;
                    }
                }

                if (order == null)
                {
                    return -1;
                }
                order.InvokeMember("Click");
                if (WaitFrameLoad(idOrder) == -1)
                {
                    return -1;
                }

                // The result text is matched with IndexOf > 0, so a match only counts when it does
                // not sit at the very start of the body text.
                string str = docHs.Body.InnerText;
                if (str.IndexOf("ご注文を受付いたしました", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    return 0;
                }
                if (str.IndexOf("注文が失効しました。", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    return -1;
                }
            }
            catch (Exception)
            {
            }
            // Reached when the result page shows neither known text, or after a swallowed
            // exception.
            return -1;
        }

        /// <summary>
        /// Settles part or all of one side for one pair. The requested lots are checked against the
        /// caller-supplied held lots before the browser is touched, and the page work is then left
        /// to SettleAllMyOrder with that lot count.
        /// </summary>
        public override int Fx_SettleOrder(ORDER_INFO reqInfo)
        {
            this.m_sLastOrderMessage = "";
            string strSignal = "";
            string symbol = "";
            strSignal = reqInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_SELL ? "BID" : "ASK";
            int symbolID = reqInfo.symbolID;
            symbol = pairCurrency[symbolID];
            double dblSettleLots = 0;
            // Held lots come from reqInfo.dblCurLots, where index 1 is used for a sell request and
            // index 0 for a buy request.
            if (reqInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_SELL)
            {
                dblSettleLots = reqInfo.dblCurLots[1];
            }
            else
            {
                dblSettleLots = reqInfo.dblCurLots[0];
            }
            // For example, requesting 3 lots while 2 are held returns -1 and sends nothing;
            // requesting 2 of 2 goes on to the site.
            if (reqInfo.lots <= dblSettleLots)
            {
                if (SettleAllMyOrder(strSignal, symbol, reqInfo.lots) == false)
                {
                    return -1;
                }
                return 0;
            }
            
            return -1;
        }

        /// <summary>
        /// Closes both sides of one pair, BID first and then ASK, and stops at the first side that
        /// fails. A side with nothing to settle counts as success.
        /// </summary>
        public override int Fx_SettleAllOrder(int symbolID)
        {
            this.m_sLastOrderMessage = "";
            string symbol = pairCurrency[symbolID];
            // The lot argument is left at its default of 0, so the settlement page keeps whatever
            // quantity it presets.
            if (SettleAllMyOrder("BID", symbol) == false)
            {
                return -1;
            }
            if (SettleAllMyOrder("ASK", symbol) == false)
            {
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Settles one side of one pair through the position list page. It clicks the bulk link
        /// "一括" for that side, or else the single settle link, fills the password and optionally
        /// the lot count, confirms, clicks the "注文発注" submit and checks the result text. It returns
        /// true when no settle link exists for that side, true on "order accepted", and false on
        /// any missing element, timeout, closed market, expiry or exception.
        /// </summary>
        bool SettleAllMyOrder(string strSignal, string strSymbol, double dblSettleLots = 0)
        {
            string positionListUrl = "https://fx-demo.sbisec.co.jp/forex_demo/trade/client/cyuumon/tatigyokuList.aspx?";
            string urikai = "";
            string strExtra = "";
            // BID pairs urikai=-1 with the settle-sell label, and ASK pairs urikai=1 with the
            // settle-buy label; both are used to pick the matching link.
            if (strSignal == "BID")
            {
                urikai = "urikai=-1";
                strExtra = "決済売";
            }
            else
            {
                urikai = "urikai=1";
                strExtra = "決済買";
            }
            string meigaraId = "meigaraId=" + strSymbol;
            // Uses local file time, unlike Fx_CreateOrder's UTC file time; either way it only
            // makes the URL differ on each call.
            string date = "date=" + System.DateTime.Now.ToFileTime().ToString() ;
            positionListUrl = positionListUrl + meigaraId + "&" + urikai + "&mini=0&" + date;
            try
            {
                HtmlDocument doc = GetDocument();
                doc.Window.Frames["header"].Navigate("https://fx-demo.sbisec.co.jp/forex_demo/trade/client/topframe0.aspx?type=1&menu=0");
                HtmlWindow hwAll = GetDocument().Window.Frames["order"];
                if (hwAll == null)
                {
                    return false;
                }
                HtmlDocument all = hwAll.Document;
                hwAll.Navigate(positionListUrl);
                if (WaitFrameLoad(hwAll) == -1)
                {
                    return false;
                }

                HtmlElement tmpOne = null;
                HtmlElement password = null;
                HtmlElement submit = null;

                // A link only matches when its OuterHtml contains this side's urikai text, which
                // keeps the buy and sell links apart. "urikai=1" is not contained in "urikai=-1",
                // so the two sides cannot both match.
                HtmlElementCollection hec1 = all.GetElementsByTagName("a");
                foreach (HtmlElement he in hec1)
                {
                    if (he.InnerText != null && he.InnerText != "" && he.InnerText.Trim() == "一括" && he.OuterHtml.IndexOf(urikai) > -1)
                    {
                        tmpOne = he;
                        break;
                    }
                }
                // The bulk link is preferred; the single settle link is the fallback, and the
                // first one found on the page is used.
                if (tmpOne == null)
                {
                    foreach (HtmlElement he in hec1)
                    {
                        if (he.InnerText != null && he.InnerText != "" && he.InnerText.Trim() == strExtra && he.OuterHtml.IndexOf(urikai) > -1)
                        {
                            tmpOne = he;
                            break;
                        }
                    }
                    // No link for this side means there is nothing to close, which is reported as
                    // success.
                    if (tmpOne == null)
                    {
                        return true;
                    }
                }
                tmpOne.Focus();
                tmpOne.SetAttribute("selected", "true");
                tmpOne.InvokeMember("Click");
                if (WaitFrameLoad(hwAll) == -1)
                {
                    return false;
                }
                // orderpass and kakunin must both exist on the settlement form, or the settlement
                // stops with false.
                password = all.GetElementById("orderpass");
                submit = all.GetElementById("kakunin");
                if (password == null || submit == null)
                {
                    return false;
                }
                else
                {
                    password.SetAttribute("value", m_sPassword);

                    // A lot count of 0 leaves maisuu untouched, and a missing maisuu field is also
                    // skipped without failing.
                    if (dblSettleLots > 0)
                    {
                        HtmlElement maisuu = all.GetElementById("maisuu");
                        if (maisuu != null)
                        {
                            maisuu.SetAttribute("value", dblSettleLots.ToString());
                        }
                    }
                    Application.DoEvents();
                    Thread.Sleep(50);
                }
                // kakunin leads to the confirmation page, where the same closed-market check and
                // "注文発注" search as in Fx_CreateOrder follow.
                submit.InvokeMember("Click");
                if (WaitFrameLoad(hwAll) == -1)
                {
                    return false;
                }
                HtmlElement order = null;
                // Sets m_sLastOrderMessage for callers, just as the order path does.
                if (all.Body.InnerText.Trim().IndexOf("ただいま成行注文はお受けできません") > -1)
                {
                    m_sLastOrderMessage = "ただいま成行注文はお受けできません。";
                    return false;
                }
                // The first submit input whose value contains "注文発注" is the final confirmation
                // button.
                HtmlElementCollection hec = all.GetElementsByTagName("input");
                foreach (HtmlElement he in hec)
                {
                    if (string.Compare(he.GetAttribute("type"), "submit") == 0 && he.GetAttribute("value").Contains("注文発注"))
                    {
                        order = he;
                        break;
                    }
                }

                if (order == null)
                {
                    return false;
                }
                order.InvokeMember("Click");
                if (WaitFrameLoad(hwAll) == -1)
                {
                    return false;
                }
                // Unlike Fx_CreateOrder, these checks use > -1, so a match at the very start of
                // the text also counts.
                string str = all.Body.InnerText;
                if (str.IndexOf("ご注文を受付いたしました") > -1)
                {
                    return true;
                }
                if (str.IndexOf("注文が失効しました。") > -1)
                {
                    return false;
                }
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Stores credentials without logging in; the password is then available for the order and
        /// settlement forms.
        /// </summary>
        public override void Fx_SetSiteLoginInfo(String struser, String strpwd)
        {
            m_sUsername = struser;
            m_sPassword = strpwd;
        }

        /// <summary>
        /// Rebuilds Fx_PositionList from the position list page with the pair selector set to "全て".
        /// Each settle-buy or settle-sell link becomes one POSITION_INFO read from its table row.
        /// On any missing element, timeout or parse exception it returns -1, and Fx_PositionList
        /// keeps its previous contents because it is only replaced at the end.
        /// </summary>
        public override int Fx_GetPositionList()
        {
            if (Fx_PositionList == null)
            {
                Fx_PositionList = new ArrayList();
            }
            // The scratch list is emptied first, so rows from an earlier call never carry over.
            m_PositionListTemp.Clear();

            string positionListUrl = "https://fx-demo.sbisec.co.jp/forex_demo/trade/client/cyuumon/tatigyokuList.aspx?";
            string urikai = "urikai=1";

            string date = "date=" + System.DateTime.Now.ToFileTime().ToString();
            // No meigaraId is added here; the pair is chosen afterwards with the selector on the
            // page.
            positionListUrl = positionListUrl + "&" + urikai + "&mini=0&" + date;
            try
            {
                HtmlDocument doc = GetDocument();
                HtmlWindow hwAll = GetDocument().Window.Frames["order"];
                if (hwAll == null)
                {
                    return -1;
                }
                HtmlDocument docAll = hwAll.Document;

                doc.Window.Frames["header"].Navigate("https://fx-demo.sbisec.co.jp/forex_demo/trade/client/topframe0.aspx?type=1&menu=0");
                // Navigates the same "order" window that hwAll points to.
                doc.Window.Frames["order"].Navigate(positionListUrl);
                
                if (WaitFrameLoad(hwAll) == -1)
                {
                    return -1;
                }
                StartCheckTime();

                HtmlElement c = null;
                // Deselects each option until it reaches "全て" and selects that one. A missing
                // selector returns -1.
                c = docAll.GetElementById("meigaraId");
                if (c != null)
                {
                    foreach (HtmlElement ele in c.Children)
                    {
                        ele.SetAttribute("selected", "false");
                        if (ele.InnerText.Trim() == "全て")
                        {
                            ele.SetAttribute("selected", "true");
                            break;
                        }
                    }
                }
                else
                {
                    return -1;
                }
                
                // The "submit" button reloads the list with the new selection, and the wait below
                // covers that reload.
                HtmlElement go = docAll.GetElementById("submit");
                if (go != null)
                {
                    go.InvokeMember("Click");
                }
                else
                {
                    return -1;
                }
                if (WaitFrameLoad(hwAll) == -1)
                {
                    return -1;
                }
                HtmlElement tbodyTrade = null;
                // Label1 only has to exist. The link search below runs over its whole owning
                // document, not just that element.
                tbodyTrade = docAll.GetElementById("Label1");
                if (tbodyTrade == null)
                {
                    return -1;
                }
                // Reused for each link as the position of "meigaraId=" in its href.
                HtmlElementCollection hec = tbodyTrade.Document.GetElementsByTagName("a");
                int nIndexCurrency = 0;
                foreach (HtmlElement he in hec)
                {
                    string href = he.GetAttribute("href");
                    if (he.InnerHtml.Trim() == "決済買" ||
                        he.InnerHtml.Trim() == "決済売")
                    {
                        POSITION_INFO posInfo = new POSITION_INFO();
                        // he.Parent.Parent is the row when the link sits directly inside a cell,
                        // and its children are the row's cells.
                        HtmlElement parent = he.Parent.Parent;
                        // Counts children until one equals the link. When the link is not a direct
                        // child, the count ends at the last child index, so a 15-cell row gives
                        // 14.
                        int nTDCount = -1;
                        foreach (HtmlElement o in parent.Children)
                        {
                            ++nTDCount;
                            if (o == he)
                            {
                                break;
                            }
                        }
                        // "meigaraId=" is 10 characters, so the next 7 characters are the pair as
                        // written in the link, such as "USD/JPY", which is the form
                        // GetPositionProfit compares with SITECURRENCY.
                        nIndexCurrency = href.IndexOf("meigaraId=");
                        posInfo.symbol = href.Substring(nIndexCurrency + 10, 7);
                        // The label has three characters, and Substring(2) takes the last one. A
                        // settle-buy link (ending in 買) closes a short position, so it is recorded
                        // as SELL, and settle-sell as BUY.
                        posInfo.kind = (he.InnerHtml.Trim().Substring(2) == "買") ? SELL_BUY_KIND.SELL_BUY_KIND_SELL : SELL_BUY_KIND.SELL_BUY_KIND_BUY;
                        // Three row layouts are handled, with cell offsets counted back from the
                        // final index: 14, 11 or 13. Any other count adds the position with only
                        // symbol and kind set.
                        if (nTDCount == 14)
                        {
                            posInfo.time = parent.Children[nTDCount - 12].InnerText.Trim();
                            posInfo.order_number = parent.Children[nTDCount - 11].InnerText.Trim();
                            posInfo.rate = parent.Children[nTDCount - 10].InnerText.Trim();
                            posInfo.sell_amount = (posInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_SELL) ? double.Parse(parent.Children[nTDCount - 8].InnerText.Trim()) : 0;
                            posInfo.buy_amount = (posInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_BUY) ? double.Parse(parent.Children[nTDCount - 8].InnerText.Trim()) : 0;
                            string value = parent.Children[nTDCount - 9].InnerText.Trim();
                            // The cell may hold several lines; splitting on CR or LF and dropping
                            // empty pieces lets the first line be parsed as the entry rate.
                            string[] ss = value.Split("\r\n".ToArray<char>(), StringSplitOptions.RemoveEmptyEntries);
                            posInfo.realized_rate = double.Parse(ss[0]);

                            posInfo.profit = parent.Children[nTDCount - 6].InnerText.Trim();
                            string tmpv = parent.Children[nTDCount - 7].InnerText.Trim();
                            string[] tss = tmpv.Split("\r\n".ToArray<char>(), StringSplitOptions.RemoveEmptyEntries);
                            posInfo.realized_profit = double.Parse(tss[0]);
                        }
                        else if (nTDCount == 11)
                        {
                            // In the 11 layout every field sits one cell further left than in the
                            // 14 layout, and time is read from cell 0.
                            posInfo.time = parent.Children[nTDCount - 11].InnerText.Trim();
                            posInfo.order_number = parent.Children[nTDCount - 10].InnerText.Trim();
                            posInfo.rate = parent.Children[nTDCount - 9].InnerText.Trim();
                            posInfo.sell_amount = (posInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_SELL) ? double.Parse(parent.Children[nTDCount - 7].InnerText.Trim()) : 0;
                            posInfo.buy_amount = (posInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_BUY) ? double.Parse(parent.Children[nTDCount - 7].InnerText.Trim()) : 0;
                            string value = parent.Children[nTDCount - 8].InnerText.Trim();
                            string[] ss = value.Split("\r\n".ToArray<char>(), StringSplitOptions.RemoveEmptyEntries);
                            posInfo.realized_rate = double.Parse(ss[0]);

                            posInfo.profit = parent.Children[nTDCount - 5].InnerText.Trim();
                            string tmpv = parent.Children[nTDCount - 6].InnerText.Trim();
                            string[] tss = tmpv.Split("\r\n".ToArray<char>(), StringSplitOptions.RemoveEmptyEntries);
                            posInfo.realized_profit = double.Parse(tss[0]);
                        }
                        else if (nTDCount == 13)
                        {
                            // The 13 layout uses the same offsets from the final index as the 14
                            // layout.
                            posInfo.time = parent.Children[nTDCount - 12].InnerText.Trim();
                            posInfo.order_number = parent.Children[nTDCount - 11].InnerText.Trim();
                            posInfo.rate = parent.Children[nTDCount - 10].InnerText.Trim();
                            posInfo.sell_amount = (posInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_SELL) ? double.Parse(parent.Children[nTDCount - 8].InnerText.Trim()) : 0;
                            posInfo.buy_amount = (posInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_BUY) ? double.Parse(parent.Children[nTDCount - 8].InnerText.Trim()) : 0;
                            string value = parent.Children[nTDCount - 9].InnerText.Trim(); 
                            string[] ss = value.Split("\r\n".ToArray<char>(), StringSplitOptions.RemoveEmptyEntries);
                            posInfo.realized_rate = double.Parse(ss[0]);

                            posInfo.profit = parent.Children[nTDCount - 6].InnerText.Trim();
                            string tmpv = parent.Children[nTDCount - 7].InnerText.Trim();
                            string[] tss = tmpv.Split("\r\n".ToArray<char>(), StringSplitOptions.RemoveEmptyEntries);
                            posInfo.realized_profit = double.Parse(tss[0]);
                        }

                        // A double.Parse failure in any row throws to the catch, so no partial
                        // list is published.
                        m_PositionListTemp.Add(posInfo);
                    }
                }
                // The public list is only changed here, after every row has parsed.
                Fx_PositionList.Clear();
                Fx_PositionList.AddRange(m_PositionListTemp);
            }
            catch (Exception )
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Joins all pair codes without slashes and separated by commas, giving
        /// "USDJPY,EURJPY,...,AUDUSD" in siteCurrency order.
        /// </summary>
        string getAllCurrencyString()
        {
            string rst = "";
            for (int i = 0; i < siteCurrency.Count(); i++)
            {
                if (i > 0)
                {
                    rst += ",";
                }
                rst += siteCurrency[i].Replace("/", "");
            }
            return rst;
        }

        /// <summary>
        /// Returns two price strings for one pair, from a response that is re-downloaded at most
        /// once per 100 ms and shared by all pairs. The record starts at the pair code without its
        /// slash and ends at the next "!". Fields 1 and 2 of its comma split are returned. A
        /// missing code or missing terminator returns null.
        /// </summary>
        public override string[] Fx_GetRateByCurrency(int nCurrencyPairIndex)
        {
            // Calls within 100 ms of the last download reuse m_sRatesContent, including an empty
            // result from a failed download.
            TimeSpan tsDelta = DateTime.Now - m_dtRateUpdateTime;
            if (tsDelta.TotalMilliseconds > 100)
            {
                m_sRatesContent = ReadInternetFile(m_rateUrl + getAllCurrencyString());
                m_dtRateUpdateTime = DateTime.Now;
            }
            // A failed download leaves an empty string, so this finds nothing and the method
            // returns null.
            int nIndex = m_sRatesContent.IndexOf(siteCurrency[nCurrencyPairIndex].Replace("/", ""));
            if (nIndex == -1)
            {
                return null;
            }

            // The record runs from the code to the next "!" (that character is excluded); for
            // example, "USDJPY,a,b!" gives "USDJPY,a,b".
            int nLastIndex = m_sRatesContent.IndexOf("!", nIndex);
            if (nLastIndex == -1)
            {
                return null;
            }

            string tmp = m_sRatesContent.Substring(nIndex, nLastIndex - nIndex);

            //After acquiring ahead, it returns.
            string[] b;
            // value[0] is the pair code itself, so the two prices are fields 1 and 2.
            string[] value = tmp.Split(new char[] { ',' });
            b = new string[2];
            b[0] = value[1];
            b[1] = value[2];
            return b;
        }

        /// <summary>
        /// Reads account figures into site_property. It opens the account-management menu item in
        /// the header frame, waits for the "order" frame, then scans td cells. In a four-cell row,
        /// a known label's value is the next cell with its last character removed. A missing menu
        /// item or any parse exception ends in the catch block and returns -1.
        /// </summary>
        public override int Fx_SetSiteProperty()
        {
            try
            {
                HtmlDocument hdoc = GetDocument();
                HtmlWindow windowHeader = hdoc.Window.Frames["header"];
                HtmlWindow windowAll = hdoc.Window.Frames["order"];
                if (windowHeader == null || windowAll == null)
                {
                    return -1;
                }

                // navi1 holds the header menu as li items; the first li whose HTML contains "口座管理"
                // gives its first child as the link to click.
                HtmlElement menu2 = windowHeader.Document.GetElementById("navi1");
                if (menu2 == null)
                {
                    return -1;
                }
                HtmlElementCollection hec = menu2.GetElementsByTagName("li");
                if (hec == null || hec.Count == 0)
                {
                    return -1;
                }

                // Stays null if no item matches, and the Focus call below then falls into the
                // catch block.
                HtmlElement lipro1 = null;
                foreach (HtmlElement he in hec)
                {
                    if (he.InnerHtml.Contains("口座管理"))
                    {
                        lipro1 = he.Children[0];
                        break;
                    }
                }

                lipro1.Focus();
                lipro1.InvokeMember("Click");
                if (WaitFrameLoad(windowAll) == -1)
                {
                    return -1;
                }
                HtmlDocument docAll = windowAll.Document;
                
                // Cells are walked in document order, so hec_td[i + 1] is the cell after a label
                // cell, which holds its value in the same four-cell row.
                HtmlElementCollection hec_td = docAll.GetElementsByTagName("td");
                for (int i = 0; i < hec_td.Count; i++)
                {
                    if (hec_td[i].InnerText != null)
                    {
                        string stext = hec_td[i].InnerText.Trim();
                        // The last character of the value, a unit suffix, is cut off before
                        // parsing; a non-numeric remainder throws and the whole call returns -1.
                        if (stext == "預託保証金" && hec_td[i].Parent.Children.Count == 4)
                        {
                            string value = hec_td[i + 1].InnerText.Trim();
                            site_property.balance = double.Parse(value.Substring(0, value.Length - 1));
                        }
                        if (stext == "実質保証金" && hec_td[i].Parent.Children.Count == 4)
                        {
                            string value = hec_td[i + 1].InnerText.Trim();
                            site_property.equity = double.Parse(value.Substring(0, value.Length - 1));
                        }
                        if (stext == "必要保証金" && hec_td[i].Parent.Children.Count == 4)
                        {
                            string value = hec_td[i + 1].InnerText.Trim();
                            site_property.margin_used = double.Parse(value.Substring(0, value.Length - 1));
                        }
                        if (stext == "レバレッジ" && hec_td[i].Parent.Children.Count == 4)
                        {
                            string value = hec_td[i + 1].InnerText.Trim();
                            // The parsed number is multiplied by 10, so a value of 25 followed by
                            // one unit character stores 250.
                            site_property.leverage = int.Parse(value.Substring(0, value.Length - 1)) * 10;
                        }
                        if (stext == "預託保証金率" && hec_td[i].Parent.Children.Count == 4)
                        {
                            string value = hec_td[i + 1].InnerText.Trim();
                            value = value.Substring(0, value.Length - 1);
                            // An unparseable margin ratio is stored as -1 instead of failing the
                            // whole call.
                            if (!double.TryParse(value, out site_property.margin_ratio))
                            {
                                site_property.margin_ratio = -1;
                            }
                        }
                        // The total profit cell holds its number in its second child. Reading it
                        // ends the scan, so labels after it are not read, and a bad number stores
                        // 0.
                        if (stext.StartsWith("総合計損益"))
                        {
                            if (hec_td[i].Children != null && hec_td[i].Children.Count >= 2)
                            {
                                string value = hec_td[i].Children[1].InnerText.Trim();
                                if (!double.TryParse(value,out site_property.allprofit))
                                {
                                    site_property.allprofit = 0;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
            return 0;
        }

        string ReadInternetFile(string url)
        {
            // Returns the whole response body read by a StreamReader, or "" when the request or
            // read throws.
            string Content = "";
            try
            {
                //指定したURLのデータの読み込みを行うストリームを取得します
                //文字列などはUTF8形式でダウンロードします。
                //ストリームから読み込むためのStreamReaderを作成
                using (WebClient myWebClient = new WebClient())
                using (Stream myStream = myWebClient.OpenRead(url))
                using (StreamReader sr = new StreamReader(myStream))
                {
                    //最後までストリームを読み込む
                    Content = sr.ReadToEnd();
                }
            }
            catch (Exception)
            {
            }
            return Content;
        }

        /// <summary>
        /// Debugging function for XML contents.
        /// </summary>
        /// <param name="data"></param>
        private void WriteXML(string data, string FileName = "PageSource")
        {
            // Writes into a "Feeds" folder beside the executable and creates that folder on first
            // use.
            string folderName = System.IO.Path.Combine(Application.StartupPath, "Feeds");
            if (System.IO.Directory.Exists(folderName) == false)
            {
                System.IO.Directory.CreateDirectory(folderName);
            }

            // FileMode.Create replaces any earlier file of the same name.
            FileStream localFile = new FileStream(System.IO.Path.Combine(folderName, FileName + ".txt"), FileMode.Create, FileAccess.Write);
            // GetBytes returns only the encoded text, so no byte-order mark is written even though
            // the encoding is built with one.
            Byte[] Content = new System.Text.UTF8Encoding(true).GetBytes(data);
            localFile.Flush();
            localFile.Write(Content, 0, Content.Length);
            localFile.Close();
        }

        /// <summary>
        /// Sums, for one pair and one side, each matching position's realized_profit plus its
        /// unrealized profit at current rates. The unrealized part is price difference × amount ×
        /// lot unit, converted to yen for non-JPY pairs and truncated toward zero.
        /// </summary>
        public override double GetPositionProfit(int nCurrencyIndex, SELL_BUY_KIND sellBuy)
        {
            string[] rates = null;
            double profit = 0;
            double dJpyRate = 1.0;
            // Works on a copy of the list, so changes to Fx_PositionList during the loop do not
            // affect this sum.
            ArrayList pl = new ArrayList(Fx_PositionList);
            int nCount = pl.Count;
            double lotUnit = Fx_LotUnit;
            // The lot unit comes from the pair's index, for example 100000 for MXN/JPY.
            lotUnit = getCurrencyLotUnit(nCurrencyIndex);
            for (int i = 0; i < nCount; i++)
            {
                POSITION_INFO posInfo = (POSITION_INFO)pl[i];
                // posInfo.symbol holds the slashed form taken from the position links, which
                // matches the SITECURRENCY entries.
                if (SITECURRENCY[nCurrencyIndex] != posInfo.symbol)
                {
                    continue;
                }
                // rates[0] prices a buy position and rates[1] a sell position; missing rates skip
                // the position instead of failing.
                rates = getRateByCurrency(nCurrencyIndex);
                if (rates == null || rates.Count() < 2)
                {
                    continue;
                }
                // Positions with no amount on the requested side add nothing, not even their
                // realized profit.
                if (sellBuy == SELL_BUY_KIND.SELL_BUY_KIND_BUY && posInfo.buy_amount <= 0)
                {
                    continue;
                }
                if (sellBuy == SELL_BUY_KIND.SELL_BUY_KIND_SELL && posInfo.sell_amount <= 0)
                {
                    continue;
                }
                double profit1 = 0;
                // Example buy: rate 150.50, entry 150.00, 2 lots of 10000 gives 0.50 × 2 × 10000 =
                // 10000. Example sell on EUR/USD: entry 1.1000, rate 1.0950, 1 lot gives 50 before
                // conversion.
                if (sellBuy == SELL_BUY_KIND.SELL_BUY_KIND_BUY && posInfo.buy_amount > 0)
                {
                    profit1 = (double.Parse(rates[0]) - posInfo.realized_rate) * posInfo.buy_amount * lotUnit;
                }
                else if (sellBuy == SELL_BUY_KIND.SELL_BUY_KIND_SELL && posInfo.sell_amount > 0)
                {
                    profit1 = (posInfo.realized_rate - double.Parse(rates[1])) * posInfo.sell_amount * lotUnit;
                }
                // Only pairs not quoted in JPY are converted. GetJPYRate gets true for a gain and
                // false for a loss.
                if (profit1 != 0 && (!posInfo.symbol.EndsWith("JPY")))
                {
                    if (profit1 > 0)
                    {
                        dJpyRate = GetJPYRate(posInfo.symbol, true);
                    }
                    else
                    {
                        dJpyRate = GetJPYRate(posInfo.symbol, false);
                    }
                }
                // Positive results are floored and negative ones ceiled, so 1234.7 adds 1234 and
                // -1234.7 adds -1234.
                double roundoff = RoundOff(profit1 * dJpyRate);
                if (roundoff > 0)
                {
                    roundoff = Math.Floor(roundoff);
                }
                else
                {
                    roundoff = Math.Ceiling(roundoff);
                }
                profit += posInfo.realized_profit + roundoff;
            }
            pl.Clear();
            return profit;
        }
    }
}
