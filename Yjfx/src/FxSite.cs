/*
 * Automates a foreign-exchange trading website through a WinForms WebBrowser. It logs in by
 * filling form fields, reads quotes from a plain-text feed, and places, settles and lists
 * positions by working through the site's framed pages. Most operations take the document from
 * GetDocument(), run script in the "mainMenu" frame to load a page into the "main_D" frame, then
 * read that frame after WaitFrameLoad. Order and settlement submission switch to a separate
 * WebBrowser, m_orderWeb, which first fetches a request key and then calls the order servlet with
 * a query string. The waits are sleep loops that pump Application.DoEvents and are bounded by
 * StartCheckTime/CheckTimeOuted, so every call blocks its caller until the page responds or times
 * out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Net;

namespace Yjfx
{
    /// <summary>
    /// Site adapter on CFxSite.CFxSiteAbstract. The constructor fills the base fields site_url,
    /// Fx_LotUnit and site_property, and the overrides supply the Fx_* entry points.
    /// </summary>
    public class FxSite : CFxSite.CFxSiteAbstract 
    {
        /// <summary>
        /// Returns the shared static array itself, so a caller that edits an element changes it for
        /// every instance.
        /// </summary>
        public override string[] SITECURRENCY
        {
            get { return siteCurrency; }
        }

        /// <summary>
        /// This order defines the currency index that callers pass as symbolID. pairCurrency
        /// repeats the same order, and the order query sends the index plus one as P001: EUR/USD is
        /// index 0 and is sent as "1".
        /// </summary>
        public static string[] siteCurrency = new string[] 
        { 
            "EUR/USD", "USD/JPY", "EUR/JPY", "AUD/JPY", "GBP/JPY", "NZD/JPY", "CAD/JPY", "CHF/JPY", "GBP/USD", "ZAR/JPY", "AUD/USD", "NZD/USD"
        };
        /// <summary>
        /// Pages used by Fx_Login and Fx_LogOut. The quote URL is read through ReadInternetFile,
        /// outside the browser, by Fx_GetRateByCurrency.
        /// </summary>
        public string m_sLoginURL = "https://d.gaikaex.net/servlet/login";
        public string m_sLogoutURL = "https://d.gaikaex.net/servlet/logout?LOGOUT=0&QUERYPARAMS=00;00";
        public string m_rateUrl = "https://d.gaikaex.net/quote.txt";

        /// <summary>
        /// Set by Fx_Login and Fx_SetSiteLoginInfo. Only Fx_Login writes them into the page.
        /// </summary>
        private string m_sUsername = "";
        private string m_sPassword = "";
        public string strSesn = "";

        /// <summary>
        /// All three stay null until InitializeBrowser runs. pairPosList and pairPosListJapan are
        /// parallel: one index gives a symbol and the label the site shows for it. Their order
        /// differs from pairCurrency, so an index from one table must not be used in the other.
        /// </summary>
        private string[] pairCurrency = null;
        private string[] pairPosList = null;
        private string[] pairPosListJapan = null;
        /// <summary>
        /// Second browser used only for the request-key and order calls. It is disposed and
        /// recreated at each order or settlement, so at most one exists at a time.
        /// </summary>
        private WebBrowser m_orderWeb = null;

        /// <summary>
        /// Staging list for Fx_GetPositionList. Rows are collected here first, and Fx_PositionList
        /// is replaced only after every row has been read.
        /// </summary>
        public ArrayList m_PositionListTemp = new ArrayList();
        public string m_sRateBuffer = "";
        /// <summary>
        /// The default DateTime is far in the past, so the first rate request always downloads.
        /// </summary>
        private DateTime m_dtRateUpdateTime = new DateTime();

        /// <summary>
        /// Set by orderBrowser_DocumentCompleted and reset and polled by WaitOrderPage. This is the
        /// only link between the order browser's events and the waiting code.
        /// </summary>
        private bool m_bOrderFinished = false;

        public FxSite()
        {
            site_url = "http://www.yjfx.jp";

            // Converts between lots and currency units. For example, 2.5 lots is sent as 2500 in
            // order queries, and a page quantity of 10000 reads back as 10 lots.
            Fx_LotUnit = 1000.0;

            site_property.leverage = 1;


            // This setting is process-wide. It applies to the WebClient in ReadInternetFile and to
            // any other ServicePointManager-based HTTP call in the process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        public override void InitializeBrowser()
        {
            // With no browser the method returns before the pair tables are built, so the lookups
            // in the trading methods have nothing to index.
            if (Fx_Browser == null) return;
            // The base handler tracks page completion for WaitLoadPage and WaitFrameLoad.
            // Fx_LogOut detaches it again on timeout.
            Fx_Browser.DocumentCompleted += base.webBrowser_DocumentCompleted;
            TrySetSuppressScriptErrors(Fx_Browser, true);
            Fx_Browser.ScriptErrorsSuppressed = true;
            pairCurrency = new string[] { "EUR/USD", "USD/JPY", "EUR/JPY", "AUD/JPY", "GBP/JPY", "NZD/JPY", "CAD/JPY", "CHF/JPY", "GBP/USD", "ZAR/JPY", "AUD/USD", "NZD/USD" };
            pairPosList = new string[] { "USD/JPY", "EUR/JPY", "EUR/USD", "AUD/JPY", "NZD/JPY", "GBP/JPY", "CHF/JPY", "CAD/JPY", "GBP/USD", "ZAR/JPY", "AUD/USD", "NZD/USD" };
            pairPosListJapan = new string[] { "ドル/円", "ユーロ/円", "ユーロ/ドル", "豪ドル/円", "ＮＺドル/円", "ポンド/円", "ｽｲｽﾌﾗﾝ/円", "ｶﾅﾀﾞﾄﾞﾙ/円", "ポンド/ドル", "ランド/円", "豪ドル/ドル", "ＮＺドル/ドル" };
        }


        /// <summary>
        /// Stores the credentials and rejects blank ones before touching the page. It then
        /// navigates to the login page, fills the fields, clicks the button and decides the result
        /// from the URL the browser ends on. Any exception becomes LOGIN_RESULT_OTHER_ERROR.
        /// </summary>
        public override CFxSite.LOGIN_RESULT Fx_Login(string struser ,string strpwd)
        {
            m_sUsername  = struser;
            m_sPassword  = strpwd;

            try
            {
                if (string.IsNullOrWhiteSpace(m_sUsername) || string.IsNullOrWhiteSpace(m_sPassword))
                {
                    return CFxSite.LOGIN_RESULT.LOGIN_RESULT_INCORRECT_LOGIN_INFO;
                }

                Fx_Browser.Navigate(m_sLoginURL);
                if (WaitLoadPage(40) == -1)
                {
                    return CFxSite.LOGIN_RESULT.LOGIN_RESULT_TIMEOUT;
                }

                HtmlDocument doc = null;
                HtmlElement btn = null;
                StartCheckTime();
                // Polls every 100 ms because the fields may appear after the load event. Values
                // are written on each pass until P001, P002 and loginBtn all exist, or
                // CheckTimeOuted(10) ends it with TIMEOUT.
                while (true)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                    if (CheckTimeOuted(10))
                    {
                        return CFxSite.LOGIN_RESULT.LOGIN_RESULT_TIMEOUT;
                    }
                    doc = GetDocument();
                    if (doc == null)
                        continue;
                    HtmlElement btUID = doc.GetElementById("P001");
                    if (btUID == null)
                        continue;
                    btUID.Focus();
                    btUID.SetAttribute("value", m_sUsername);
                    HtmlElement btPWD = doc.GetElementById("P002");
                    if (btPWD == null)
                        continue;
                    btPWD.Focus();
                    btPWD.SetAttribute("value", m_sPassword);
                    btn = doc.GetElementById("loginBtn");
                    if (btn == null)
                        continue;
                    break; 
                }
                btn.InvokeMember("Click");

                if (WaitLoadPage(40) == -1)
                {
                    return CFxSite.LOGIN_RESULT.LOGIN_RESULT_TIMEOUT;
                }

                StartCheckTime();
                // Each pass sleeps about 600 ms in total. The loop runs until the URL shows either
                // the error page or the post-login page.
                while (true)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(100);
                    if (CheckTimeOuted(20))
                    {
                        System.Console.WriteLine("Login Timeouted");
                        return CFxSite.LOGIN_RESULT.LOGIN_RESULT_TIMEOUT;
                    }
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(500);
                    // On the error page, LoginError decides whether the message is recognized. If
                    // it is not, the loop keeps polling, so an unrecognized error ends as
                    // LOGIN_RESULT_TIMEOUT after CheckTimeOuted(20) rather than as OTHER_ERROR.
                    if (Fx_Browser.Url.AbsoluteUri.IndexOf("lzca.pc.cot001.servlet.COt00102") > -1)
                    {
                        CFxSite.LOGIN_RESULT loginResult = CFxSite.LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR;
                        if (!LoginError(ref loginResult))
                        {
                            continue;
                        }
                        return loginResult;
                    }

                    // Reaching this page counts as a successful login, and control falls through
                    // to return SUCCESS.
                    if (Fx_Browser.Url.AbsoluteUri.IndexOf( "lzca.pc.cfr001.servlet.CFr00101") > - 1)
                    {
                        break;
                    }
                }
            }
            catch (Exception /*e*/)
            {
                return CFxSite.LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR;
            }
            return CFxSite.LOGIN_RESULT.LOGIN_RESULT_SUCCESS;
        }

        /// <summary>
        /// Does not navigate; it only inspects the page currently shown. It returns true only when
        /// the body HTML contains "priceboard", so an unrelated logged-in page still reports false.
        /// </summary>
        public override bool Fx_CheckLogin()
        {
            HtmlDocument doc = null;
            doc = GetDocument();
            if (doc == null)
            {
                return false;
            }
            if (doc.Body == null)
            {
                return false;
            }

            string response = doc.Body.InnerHtml;
            if (response.Contains("priceboard"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Waits for a body, but returns false at once if no document is available. It sets
        /// INCORRECT_LOGIN_INFO and returns true only when the body text contains the specific
        /// account-number message; any other text leaves loginResult unchanged and returns false.
        /// </summary>
        private bool LoginError(ref CFxSite.LOGIN_RESULT loginResult)
        {
            HtmlDocument doc = null;
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
                doc = GetDocument();
                if (doc == null)
                {
                    return false;
                }
            } while (doc.Body == null);

            string strError = doc.Body.InnerText;
            if (strError.IndexOf("ご入力の外貨exデモ口座番号(ログインID)は") > -1)
            {
                loginResult = CFxSite.LOGIN_RESULT.LOGIN_RESULT_INCORRECT_LOGIN_INFO;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns 0 once the logout page loads within WaitLoadPage(3). On timeout it detaches the
        /// base DocumentCompleted handler and returns -1; after a successful logout the handler
        /// stays attached.
        /// </summary>
        public override int Fx_LogOut()
        {
            Fx_Browser.Navigate(m_sLogoutURL);
            if (WaitLoadPage(3) == -1)
            {
                Fx_Browser.DocumentCompleted -= base.webBrowser_DocumentCompleted;
                Console.WriteLine("Load Home Page TimeOuted");
                return -1;
            }
            Console.WriteLine("home-page load completed");

            return 0;
        }

        /// <summary>
        /// Caches the downloaded feed for 100 ms, so rapid calls for several pairs share one
        /// download. The tabs become commas, and the method finds the token equal to
        /// pairCurrency[nCurrencyIndex] and returns the second and third tokens after it. For
        /// example, "USD/JPY&lt;tab&gt;x&lt;tab&gt;110.10&lt;tab&gt;110.13" returns {"110.10",
        /// "110.13"}.
        /// </summary>
        public override string[] Fx_GetRateByCurrency(int nCurrencyIndex)
        {
            TimeSpan span = DateTime.Now - m_dtRateUpdateTime;
            if (span.TotalMilliseconds > 100)
            {
                m_sRateBuffer = ReadInternetFile(m_rateUrl);
                m_dtRateUpdateTime = DateTime.Now;
            }

            string strData = m_sRateBuffer;

            strData = strData.Trim().Replace('\t', ',');
            string[] strAll = strData.Split(new char[] { ',' });
            string[] sValue = null;

            for (int i = 0; i < strAll.Length; i++)
            {
                // A failed download leaves an empty buffer. Splitting it gives one empty token,
                // nothing matches, and the method returns null.
                if (strAll[i] == pairCurrency[nCurrencyIndex])
                {
                    sValue = new string[2] { strAll[i + 2], strAll[i + 3] };
                    return sValue;
                }
            }

            strAll = null;
            strData = null;
            return null;
        }

        /// <summary>
        /// Read data from Internet connection.
        /// </summary>
        private string ReadInternetFile(string url)
        {
            // Returns the whole response body, or an empty string on any exception, so callers
            // cannot tell a network failure from an empty feed.
            string strBuffer = "";
            try
            {
                using (WebClient webClient = new WebClient())
                using (Stream stream = webClient.OpenRead(url))
                using (StreamReader reader = new StreamReader(stream))
                {
                    strBuffer = reader.ReadToEnd();
                }
            }
            catch (Exception /*e*/)
            {
            }
            return strBuffer;
        }

        /// <summary>
        /// Opens the new-order page in main_D, selects the pair by its site label and enters the
        /// lot count, then submits the confirmation form and checks the reply for error text. The
        /// actual order then goes through m_orderWeb: fetch a request key, send the order query,
        /// and return 0 only if the reply reports status 0. Every other path, including any
        /// exception, returns -1.
        /// </summary>
        public override int Fx_CreateOrder(CFxSite.ORDER_INFO reqInfo)
        {
            // Order URL : https://d.gaikaex.net/servlet/lzca.pc.cht001.servlet.CHt00101?M_CODE=SIDEMENU&KEY=Ht00101
            m_sLastOrderMessage = "";

            HtmlDocument doc = null;
            try
            {
                doc = GetDocument();
                HtmlDocument menuDoc = doc.Window.Frames["mainMenu"].Document;
                // Loads the order page by running the site's own menu script instead of
                // navigating, which keeps the frame layout intact.
                menuDoc.InvokeScript("eval", new object[] { "_displayMainFrame('/servlet/lzca.pc.cht001.servlet.CHt00101', 'Ht00101');" });

                HtmlWindow htmlwnd = doc.Window.Frames["main_D"];
                HtmlDocument htmlDoc = htmlwnd.Document;

                if (WaitFrameLoad(htmlwnd) == -1)
                {
                    return -1;
                }

                string strCurrency = "";
                int i = 0;
                // Maps reqInfo.symbol to its site label through the parallel tables. An unknown
                // symbol leaves strCurrency empty, so no option matches below.
                for (i = 0; i < pairPosList.Length; i++)
                {
                    if (reqInfo.symbol == pairPosList[i])
                    {
                        strCurrency = pairPosListJapan[i];
                        break;
                    }
                }
                HtmlElement eleCurrency = htmlDoc.GetElementById("P001");
                if (eleCurrency == null) return -1;

                // Clears "selected" on each option until the match is found. Options after the
                // match are not touched.
                foreach (HtmlElement ele in eleCurrency.Children)
                {
                    ele.SetAttribute("selected", "false");
                    if (ele.InnerText.Trim() == strCurrency)
                    {
                        ele.SetAttribute("selected", "true");
                        break;
                    }
                }
                /* Set Currency */
                eleCurrency.InvokeMember("OnChange");
                // OnChange makes the page reload the frame for the chosen pair, so the lot field
                // has to be read after this wait.
                if (WaitFrameLoad(htmlwnd) == -1)
                {
                    return -1;
                }

                /* Set Lot */
                HtmlElement eleLot = null;
                eleLot = htmlDoc.GetElementById("P003");
                if (eleLot == null) return -1;
                // The form takes the lot count as given, while the later query sends lots times
                // Fx_LotUnit.
                eleLot.SetAttribute("value", reqInfo.lots.ToString());

                Application.DoEvents();

                /* Click Order Button [Next Step] */
                htmlDoc.InvokeScript("eval", new object[] { "submitForm('frmMain', '/servlet/lzca.pc.cht001.servlet.CHt00102', 'POST', '_self', 'Ht00102');" });

                if (WaitFrameLoad(htmlwnd) == -1)
                {
                    return -1;
                }

                // The lot-over check searches InnerHtml and returns -1 without a message. The
                // order-error check searches InnerText and records m_sLastOrderMessage.
                string strResponse = htmlDoc.Body.InnerHtml.Trim();
                if (strResponse.IndexOf("取引数量が注文可能な余力を越えています。") > -1)
                {// Lot Over
                    return -1;
                }

                strResponse = htmlDoc.Body.InnerText.Trim();
                if (strResponse.IndexOf("注文を受付できません") > -1)
                {// Order Error
                    m_sLastOrderMessage = "注文を受付できません。";
                    return -1;
                }

                string strData = "";
                // The old browser is disposed, and the handler is attached to the new one before
                // Navigate, so the first completion event is not missed.
                if (m_orderWeb != null)
                {
                    m_orderWeb.Dispose();
                }
                m_orderWeb = new WebBrowser();
                m_orderWeb.DocumentCompleted += orderBrowser_DocumentCompleted;
                // Request Key
                m_orderWeb.Navigate(@"https://d.gaikaex.net/servlet/lzca.pc.cht100.servlet.CHt10099?AKEY=FLASH.Ht10099");
                if (WaitOrderPage() == -1)
                {
                    return -1;
                }
                strData = m_orderWeb.Document.Body.InnerText.Trim();

                // Get Key
                //<rkey>174101072017083111345400131994</rkey>

                int nStart = strData.IndexOf("<rkey>") + "<rkey>".Length;
                int nEnd = strData.IndexOf("</rkey>");

                XmlReader.Create(new StringReader(strData));

                // The key is the text between the rkey tags. If the tags are missing, nStart is 5
                // and nEnd is -1, so Substring throws and the catch returns -1.
                string strKey = strData.Substring(nStart, nEnd - nStart);

                string strParam = "";
                // Element 0 is sent as P006 for a sell and element 1 for a buy. A null result
                // throws when indexed, and the catch returns -1.
                string[] rate = getRateByCurrency(reqInfo.symbolID);
                // Do Order
                if (reqInfo.kind == CFxSite.SELL_BUY_KIND.SELL_BUY_KIND_SELL)
                {
                    // P002 is 1 for a sell and 0 for a buy. P003 is in units: 3 lots gives "3000".
                    // P001 is symbolID+1. P004 and P005 are 0 for a new order; the settlement
                    // query fills them.
                    strParam = "CANCELDIV=0&SLIPPAGE=3%2E0&RKEY=" + strKey + "&P006=" + rate[0] 
                        + "&P005=0&P004=0&P003=" + (reqInfo.lots * Fx_LotUnit).ToString() + "&P002=1&P001=" + (reqInfo.symbolID + 1).ToString() + "&SESN=undefined&AKEY=FLASH%2EHt10001";
                }
                else
                {
                    strParam = "CANCELDIV=0&SLIPPAGE=3%2E0&RKEY=" + strKey + "&P006=" + rate[1]
                        + "&P005=0&P004=0&P003=" + (reqInfo.lots * Fx_LotUnit).ToString() + "&P002=0&P001=" + (reqInfo.symbolID + 1).ToString() + "&SESN=undefined&AKEY=FLASH%2EHt10001";
                }

                // A new request key is fetched for every order, because each query carries the
                // RKEY just read.
                m_orderWeb.Navigate(@"https://d.gaikaex.net/servlet/lzca.pc.cht100.servlet.CHt10001?" + strParam);
                if (WaitOrderPage() == -1)
                {
                    return -1;
                }

                strResponse = m_orderWeb.Document.Body.InnerText.Trim();

                /**
                <?xml version='1.0' encoding='Shift_JIS'?>
                <data>
                <rkey>174144595293934636138307166814</rkey>
                <ct>20170831113536</ct>
                <pt>20170831113536</pt>
                <st>0</st>
                <oid>1144149939</oid>
                <pm>0.00</pm>
                <remainMarginAmount>1007932</remainMarginAmount>
                <depositAmount>1007932</depositAmount>
                <p>0.00</p>
                <positionProfitLoss>0</positionProfitLoss>
                <sc>lzca.pc.cht004</sc>
                <messages>
                <message type='2' code='14020002'>注文を受け付けました。</message>
                </messages>
                </data>
                */
                if (strResponse != null && strResponse != "" && strResponse.IndexOf("<st>0</st>") > -1)
                {
                    // Success depends only on the status element reading 0, as in the sample reply
                    // above. Any other reply, or an empty one, returns -1.
                    return 0;
                }
                return -1;
            }
            catch (Exception /*e*/)
            {
            }
            return -1;
        }

        /********************************************
        '[Function]:orderBrowser_DocumentCompleted
        '[Description]:this function is execute after navigation complete.
        '[Input]:sender , e
        '[Ouput]:none.
        '[Return]:none.
        ********************************************/
        public void orderBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Handler for m_orderWeb only. It ignores events once the field is null.
            if (m_orderWeb == null)
            {
                return;
            }
            // Only a completion whose URL equals the browser's current URL ends the wait, so
            // completions of inner documents are ignored.
            if (e.Url.AbsoluteUri == m_orderWeb.Url.AbsoluteUri)
            {
                m_bOrderFinished = true;
            }
        }

        /// <summary>
        /// Resets the flag before and after the wait, so a completion left over from an earlier
        /// navigation cannot satisfy the next call. It returns -1 after CheckTimeOuted(20) and 0
        /// otherwise.
        /// </summary>
        public int WaitOrderPage()
        {
            m_bOrderFinished = false;
            StartCheckTime();
            while (m_bOrderFinished == false)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
                if (CheckTimeOuted(20))
                {
                    m_bOrderFinished = false;
                    return -1;
                }
            }
            m_bOrderFinished = false;
            return 0;
        }

        /// <summary>
        /// A sell closes long lots (dblCurLots[1]) and a buy closes short lots (dblCurLots[0]). The
        /// site is touched only if the requested lots do not exceed what is held: holding 2 long
        /// lots and selling 3 returns -1 at once.
        /// </summary>
        public override int Fx_SettleOrder(CFxSite.ORDER_INFO reqInfo)
        {
            m_sLastOrderMessage = "";

            string sig = "";
            string sym = "";

            if (reqInfo.kind == CFxSite.SELL_BUY_KIND.SELL_BUY_KIND_SELL)
            {
                sig = "BID";
            }
            else
            {
                sig = "ASK";
            }
            int nSymbolID = reqInfo.symbolID;
            // symbolID indexes pairCurrency, not pairPosList.
            sym = pairCurrency[nSymbolID];

            double nMyLot = 0;
            if (reqInfo.kind == CFxSite.SELL_BUY_KIND.SELL_BUY_KIND_SELL)
            {
                nMyLot = reqInfo.dblCurLots[1];// long;
            }
            else
            {
                nMyLot = reqInfo.dblCurLots[0];// short
            }

            if (reqInfo.lots <= nMyLot)
            {
                return SettleMyOrder(sig, sym, reqInfo.lots);
            }
            return -1;
        }


        // * SettleMyOrder ( "BID", "EUR/USD", 100_000 )   -> Settle LONG Position
        // * SettleMyOrder ( "ASK", "EUR/USD", 100_000 )   -> Settle SHORT Position

        public int SettleMyOrder(string strSignal, // "BID" or "ASK"
                             string strSymbol, // Currency Name
                             double dblSettleLots // Lots
                             )
        {
            // https://d.gaikaex.net/servlet/lzca.pc.cre00701.servlet.CRe00701?M_CODE=SIDEMENU&KEY=RE00701
            // 決済注文書
            HtmlDocument doc = null;
            // The same counter is reused across loops, and its value after the row search tells
            // whether a matching row was found.
            int i=0;
            try
            {
                doc = GetDocument();
                HtmlDocument menuDoc = doc.Window.Frames["mainMenu"].Document;
                menuDoc.InvokeScript("eval", new object[] { "_displayMainFrame('/servlet/lzca.pc.cre007.servlet.CRe00701', 'Re00701');" });

                HtmlWindow htmlwnd = doc.Window.Frames["main_D"];
                HtmlDocument htmlDoc = htmlwnd.Document;

                if (WaitFrameLoad(htmlwnd) == -1)
                {
                    return -1;
                }

                // A 1-based pair index is built into the page's script calls. It stays 0 if
                // strSymbol is not in pairCurrency, and then no row matches.
                int nSymbolIndex = 0;
                for (i = 0; i < pairCurrency.Length; i ++)
                {
                    if (pairCurrency[i] == strSymbol)
                    {
                        nSymbolIndex = i + 1;
                        break;
                    }
                }

                /* Settle Position list of Currency */
                HtmlElementCollection items = null;
                // Finds the summary table by its run of header cells and takes its rows from the
                // header's grandparent element.
                HtmlElementCollection thCollection = htmlDoc.GetElementsByTagName("th");
                for (i = 0; i < thCollection.Count; i ++ )
                {
                    if (thCollection[i].InnerText.Trim() == "通貨ペア"
                        && thCollection[i + 1].InnerText.Trim() == "売買"
                        && thCollection[i + 2].InnerText.Trim() == "平均約定価格"
                        && thCollection[i + 6].InnerText.Trim() == "決済"
                        )
                    {
                        items = thCollection[i].Parent.Parent.GetElementsByTagName("tr");
                        break;
                    }
                }

                /* Get suitable order */
                HtmlElementCollection info = null;
                string sInfo = null;

                // Row 0 holds the headers. ASK looks for a settle button whose script ends in '1'
                // and BID one ending in '0'. The first element in the last cell of the first
                // matching row is clicked.
                for (i = 1; i < items.Count; i ++)
                {
                    if (strSignal == "ASK")
                    {
                        info = items[i].GetElementsByTagName("td");
                        sInfo = info[info.Count - 1].InnerHtml;
                        if (sInfo == null || sInfo.Trim() == "")
                            continue;

                        if (sInfo.IndexOf("_showSettleOrderList('" + nSymbolIndex + "', '', '1');") <= -1)
                            continue;
                        
                        info[info.Count - 1].All[0].Focus();
                        info[info.Count - 1].All[0].SetAttribute("selected", "selected");
                        info[info.Count - 1].All[0].InvokeMember("Click");
                        break;
                    }
                    else
                    {
                        info = items[i].GetElementsByTagName("td");
                        sInfo = info[info.Count - 1].InnerHtml;
                        if (sInfo == null || sInfo.Trim() == "")
                            continue;

                        if (sInfo.IndexOf("_showSettleOrderList('" + nSymbolIndex + "', '', '0');") > -1)
                        {
                            info[info.Count - 1].All[0].Focus();
                            info[info.Count - 1].All[0].SetAttribute("selected", "selected");
                            info[info.Count - 1].All[0].InvokeMember("Click");
                            break;
                        }
                    }
                }
                // When no row matched, the loop leaves i equal to Count and the method returns 0,
                // so having nothing to settle counts as success. If the table was not found, items
                // is null, the loop throws, and the catch returns -1.
                if (i == items.Count)
                {
                    // There is no suitable position ...
                    return 0;
                }

                if (WaitFrameLoad(htmlwnd) == -1)
                {
                    return -1;
                }
                /*
                'Selected Button: onclick="_showSettleOrderList('2', '', '0');"   SELL
                'Selected Button: onclick="_showSettleOrderList('2', '', '1');"   BUY
                */
                //'Settlement Order Page  [Order List]
                //'https://d.gaikaex.net/servlet/lzca.pc.cre00701.servlet.CRe00701?M_CODE=SIDEMENU&KEY=Re00701

                HtmlElementCollection thItems = null;
                HtmlElementCollection trItems = null;
                double nLots = 0;
                string sSettles = "";
                string sNumbers = "";

                // The second page lists single positions. Its table is found through the quantity
                // header cell.
                thItems = htmlDoc.GetElementsByTagName("th");
                if (thItems == null || thItems.Count == 0)
                {
                    return -1;
                }

                trItems = null;
                foreach (HtmlElement ele in thItems)
                {
                    if (ele.InnerText.Trim() == "注文数量")
                    {
                        trItems = ele.Parent.Parent.GetElementsByTagName("tr");
                        break;
                    }
                }
                if (trItems == null)
                {
                    return -1;
                }
                
                // Fills positions greedily in page order. Requesting 2.5 lots against rows of 1, 1
                // and 1 sets 1, 1 and then 0.5 and stops, giving sSettles "1000,1000,500" and the
                // matching position numbers. Once the request reaches exactly 0, later rows are
                // passed over.
                for (i = 1; i < trItems.Count; i++)
                {
                    HtmlElementCollection tdColumn = null;
                    tdColumn = trItems[i].GetElementsByTagName("td");

                    // Get All position list
                    if (tdColumn.Count < 8) continue;

                    HtmlElementCollection colplaces = null;
                    colplaces = tdColumn[2].GetElementsByTagName("span");

                    // The quantity is the span text in the third cell with commas removed, divided
                    // by the lot unit: "10,000" becomes 10.
                    nLots = double.Parse(colplaces[0].InnerText.Replace(",", "")) / Fx_LotUnit;
                    HtmlElementCollection elementCollection = null;
                    elementCollection = tdColumn[7].GetElementsByTagName("input");
                    // The second input in the eighth cell is the quantity box. A row without it
                    // aborts the whole settlement with -1.
                    if (elementCollection == null || elementCollection.Count < 2)
                    {
                        return -1;
                    }

                    if (dblSettleLots >= nLots)
                    {
                        elementCollection[1].SetAttribute("value", nLots.ToString());
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(50);

                        dblSettleLots -= nLots;

                        sSettles += "," + (nLots * Fx_LotUnit).ToString();
                        sNumbers += "," + tdColumn[0].InnerText.Trim();
                    }
                    else
                    {
                        if (dblSettleLots > 0)
                        {
                            elementCollection[1].SetAttribute("value", dblSettleLots.ToString());
                            Application.DoEvents();
                            System.Threading.Thread.Sleep(50);

                            sSettles += "," + (dblSettleLots * Fx_LotUnit).ToString();
                            sNumbers += "," + tdColumn[0].InnerText.Trim();
                            break;
                        }
                    }
                }
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);

                // Removes the leading comma. If no row was selected, the string is empty,
                // Substring throws, and the catch returns -1.
                sNumbers = sNumbers.Substring(1);
                sSettles = sSettles.Substring(1);

                /* Click Order Button [Next Step] */
                //Order URL : https://d.gaikaex.net/servlet/lzca.pc.cht002.servlet.CHt00202?M_CODE=SIDEMENU&KEY=Ht00202
                htmlDoc.InvokeScript("eval", new object[] { "submitForm('frmMain', '/servlet/lzca.pc.cht002.servlet.CHt00202', 'POST', '_self', 'Ht00203');" });

                // After submitting, the page is checked for two messages, a rejected order and no
                // position selected, each with its own m_sLastOrderMessage.
                if (WaitFrameLoad(htmlwnd) == -1)
                {
                    return -1;
                }

                string str = htmlDoc.Body.InnerText;
                if (str.IndexOf("注文を受付できません") > -1)
                {
                    m_sLastOrderMessage = "注文を受付できません。";
                    return -1;
                }
                if (str.IndexOf("決済対象ポジションを選択して下さい") > -1)
                {
                    m_sLastOrderMessage = "決済対象ポジションを選択してください。";
                    return -1;
                }

                // Request Key
                string strData = "";
                // Same request-key step as Fx_CreateOrder, through a fresh order browser.
                if (m_orderWeb != null)
                {
                    m_orderWeb.Dispose();
                }
                m_orderWeb = new WebBrowser();
                m_orderWeb.DocumentCompleted += orderBrowser_DocumentCompleted;
                m_orderWeb.Navigate(@"https://d.gaikaex.net/servlet/lzca.pc.cht100.servlet.CHt10099?AKEY=FLASH.Ht10099");
                if (WaitOrderPage() == -1)
                {
                    return -1;
                }

                strData = m_orderWeb.Document.Body.InnerText.Trim();

                // Get Key
                //<rkey>174101072017083111345400131994</rkey>
                int nStart = strData.IndexOf("<rkey>") + "<rkey>".Length;
                int nEnd = strData.IndexOf("</rkey>");

                XmlReader.Create(new StringReader(strData));

                string strKey = strData.Substring(nStart, nEnd - nStart);

                string strParam = "";
                // 0-based index for the rate lookup and P001; it equals nSymbolIndex - 1.
                int nCurrency = 0;
                for (i = 0; i < pairCurrency.Length; i ++)
                {
                    if (pairCurrency[i] == strSymbol)
                    {
                        nCurrency = i;
                        break;
                    }
                }
                string[] rate = getRateByCurrency(nCurrency);
                // Do Order
                if (strSignal == "BID")
                {
                    // BID uses rate[0] and P002=1, ASK uses rate[1] and P002=0. P005=1 marks a
                    // settlement, and P004/P003 carry the comma-joined position numbers and unit
                    // quantities built above.
                    strParam = "CANCELDIV=0&SLIPPAGE=3%2E0&RKEY=" + strKey + "&P006=" + rate[0] + "&P005=1&P004=" + sNumbers + "&P003=" + sSettles + "&P002=1&P001=" + (nCurrency + 1).ToString() + "&SESN=undefined&AKEY=FLASH%2EHt10001";
                }
                else
                {
                    strParam = "CANCELDIV=0&SLIPPAGE=3%2E0&RKEY=" + strKey + "&P006=" + rate[1] + "&P005=1&P004=" + sNumbers + "&P003=" + sSettles + "&P002=0&P001=" + (nCurrency + 1).ToString() + "&SESN=undefined&AKEY=FLASH%2EHt10001";
                }

                // Settlement goes to a different servlet from new orders, but the reply is judged
                // the same way.
                m_orderWeb.Navigate(@"https://d.gaikaex.net/servlet/lzca.pc.cht002.servlet.CHt00212?" + strParam);
                if (WaitOrderPage() == -1)
                {
                    return -1;
                }

                strData = m_orderWeb.Document.Body.InnerText.Trim();

                /**
                <?xml version='1.0' encoding='Shift_JIS'?>
                <data>
                <rkey>174144595293934636138307166814</rkey>
                <ct>20170831113536</ct>
                <pt>20170831113536</pt>
                <st>0</st>
                <oid>1144149939</oid>
                <pm>0.00</pm>
                <remainMarginAmount>1007932</remainMarginAmount>
                <depositAmount>1007932</depositAmount>
                <p>0.00</p>
                <positionProfitLoss>0</positionProfitLoss>
                <sc>lzca.pc.cht004</sc>
                <messages>
                <message type='2' code='14020002'>注文を受け付けました。</message>
                </messages>
                </data>
                */
                if (strData != null && strData != "" && strData.IndexOf("<st>0</st>") > -1)
                {
                    // Success only when the reply's status element reads 0.
                    return 0;
                }
                return -1;

            }
            catch (Exception)
            {
                return -1;
            }
        }

        // * SettleAllMyOrder ( "BID" , "EUR/USD" )   -> Settle all LONG Order
        // * SettleAllMyOrder ( "ASK" , "EUR/USD" )   -> Settle all SHORT Order
        public override int Fx_SettleAllOrder(int symbolID)
        {
            // Closes long positions first, then short ones. If the first pass fails, the second is
            // not attempted.
            m_sLastOrderMessage = "";

            string sSymbol = pairCurrency[symbolID];
            // first, settle Long-Order
            if (!SettleAllMyOrder("BID", sSymbol))
            {
                return -1;
            }

            // Fixed pause of about CheckTimeOuted(1) between the two passes, so the second starts
            // from a page that has finished the first.
            StartCheckTime();
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            } while (!CheckTimeOuted(1));

            if (!SettleAllMyOrder("ASK", sSymbol))
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Opens the settlement page, clicks the settle-all control for the matching pair and side,
        /// then presses EXEC. It returns true when no matching row exists or when the completion
        /// text appears, and false on any failure or exception. BID matches a script ending in '1'
        /// and ASK one ending in '0'; the third element in the row's last cell is clicked.
        /// </summary>
        private bool SettleAllMyOrder( string strSignal , string strSymbol , double dblSettleLots = 0)
        {
            int i = 0;

            HtmlDocument doc = null;
            try
            {
                doc = GetDocument();
                // Returns false if no page body is loaded, before any frame lookups.
                if (doc.Body == null)
                    return false;

                HtmlDocument menuDoc = doc.Window.Frames["mainMenu"].Document;
                HtmlWindow htmlwnd = doc.Window.Frames["main_D"];
                HtmlDocument htmlDoc = htmlwnd.Document;
                // htmlwnd is taken before the script runs, and WaitFrameLoad then waits on that
                // same window.
                menuDoc.InvokeScript("eval", new object[] { "_displayMainFrame('/servlet/lzca.pc.cre007.servlet.CRe00701', 'Re00701');" });

                //https://d.gaikaex.net/servlet/lzca.pc.cre00701.servlet.CRe00701?M_CODE=SIDEMENU&KEY=Re00701
                if (WaitFrameLoad(htmlwnd) == -1)
                {
                    return false;
                }

                int nSymbolIndex = 0;
                for (i = 0; i < pairCurrency.Length; i ++)
                {
                    if (pairCurrency[i] == strSymbol)
                    {
                        nSymbolIndex = i + 1;
                        break;
                    }
                }
                HtmlElementCollection items;
                items = null;
                HtmlElementCollection thCollection = htmlDoc.GetElementsByTagName("th");
                for (i = 0; i < thCollection.Count; i ++)
                {
                    if (thCollection[i].InnerText.Trim() == "通貨ペア"
                        && thCollection[i + 1].InnerText.Trim() == "売買"
                        && thCollection[i + 2].InnerText.Trim() == "平均約定価格"
                        && thCollection[i + 6].InnerText.Trim() == "決済"
                        )
                    {
                        items = thCollection[i].Parent.Parent.GetElementsByTagName("tr");
                        break;
                    }
                }
                HtmlElementCollection info = null;
                string sInfo = null;
                for (i = 1; i < items.Count; i ++)
                {
                    if (strSignal == "BID")
                    {
                        info = items[i].GetElementsByTagName("td");
                        sInfo = info[info.Count - 1].InnerHtml;
                        if (sInfo == null || sInfo.Trim() == "")
                            continue;

                        if (sInfo.IndexOf("_showSettleAllOrderList('" + nSymbolIndex + "', '1');") <= -1)
                            continue;
                        info[info.Count - 1].All[2].Focus();
                        info[info.Count - 1].All[2].SetAttribute("selected", "selected");
                        info[info.Count - 1].All[2].InvokeMember("Click");
                        break;
                    }
                    else
                    {
                        info = items[i].GetElementsByTagName("td");
                        sInfo = info[info.Count - 1].InnerHtml;
                        if (sInfo == null || sInfo.Trim() == "")
                            continue;

                        if (sInfo.IndexOf("_showSettleAllOrderList('" + nSymbolIndex + "', '0');") > -1)
                        {
                            info[info.Count - 1].All[2].Focus();
                            info[info.Count - 1].All[2].SetAttribute("selected", "selected");
                            info[info.Count - 1].All[2].InvokeMember("Click");
                            break;
                        }
                    }
                }
                if (i == items.Count)
                {
                    // There is no suitable position ...
                    return true;
                }

                // A fixed wait of about CheckTimeOuted(2) is used here instead of WaitFrameLoad,
                // after which the EXEC button is looked up directly.
                StartCheckTime();
                do
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(50);
                } while (!CheckTimeOuted(2));

                //'https://d.gaikaex.net/servlet/lzca.pc.cre00801.servlet.CRe00801
                HtmlElement btn = null;
                btn = htmlDoc.GetElementById("EXEC");
                if (btn == null)
                {
                    return false;
                }
                btn.Focus();
                btn.SetAttribute("selected", "selected");
                btn.InvokeMember("Click");

                if (WaitFrameLoad(htmlwnd) == -1)
                {
                    return false;
                }

                // The completion and error texts are searched in InnerHtml here, where
                // SettleMyOrder searches InnerText.
                string str = htmlDoc.Body.InnerHtml;
                if (str.IndexOf("注文を受付できません") > -1)
                {
                    m_sLastOrderMessage = "注文を受付できません。";
                    return false;
                }

                if (str.IndexOf("全決済注文受付完了") > -1)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
            }
            return false;
        }

        /// <summary>
        /// Only stores the credentials. Fx_Login must still be called to use them.
        /// </summary>
        public override void Fx_SetSiteLoginInfo(string struser , string strpwd)
        {
            m_sUsername = struser;
            m_sPassword = strpwd;
        }

        /// <summary>
        /// Opens the account-status page from the menu link and fills site_property from its
        /// label/value rows. It then reads leverage from the customerInfo frame. It returns -1 if
        /// the link, frame or cells are missing, or on any exception; fields already parsed before
        /// the failure keep their new values.
        /// </summary>
        public override int Fx_SetSiteProperty()
        {
            try
            {
                //https://d.gaikaex.net/servlet/lzca.pc.cfr001.servlet.CFr00101?M_CODE=SIDEMENU&KEY=Fr00101
                // 口座状況照会

                HtmlDocument doc = GetDocument();
                HtmlDocument menuDoc = doc.Window.Frames["mainMenu"].Document;
                HtmlElementCollection menus = menuDoc.GetElementsByTagName("a");
                HtmlElement eleSelect = null;
                foreach (HtmlElement ele in menus)
                {
                    string str = ele.InnerHtml;
                    if (str.Contains("口座状況照会"))
                    {
                        eleSelect = ele;
                        break;
                    }
                }
                if (eleSelect == null)
                {
                    return -1;
                }
                eleSelect.Focus();
                eleSelect.InvokeMember("Click");

                HtmlWindow htmlwnd = doc.Window.Frames["main_D"];
                HtmlDocument htmlDoc = htmlwnd.Document;

                /*
                //'balance            資産合計
                //'allprofit          評価損益金
                //'equity             有効証拠金額（資産合計＋評価損益金－出金依頼金額）
                //'margin_used        使用中証拠金（取引証拠金＋注文中証拠金）
                //'margin_ratio       証拠金維持率（有効証拠金÷取引証拠金）
                */

                if (WaitFrameLoad(htmlwnd) == -1)
                {
                    return -1;
                }
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);

                HtmlElementCollection eleCollec = null;
                eleCollec = htmlDoc.GetElementsByTagName("td");
                if (eleCollec == null || eleCollec.Count == 0) return -1;
                HtmlElement eleTR = null;
                string sValue = "";
                // Accepts a label cell only when its row has exactly two cells, and then reads the
                // next cell as the value.
                for (int i = 0; i < eleCollec.Count; i ++)
                {
                    if (eleCollec[i].InnerText != null && eleCollec[i].InnerText.Trim() == "資産合計")
                    {
                        eleTR = eleCollec[i].Parent;
                        if (eleTR.Children.Count == 2)
                        {
                            // Substring(1) drops the first character of the value cell. TryParse
                            // stores 0 when parsing fails, which replaces the earlier value.
                            sValue = eleCollec[i + 1].InnerText.Substring(1);
                            double.TryParse(sValue, out site_property.balance);
                            continue;
                        }
                    }

                    if (eleCollec[i].InnerText != null && eleCollec[i].InnerText.Trim() == "評価損益金")
                    {
                        eleTR = eleCollec[i].Parent;
                        if (eleTR.Children.Count == 2)
                        {
                            sValue = eleCollec[i + 1].InnerText.Substring(1);
                            double.TryParse(sValue, out site_property.allprofit);
                            continue;
                        }
                    }

                    if (eleCollec[i].InnerText != null && eleCollec[i].InnerText.Trim() == "有効証拠金額（資産合計＋評価損益金－出金依頼金額）")
                    {
                        eleTR = eleCollec[i].Parent;
                        if (eleTR.Children.Count == 2)
                        {
                            sValue = eleCollec[i + 1].InnerText.Substring(1);
                            double.TryParse(sValue, out site_property.equity);
                            continue;
                        }
                    }

                    if (eleCollec[i].InnerText != null && eleCollec[i].InnerText.Trim() == "使用中証拠金（取引証拠金＋注文中証拠金）")
                    {
                        eleTR = eleCollec[i].Parent;
                        if (eleTR.Children.Count == 2)
                        {
                            sValue = eleCollec[i + 1].InnerText.Substring(1);
                            double.TryParse(sValue, out site_property.margin_used);
                            continue;
                        }
                    }

                    if (eleCollec[i].InnerText != null && eleCollec[i].InnerText.Trim() == "証拠金維持率（有効証拠金÷取引証拠金）")
                    {
                        eleTR = eleCollec[i].Parent;
                        if (eleTR.Children.Count == 2)
                        {
                            sValue = eleCollec[i + 1].InnerText.Trim();
                            // The ratio value drops its last character instead of its first, after
                            // trimming.
                            sValue = sValue.Substring(0, sValue.Length - 1);
                            double.TryParse(sValue, out site_property.margin_ratio);
                            continue;
                        }
                    }
                }

                //https://d.gaikaex.net/servlet/lzca.pc.cch001.servlet.CCh00101?M_CODE=SIDEMENU&KEY=Ch00101
                HtmlWindow htmlwndCustomer = GetDocument().Window.Frames["customerInfo"];
                // Reads the frame's Document on the browser's own thread when called from another
                // thread.
                HtmlDocument htmlCustomerDoc = null;
                if(Fx_Browser.InvokeRequired)
                {
                    Fx_Browser.Invoke(new MethodInvoker(delegate { htmlCustomerDoc = htmlwndCustomer.Document; }));
                }
                else 
                {
                    htmlCustomerDoc = htmlwndCustomer.Document;
                }

                if (htmlCustomerDoc.Body == null)
                {
                    return -1;
                }

                HtmlElement elementX = htmlCustomerDoc.GetElementById("customer");
                HtmlElementCollection elementColctn = elementX.GetElementsByTagName("tr");
                HtmlElement elementTD = elementColctn[1].GetElementsByTagName("td")[1];
                String leverage = elementTD.InnerText.Trim();
                // Strips a suffix the length of that label from the second cell of the second row.
                // "25" followed by the four-character suffix gives 25. int.Parse throws on other
                // text, and the catch returns -1.
                int lenG = "倍コース".Length;
                site_property.leverage =
                    int.Parse(leverage.Substring(0, leverage.Length - lenG));
            }
            catch (Exception)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Opens the position page from the menu and finds the table by its header cells. It
        /// returns -1 when the table is missing or has only the header. It clears the list and
        /// returns 0 when the single data row is the no-data message. Otherwise it parses rows into
        /// m_PositionListTemp and replaces Fx_PositionList only at the end, so an exception leaves
        /// the previous list in place.
        /// </summary>
        public override int Fx_GetPositionList()
        {
            if (Fx_PositionList == null)
            {
                Fx_PositionList = new ArrayList();
            }
            m_PositionListTemp.Clear();

            HtmlDocument doc = null;
            try
            {
                doc = GetDocument();

                HtmlDocument menuDoc = doc.Window.Frames["mainMenu"].Document;

                HtmlElementCollection anchars = menuDoc.GetElementsByTagName("a");
                HtmlElement eleSelect = null;
                foreach (HtmlElement ele in anchars)
                {
                    string str = ele.InnerHtml;
                    if (str.Contains("ポジション照会"))
                    {
                        eleSelect = ele;
                        break;
                    }
                }
                if (eleSelect == null)
                {
                    return -1;
                }
                eleSelect.Focus();
                eleSelect.InvokeMember("Click");

                HtmlWindow htmlwnd = doc.Window.Frames["main_D"];
                HtmlDocument htmlDoc = htmlwnd.Document;

                if (WaitFrameLoad(htmlwnd) == -1)
                {
                    return -1;
                }
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);


                /*
                '['＜カラム一覧＞
                ']'1  注文番号
                ']'2  通貨ペア
                ']'3  取引
                ']'4  数量
                ']'5  約定価格
                ']'6  約定日時
                ']'7  評価損益
                ']'8  決済
                */
                HtmlElement tableVoucher = null;
                HtmlElementCollection tableCollections = null;

                HtmlElementCollection elementCollec = null;
                elementCollec = htmlDoc.GetElementsByTagName("th");
                if (elementCollec == null || elementCollec.Count == 0)
                {
                    return -1;
                }

                // The headers must appear in the listed order: order number, pair, and price four
                // cells later.
                for (int i = 0; i < elementCollec.Count; i ++)
                {
                    if (elementCollec[i].InnerText != null
                        && elementCollec[i].InnerText.Trim() == "注文番号"
                        && elementCollec[i + 1].InnerText != null
                        && elementCollec[i + 1].InnerText.Trim() == "通貨ペア"
                        && elementCollec[i + 4].InnerText != null
                        && elementCollec[i + 4].InnerText.Trim() == "約定価格"
                        )
                    {
                        tableVoucher = elementCollec[i].Parent.Parent;
                        tableCollections = tableVoucher.GetElementsByTagName("tr");
                        break;
                    }
                }

                if (tableCollections == null || tableCollections.Count == 1)
                {//只有标题栏
                    return -1;
                }

                //'State of no data
                if (tableCollections.Count == 2)
                {
                    HtmlElementCollection dataCollec = tableCollections[1].GetElementsByTagName("td");
                    if (dataCollec[0].InnerHtml.Trim() == "該当するデータがありません")
                    {
                        Fx_PositionList.Clear();
                        return 0;
                    }
                }

                m_PositionListTemp.Clear();

                HtmlElementCollection dataCollection = null;
                string sType = "";
                string strRate = "";
                string strLot = "";
                string strTime = "";
                string sOrder = "";

                for (int i = 1; i < tableCollections.Count; i++)
                {
                    // 1  注文番号
                    // 2  通貨ペア
                    // 3  取引
                    // 4  数量
                    // 5  約定価格
                    // 6  約定日時
                    // 7  評価損益
                    // 8  決済
                    dataCollection = tableCollections[i].GetElementsByTagName("td");
                    // Stops at the first row with fewer than five cells and keeps the rows read so
                    // far.
                    if (dataCollection == null || dataCollection.Count < 5)
                    {
                        break;
                    }

                    CFxSite.POSITION_INFO info = new CFxSite.POSITION_INFO();

                    sType = dataCollection[2].InnerText;
                    strRate = dataCollection[4].InnerText;
                    strLot = dataCollection[3].InnerText;
                    strTime = dataCollection[5].InnerText;
                    sOrder = dataCollection[0].InnerText;

                    // Only the exact buy label counts as a buy; any other text is taken as a sell.
                    // The amount goes on the matching side in lots and the other side is set to 0.
                    if (sType == "買")
                    {
                        info.kind = CFxSite.SELL_BUY_KIND.SELL_BUY_KIND_BUY;
                        info.buy_amount = System.Double.Parse(strLot) / Fx_LotUnit;
                        info.sell_amount = 0;
                    }
                    else
                    {
                        info.kind = CFxSite.SELL_BUY_KIND.SELL_BUY_KIND_SELL;
                        info.sell_amount = System.Double.Parse(strLot) / Fx_LotUnit;
                        info.buy_amount = 0;
                    }
                    info.order_number = sOrder;
		            info.rate = strRate;
		            info.time = strTime;
		            info.profit = dataCollection[6].InnerText;
                    // Maps the site label back to a symbol through the parallel tables. An unknown
                    // label leaves info.symbol at its default.
                    for (int i2 = 0; i2 < pairPosListJapan.Length; i2++)
                    {
                        if (pairPosListJapan[i2] == dataCollection[1].InnerText.Trim())
                        {
                            info.symbol = pairPosList[i2];
                            break;
                        }
                    }
                    m_PositionListTemp.Add(info);
                }
                Fx_PositionList.Clear();
                Fx_PositionList.AddRange(m_PositionListTemp);
            }
            catch (Exception)
            {
                return -1;
            }
            return 0;
        }
    }

}
