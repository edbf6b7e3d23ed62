/*
 * Automates a web trading site through a WinForms WebBrowser control by filling page fields,
 * clicking elements and calling page script, then reading the page text or table cells it lands
 * on. Fx_Login has to reach the frameset page first, because the later operations click elements
 * in the top document and then wait on its "main" frame. Ordering, settling, reading account
 * figures and listing positions each pump messages with Application.DoEvents and sleep, so they
 * run on the thread that owns Fx_Browser. Fx_LotUnit (1000) turns displayed quantities into lots.
 * Parsed positions collect in m_PositionListTemp and are then copied into Fx_PositionList.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using CFxSite;

namespace Calnonex
{
    /// <summary>
    /// Site adapter over CFxSiteAbstract. Each public operation is synchronous: it returns only
    /// after the page it triggered has loaded or a wait has timed out.
    /// </summary>
    public class FxSite : CFxSiteAbstract
    {
        /// <summary>
        /// Filled by InitializeBrowser with the same pairs in the same order as siteCurrency.
        /// Fx_SettleAllOrder indexes it by symbolID, so it stays null until InitializeBrowser has
        /// run with a browser set.
        /// </summary>
        private string[] pairCurrency;
        public override string[] SITECURRENCY { get { return siteCurrency; } }
        /// <summary>
        /// The order here defines the symbol index. Index n maps to page element ids with the
        /// suffix n+1; for example, index 0 (USD/JPY) reads bidPriceHead1 and clicks currencyPair1.
        /// GetPositionProfit compares these strings with the symbol text parsed from the position
        /// table.
        /// </summary>
        public static string[] siteCurrency = 
        {
            "USD/JPY",
            "EUR/JPY",
            "GBP/JPY",
            "AUD/JPY",
            "NZD/JPY",
            "CAD/JPY",
            "CHF/JPY",
            "SGD/JPY",
            "EUR/USD",
            "GBP/USD",
            "AUD/USD",
            "ZAR/JPY",
            "HKD/JPY"
        };


        #region site-information

        
        /// <summary>
        /// Navigated by Fx_Login; the login form with the loginId and password fields is expected
        /// here.
        /// </summary>
        public string  m_sLoginURL = "https://demo.calnonex.co.jp/fxcwebpresen-otc/Login.do";
        /// <summary>
        /// Fx_CreateOrder refuses to act unless the browser's current URL contains this prefix.
        /// </summary>
        public string m_sDomain = "https://demo.calnonex.co.jp/";

        #endregion

        /// <summary>
        /// Holds positions parsed from up to two table pages. Fx_GetPositionList clears it,
        /// AnalysePositionList appends to it, and then its contents replace Fx_PositionList in one
        /// step.
        /// </summary>
        public ArrayList m_PositionListTemp = new ArrayList();

        /// <summary>
        /// Lot unit 1000 means a displayed quantity of 10,000 counts as 10 lots in
        /// AnalysePositionList and SetSettleLots.
        /// </summary>
        public FxSite()
        {
            site_url = "https://demo.calnonex.co.jp";
            this.Fx_LotUnit = 1000;
            site_property.leverage = 25;
        }
        /// <summary>
        /// Returns early without a browser, which leaves pairCurrency null, so Fx_SettleAllOrder
        /// cannot be used until this runs with Fx_Browser set.
        /// </summary>
        public override void InitializeBrowser()
        {
            if(Fx_Browser==null)
            {
                return;
            }
            Fx_Browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);

            // Script errors are suppressed both through the helper and through the control's own
            // property, so script error dialogs do not interrupt the automated page flow.
            TrySetSuppressScriptErrors(Fx_Browser, true);
            Fx_Browser.ScriptErrorsSuppressed = true;


           
            this.pairCurrency=new string[]{"USD/JPY","EUR/JPY", "GBP/JPY", "AUD/JPY", "NZD/JPY", "CAD/JPY", "CHF/JPY", "SGD/JPY", "EUR/USD", "GBP/USD", "AUD/USD" ,"ZAR/JPY","HKD/JPY"};
            
            this.Fx_LotUnit = 1000;

        }

        private string m_sUsername = "";
        private string m_sPassword = "";
        public string strSesn = "";

        /// <summary>
        /// Stores the credentials, loads the login page, fills both fields, submits through the
        /// page's doLogin script, and then polls until the URL reaches Frameset.do, an error
        /// message appears, or 60 units of CheckTimeOuted pass. Any exception maps to
        /// LOGIN_RESULT_OTHER_ERROR.
        /// </summary>
        public override LOGIN_RESULT Fx_Login(string struser, string strpwd)
        {
            m_sUsername = struser;
            m_sPassword = strpwd;
            m_sLastOrderMessage = "";

            try
            {
                // Blank or whitespace-only credentials fail before any navigation happens.
                if (String.IsNullOrWhiteSpace(m_sUsername)|| String.IsNullOrWhiteSpace(m_sPassword))
                {
                    return LOGIN_RESULT.LOGIN_RESULT_INCORRECT_LOGIN_INFO;
                }

                Fx_Browser.Navigate(m_sLoginURL);

                // -1 signals that the page did not finish loading within the limit passed in.
                if (WaitLoadPage(40) == -1)
                {
                    Console.WriteLine("Load Home Page TimeOuted");
                    return LOGIN_RESULT.LOGIN_RESULT_TIMEOUT;
                }
                Console.WriteLine("home-page load completed");

                HtmlDocument doc = GetDocument();
                if (doc == null)
                {
                    return LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR;
                }
                // Maintenance text is checked before the fields are looked up, so a maintenance
                // page reports LOGIN_RESULT_MAINTAINED rather than OTHER_ERROR for missing fields.
                if (doc.Body.InnerText.Trim().IndexOf("メンテナンス中") > -1)
                {
                    return LOGIN_RESULT.LOGIN_RESULT_MAINTAINED;
                }
                HtmlElement ele = doc.GetElementById("loginId");
                if (ele == null)
                {
                    return LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR;
                }
                ele.Focus();
                // The value is written straight into the DOM field. The form is then submitted by
                // evaluating doLogin() in the page rather than by clicking a button.
                ele.SetAttribute("Value", m_sUsername);

                HtmlElement ele1 = doc.GetElementById("password");
                if (ele1 == null)
                {
                    return LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR;
                }
                ele1.Focus();
                ele1.SetAttribute("Value", m_sPassword);
                doc.InvokeScript("eval",new string[] { "doLogin();" });
                // Pumping messages and sleeping lets the browser begin the navigation that doLogin
                // started before WaitLoadPage checks for a completed load.
                Application.DoEvents();
                Thread.Sleep(1000);

                if (WaitLoadPage(40) == -1)
                {
                    return LOGIN_RESULT.LOGIN_RESULT_TIMEOUT;
                }
                
                // Sets the start point that CheckTimeOuted(60) measures from. The loop below polls
                // every 100 ms.
                StartCheckTime();

                string fx_message = "";
                LOGIN_RESULT fx_result = LOGIN_RESULT.LOGIN_RESULT_SUCCESS;
                do
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                    if (CheckTimeOuted(60))
                    {
                        Console.WriteLine("Login Timeouted");
                        return LOGIN_RESULT.LOGIN_RESULT_TIMEOUT;
                    }
                    // Reaching the frameset URL is the only success exit from the loop.
                    if (Fx_Browser.Url.AbsoluteUri.IndexOf("Frameset.do") > -1)
                    {
                        break;
                    }
                    // LoginError returns false both when no known message is present and when
                    // there is no document, so the loop keeps polling in either case.
                    if (this.LoginError(ref fx_message, ref fx_result))
                    {
                        Console.WriteLine(fx_message);
                        return fx_result;
                    }
                } while (true);
                Application.DoEvents();
                Thread.Sleep(500);
                return LOGIN_RESULT.LOGIN_RESULT_SUCCESS;
            }
            catch (Exception)
            { return LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR; }
        }

        /// <summary>
        /// Treats the session as logged in only when the body text contains the logout label. A
        /// missing document, body or text, or any exception, yields false.
        /// </summary>
        public override bool Fx_CheckLogin()
        {
            HtmlDocument doc = null;

            try
            {
                doc = GetDocument();
                if (doc == null)
                {
                    return false;
                }
                if (doc.Body == null)
                {
                    return false;
                }
                if (doc.Body.InnerText == null)
                {
                    return false;
                }
                string strTextBody = doc.Body.InnerText;
                  if(strTextBody.Contains("ログアウト"))
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Scans the body text for known login error messages in a fixed order. The first match
        /// sets message and loginResult and returns true. For the logged-in-elsewhere message it
        /// also logs out before returning.
        /// </summary>
        private bool LoginError(ref string message, ref LOGIN_RESULT loginResult)
        {
            HtmlDocument doc = GetDocument();
            if (doc == null)
            {
                
                loginResult = LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR;
                return false;
            }

            string body_text = doc.Body.InnerText;
            if (body_text.IndexOf("ユーザーID:必須入力です。", StringComparison.OrdinalIgnoreCase) > 0)
            {
                message = "ユーザーID:必須入力です。";
                loginResult = LOGIN_RESULT.LOGIN_RESULT_INCORRECT_LOGIN_INFO;
                return true;
            }

            if (body_text.IndexOf("パスワード:必須入力です。", StringComparison.OrdinalIgnoreCase) > 0)
            {
                message = "パスワード:必須入力です。";
                loginResult = LOGIN_RESULT.LOGIN_RESULT_INCORRECT_LOGIN_INFO;
                return true;
            }

            // The message stored for the caller is a different text from the one matched on the
            // page.
            if (body_text.IndexOf("口座番号またはパスワードが正しくありません。") >= 0)
            {
                message = "ユーザーID または、パスワードが誤っています。";
                loginResult = LOGIN_RESULT.LOGIN_RESULT_INCORRECT_LOGIN_INFO;
                return true;
            }



            if (body_text.IndexOf("別画面でログイン中のためご利用いただけません。",StringComparison.OrdinalIgnoreCase) >= 0)
            {
                message = "別画面でログイン中のためご利用いただけません。";
                loginResult = LOGIN_RESULT.LOGIN_RESULT_OTHERWINDOW;
                // Clicks the logout link if one is present, so the other session is closed before
                // the caller gets LOGIN_RESULT_OTHERWINDOW.
                Fx_LogOut();
                return true;
            }

            if (body_text.IndexOf("この口座ではログインすることは出来ません。") >= 0)
            {
                message = "この口座ではログインすることは出来ません。";
                loginResult = LOGIN_RESULT.LOGIN_RESULT_CAN_NOT_LOGIN;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clicks the first anchor whose inner HTML contains the logout label and waits with a
        /// limit of 3. It returns LOGOUT_USERFORBIDDEN as an int when no such link exists, -1 on a
        /// timeout, and 0 otherwise.
        /// </summary>
        public override int Fx_LogOut()
        {
            HtmlDocument doc = GetDocument();
            HtmlElementCollection Collections=doc.GetElementsByTagName("a");
            HtmlElement ele = null;
            string strhtmlText;
            foreach(HtmlElement  element in Collections)
            {
                strhtmlText = element.InnerHtml;
                if(strhtmlText.IndexOf("ログアウト")>=0)
                {
                    ele = element;
                    break;
                }
            }
            if(ele==null)
            {
                return (int)LOGOUT_RESULT.LOGOUT_USERFORBIDDEN;
            }

            ele.InvokeMember("Click");

            
            if (WaitLoadPage(3) == -1)
            {
                // Detaches the handler that InitializeBrowser attached. Delegate equality compares
                // the target and the method, so this new instance matches the one that was added.
                Fx_Browser.DocumentCompleted -= new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
                Console.WriteLine("Load Home Page TimeOuted");
                return -1;
            }
            Console.WriteLine("home-page load completed");
            
            return 0;
        }
        /// <summary>
        /// Writes data into a Feeds folder under the application's startup path, creating the
        /// folder if needed. FileMode.Create replaces any earlier file that has the same name.
        /// </summary>
        private void WriteXML(string data, string FileName = "PageSource")
        {
            string strPath = Path.Combine(Application.StartupPath,"Feeds");
            if(Directory.Exists(strPath)==false)
            {
                Directory.CreateDirectory(strPath);
            }
            
            FileStream fw = new FileStream(Path.Combine(strPath,FileName + ".txt"), FileMode.Create, FileAccess.Write);

            byte[] bodyBytes = new UTF8Encoding(true).GetBytes(data);

            fw.Flush();
            fw.Write(bodyBytes, 0, bodyBytes.Length);
            fw.Close();
        }

        /// <summary>
        /// Opens the pair's order form in the main frame, writes the lot count as given into
        /// orderAmount, lets the page script update for one second, ticks the agreement box and
        /// clicks the bid or ask panel. It returns 0 only when the result page shows the
        /// executed-order text; all other outcomes, including exceptions, return -1.
        /// </summary>
        public override int Fx_CreateOrder(ORDER_INFO reqInfo)
        {
            m_sLastOrderMessage = "";
            // A sell order uses the BID panel and anything else uses the ASK panel; for example,
            // SELL_BUY_KIND_SELL leads to a click on bidPanel.
            string signal = reqInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_SELL ? "BID" : "ASK";
            int currencyIndex = reqInfo.symbolID;
            double lots = reqInfo.lots;

            // Stops at once when no page is loaded or the browser is not on the site's domain, for
            // example before a login.
            if (Fx_Browser.Url == null || Fx_Browser.Url.AbsoluteUri.IndexOf(this.m_sDomain) == -1)
            {
                return -1;
            }
            try
            {

                HtmlDocument doc = GetDocument();


                HtmlWindow win = doc.Window.Frames["main"];
                HtmlDocument doc1 = win.Document;

                HtmlElement inputAmount = null;
                HtmlElement checkboxEle = null;
                HtmlElement radioEle = null;

                // The pair link sits in the top document with a 1-based suffix, so symbolID 2
                // (GBP/JPY) looks up currencyPair3.
                HtmlElement selectElement = doc.GetElementById("currencyPair" + (currencyIndex + 1).ToString());
                if (selectElement == null)
                {
                    return -1;
                }
                selectElement.Focus();
                selectElement.InvokeMember("Click");
                if (WaitFrameLoad(win) == -1)
                {
                    return -1;
                }

                HtmlElementCollection inputCollections = null;
                inputCollections = doc1.GetElementsByTagName("input");
                if (inputCollections == null || inputCollections.Count == 0)
                {
                    return -1;
                }
                foreach (HtmlElement ele in inputCollections)
                {
                    // Only a text-type input named orderAmount is accepted; other inputs that
                    // share the name are passed over.
                    if (ele.GetAttribute("name") == "orderAmount" && ele.GetAttribute("type") == "text")
                    {
                        inputAmount = ele;
                        break;
                    }
                }
                if (inputAmount == null)
                {
                    return -1;
                }
                inputAmount.SetAttribute("value", lots.ToString());

                Application.DoEvents();
                
                checkboxEle = doc1.GetElementById("agreed");
                // onChangeCurrencyPair is run after the amount is set. The one-second pump loop
                // below gives the page script time to refresh the form before the checkbox is
                // clicked.
                doc1.InvokeScript("eval", new string[] { "onChangeCurrencyPair();" });

                StartCheckTime();

                do
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                } while (!CheckTimeOuted(1));

                Application.DoEvents();
                Thread.Sleep(100);
                checkboxEle.InvokeMember("Click");
                Application.DoEvents();
                Thread.Sleep(500);
                // Reads the checked attribute back as a string. An empty value or "False" aborts
                // the order. Any other non-boolean text makes bool.Parse throw, which the catch
                // turns into -1.
                if (checkboxEle.GetAttribute("checked") == "" || bool.Parse(checkboxEle.GetAttribute ("checked")) == false)
                {
                    return -1;
                }
                if (signal == "BID")
                {
                    radioEle = doc1.GetElementById("bidPanel");
                }
                else
                {
                    radioEle = doc1.GetElementById("askPanel");
                }
                if (radioEle == null)
                {
                    return -1;
                }


                radioEle.Focus();
                radioEle.SetAttribute("selected", "true");
                radioEle.InvokeMember("Click");
                if (WaitFrameLoad(win) == -1)
                {
                    return -1;
                }

                string strBody = "";
                strBody = doc1.Body.InnerHtml;
                if (strBody.IndexOf("下記条件で注文を執行しました。") > -1)
                {
                    return 0;
                }
                else if (strBody.IndexOf("足りません。") > -1)
                {
                    return -1;
                }
                return -1;
            }
            catch (Exception)
            {
            }
            return -1; //失敗 異常
        }

        /// <summary>
        /// Takes the available lots from dblCurLots: index 1 for a sell-kind request, index 0
        /// otherwise. It settles with the opposite signal only when the requested lots fit. For
        /// example, kind SELL with dblCurLots[1] = 3 and lots = 2 calls SettleMyOrder("BUY",
        /// symbol, 2); lots = 4 returns -1 without touching the page.
        /// </summary>
        public override int Fx_SettleOrder(ORDER_INFO reqInfo)
        {
            m_sLastOrderMessage = "";
            double dblLots = 0;
            string strSignal = reqInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_SELL ? "BUY" : "SELL";
            if (reqInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_SELL)
            {
                dblLots = reqInfo.dblCurLots[1];
            }
            else
            {
                dblLots = reqInfo.dblCurLots[0];
            }
            if (reqInfo.lots <= dblLots)
            {
                return SettleMyOrder(strSignal, reqInfo.symbol, reqInfo.lots);
            }
            else
            {
                return -1;
            }

        }

        /// <summary>
        /// Opens the positions menu and filters the list by pair and side at 100 rows per page.
        /// SetSettleLots then spreads dblSettleLots over the rows, and the method moves on to the
        /// streaming order page, agrees and clicks the panel. It returns 0 only when the success
        /// text appears; every failure or exception gives -1.
        /// </summary>
        public int SettleMyOrder(string strSignal, string strSymbol, double dblSettleLots)
        {
            try
            {

            HtmlDocument doc = GetDocument();

            HtmlElement po = doc.GetElementById("gmenu3");
            po.SetAttribute("selected", "true");
            po.InvokeMember("Click");
            HtmlWindow win = doc.Window.Frames["main"];
            HtmlDocument doc1 = win.Document;
            if (WaitFrameLoad(win) == -1)
            {
                return -1;
            }

          
            HtmlElement ele = doc1.GetElementById("searchProductId");
            if (ele == null)
            {
                return -1;
            }

            // Each option is deselected until one whose trimmed text equals strSymbol (for example
            // "USD/JPY") is selected. Options after the match keep whatever state they had.
            foreach (HtmlElement item in ele.Children)
            {
                item.SetAttribute("selected", "false");
                if (item.InnerText.Trim() == strSymbol)
                {
                    item.SetAttribute("selected", "true");
                    break;
                }
            }

            HtmlElement ele1 = doc1.GetElementById("searchBuySellType");
            if (ele1 == null)
            {
                return -1;
            }
            foreach (HtmlElement item in ele1.Children)
            {
                item.SetAttribute("selected", "false");
                // The side option matches when strSignal appears anywhere in its outer HTML, such
                // as in its value attribute.
                if (item.OuterHtml.Trim().IndexOf(strSignal) > -1)
                {
                    item.SetAttribute("selected", "true");
                    break;
                }
            }

            HtmlElement ele2 = doc1.GetElementById("pageSize");
            if (ele2 == null)
            {
                return -1;
            }

            foreach (HtmlElement item in ele2.Children)
            {
                item.SetAttribute("selected", "false");
                // Listing 100 rows per page lets SetSettleLots cover more positions before it has
                // to follow the next-page link.
                if (item.InnerText.Trim() == "100件")
                {
                    item.SetAttribute("selected", "true");
                    break;
                }
            }

            HtmlElement ele3 = doc1.GetElementById("display");
            if (ele3 == null)
            {
                return -1;
            }
            ele3.Focus();
            ele3.SetAttribute("selected", "true");
            ele3.InvokeMember("Click");

            if (WaitFrameLoad(win) == -1)
            {
                return -1;
            }

            // Fills the per-row settlement quantities on the listed page, and on following pages
            // when needed, before the order page is opened.
            if (SetSettleLots(strSignal, strSignal, dblSettleLots) == -1)
            {
                return -1;
            }

            HtmlElement ele4 = doc1.GetElementById("gotoStreamingOrder");
            if (ele4 == null)
            {
                return -1;
            }
            ele4.Focus();
            ele4.SetAttribute("selected", "true");
            ele4.InvokeMember("Click");

            if (WaitFrameLoad(win) == -1)
            {
                return -1;
            }



            HtmlElement ele5 = null;
            ele5 = doc1.GetElementById("agreed");


            ele5.InvokeMember("Click");

            Application.DoEvents();
            Thread.Sleep(500);

            if (ele5.GetAttribute("checked") == "" || bool.Parse (ele5.GetAttribute ("checked")) == false)
            {
                return -1;
            }

            HtmlElement ele6 = null;
            // A BUY signal, which closes a sell position, clicks bidPanel; SELL clicks askPanel.
            if (strSignal == "BUY")
            {
                ele6 = doc1.GetElementById("bidPanel");
            }

            else
            {
                ele6 = doc1.GetElementById("askPanel");
            }

            if (ele6 == null)
            {
                return -1;
            }

            ele6.Focus();
            ele6.SetAttribute("selected", "true");
            ele6.InvokeMember("Click");
            if (WaitFrameLoad(win) == -1)
            {
                return -1;
            }
            string strBody = doc1.Body.InnerText;

            // Success needs the executed-order text after the first character. The expired-order
            // text and any other page both give -1.
            if (strBody.IndexOf("下記条件で注文を執行しました。", StringComparison.OrdinalIgnoreCase) > 0)
            {
                return 0;
            }
            if (strBody.IndexOf("注文が失効しました。", StringComparison.OrdinalIgnoreCase) > 0)
            {
                return -1;
            }
            return -1;
            }
            catch (Exception)
            {

            }
            return -1;
        }

        /// <summary>
        /// Finds the position table by its header row and spreads the lots greedily over its rows:
        /// column 2 holds the quantity and column 8 the input to fill. Example: remaining 5 with
        /// rows of 3 and 4 lots fills the first row with 3, leaving 2, then fills the second with 2
        /// and stops. If lots are still left after the last row, it follows the next-page link and
        /// recurses.
        /// </summary>
        private int SetSettleLots(string strSignal, string strSymbol, double dblSettleLots)
        {
            HtmlDocument doc = null;
            doc = GetDocument();

            HtmlWindow win = doc.Window.Frames["main"];
            HtmlDocument doc1 = win.Document;

            HtmlElement tbl = null;
            tbl = doc1.GetElementById("ListContractForm");
            HtmlElementCollection thCollection = null;
            HtmlElementCollection tdCollection = null;
            HtmlElementCollection tbodyCollection = null;
            thCollection = tbl.GetElementsByTagName("th");
            if (thCollection == null || thCollection.Count == 0)
            {
                return -1;
            }
            for (int i = 0; i < thCollection.Count; i++)
            {
                // The header texts must sit at offsets 0, 2, 3, 4 and 5 from i. Three Parent steps
                // are expected to lead from the header cell to its table, and the rows come from
                // that table's first tbody.
                if (thCollection[i].InnerText.Trim() == "通貨ペア" && thCollection[i + 2].InnerText.Trim() == "建玉数量" &&
                    thCollection[i + 3].InnerText.Trim() == "約定価格" && thCollection[i + 4].InnerText.Trim() == "評価価格" &&
                    thCollection[i + 5].InnerText.Trim() == "総評価損益")
                {
                    tbodyCollection = thCollection[i].Parent.Parent.Parent.GetElementsByTagName("tbody")[0].GetElementsByTagName("tr");
                    break;
                }

            }

            if (tbodyCollection == null || tbodyCollection.Count <= 0)
            {
                return -1;
            }
            double lots = 0;
            string strCarry = "";
            HtmlElementCollection inputElements = null;
            foreach (HtmlElement ele in tbodyCollection)
            {
                tdCollection = ele.GetElementsByTagName("td");
                if (tdCollection == null || tdCollection.Count <= 0)
                {
                    continue;
                }

                // Commas are stripped before dividing by the lot unit, so "10,000" becomes 10000 /
                // 1000 = 10 lots.
                lots = double.Parse(tdCollection[2].InnerText.Replace(",", "")) / this.Fx_LotUnit;
                if (dblSettleLots > lots)
                {
                    dblSettleLots -= lots;
                    inputElements = tdCollection[8].GetElementsByTagName("input"); 
                    if (inputElements == null || inputElements.Count == 0)
                    {
                        continue;
                    }
                    inputElements[0].SetAttribute("value", lots.ToString());
                    // Each fully taken row is also recorded as a hidden input with the same name
                    // and lot value. These are re-added to the form after the page changes so that
                    // the earlier rows still get submitted.
                    strCarry += String.Format("<input type=\"hidden\" name=\"{0}\" value=\"{1}\">", inputElements[0].GetAttribute("name"), lots);
                }
                else
                {
                    inputElements = tdCollection[8].GetElementsByTagName("input"); 
                    if (inputElements == null || inputElements.Count == 0)
                    {
                        continue;
                    }
                    inputElements[0].SetAttribute("value", dblSettleLots.ToString());
                    dblSettleLots = 0;
                    break;
                }
            }

            //ポジションが足りないので次のページへ

            if (dblSettleLots > 0)
            {
                HtmlElementCollection aCollection = doc1.GetElementsByTagName("a");
                foreach (HtmlElement ele in aCollection)
                {
                    if (ele.InnerText != null && ele.InnerText.Trim() == "次へ")
                    {
                        ele.Focus();
                        ele.SetAttribute("selected", "true");
                        ele.InvokeMember("Click");
                        if (WaitFrameLoad(win) == -1)
                        {
                            return -1;
                        }
                        // Recurses on the next page with the lots still remaining. The page change
                        // drops this page's inputs, so they are carried into the submitted form.
                        if (SetSettleLots(strSignal,strSignal, dblSettleLots) != -1)
                        {
                            // Runs only when the recursive call on the next page succeeded. The
                            // hidden inputs are wrapped in a span and appended to
                            // ListContractForm; a failed recursion returns -1 without carrying
                            // them.
                            HtmlElement eleCarry = doc1.CreateElement("span");
                            eleCarry.InnerHtml = strCarry;
                            doc1.GetElementById("ListContractForm").AppendChild(eleCarry);
                            break;
                        }
                        else
                        {
                            return -1;
                        }
                    }
                }
            }
            
            return 0;
        }

        /// <summary>
        /// Settles the pair's whole BID side and then its whole ASK side. It returns -1 as soon as
        /// either side fails, in which case the ASK side is not attempted after a BID failure.
        /// </summary>
        public override int Fx_SettleAllOrder(int symbolID)
        {
            m_sLastOrderMessage = "";
            string strsymbol = pairCurrency[symbolID];


            if (SettleAllMyOrder("BID", strsymbol) == false)
            {
                return -1;
            }
            Application.DoEvents();
            Thread.Sleep(500);
            if (SettleAllMyOrder("ASK", strsymbol) == false)
            {
                return -1;
            }


            return 0;
        }

        /// <summary>
        /// Opens the positions menu and switches to the group settlement view. It finds the summary
        /// table by its headers and clicks the bulk-settle link of the row whose href names this
        /// pair and side. It then confirms with doGroupSettlement and checks the result text. It
        /// returns true when no matching row exists, because nothing is left to settle.
        /// </summary>
        private bool SettleAllMyOrder(string strSignal, string strSymbol)
        {
            try
            {

                if (GetDocument() == null)
                {
                    return false;
                }

                HtmlDocument doc = GetDocument();

                HtmlElement po = doc.GetElementById("gmenu3");
                po.SetAttribute("selected", "true");
                po.InvokeMember("Click");
                HtmlWindow win = doc.Window.Frames["main"];
                HtmlDocument doc1 = win.Document;
                if (WaitFrameLoad(win) == -1)
                {
                    return false;
                }


                HtmlElement ele = null;
                ele = doc.GetElementById("groupsettlement");
                if (ele == null)
                {
                    return false;
                }
                // The first element inside the groupsettlement container is clicked to switch to
                // the summary view.
                ele.All[0].Focus();
                ele.All[0].SetAttribute("selected", "true");
                ele.All[0].InvokeMember("Click");


                if (WaitFrameLoad(win) == -1)
                {
                    return false;
                }

                HtmlElementCollection thCollection = null;
                thCollection = doc1.GetElementsByTagName("th");
                if (thCollection == null || thCollection.Count == 0)
                {
                    return false;
                }

                int i;
                HtmlElementCollection tbodyCollection = null;
                for (i = 0; i < thCollection.Count; i++)
                {
                    if (thCollection[i].InnerHtml.Trim() == "通貨ペア" && thCollection[i + 2].InnerHtml.Trim() == "建玉数量" &&
                        thCollection[i + 3].InnerHtml.Trim() == "平均約定価格" && thCollection[i + 4].InnerHtml.Trim() == "総評価損益" &&
                        thCollection[i + 5].InnerHtml.Trim() == "決済")
                    {
                        tbodyCollection = thCollection[i].Parent.Parent.Parent.GetElementsByTagName("tbody")[0].GetElementsByTagName("tr");
                        break;
                    }
                }
                if (tbodyCollection == null || tbodyCollection.Count == 0)
                {
                    return false;
                }
                i = 0;
                // The side is inverted for the query parameter: BID searches for
                // "buySellType=SELL" and ASK for "buySellType=BUY".
                string strBuySellType = "buySellType=" + (strSignal == "BID" ? "SELL" : "BUY");
                string strHref = "";
                // Builds the URL-encoded pair as it appears in the link's href; for example,
                // "USD/JPY" becomes "USD%2FJPY". This expects a three-letter code with the slash
                // at index 3.
                strSymbol = strSymbol.Substring(0, 3) + "%2F"+strSymbol.Substring (4);
                bool bGet = false;
                HtmlElement ele1 = null;
                foreach (HtmlElement item in tbodyCollection)
                {
                    HtmlElementCollection tdCollection = item.GetElementsByTagName("td");
                    i = tdCollection.Count;

                    // The bulk-settle link is expected in the last cell of each row; rows whose
                    // last cell has no anchor are skipped.
                    HtmlElementCollection aCollection = tdCollection[i - 1].GetElementsByTagName("a");
                    if (aCollection == null || aCollection.Count == 0)
                    {
                        continue;
                    }
                    HtmlElement ele2 = aCollection[0];

                    if (ele2.InnerText.Trim() == "一括決済")
                    {
                        strHref = ele2.GetAttribute("href");
                        if (strHref.Trim().IndexOf(strSymbol) > -1 && strHref.Trim().IndexOf(strBuySellType) > -1)
                        {
                            ele1 = ele2;
                            bGet = true;
                            break;
                        }
                    }

                }
                if (bGet == false)
                {
                    return true;
                }

                ele1.Focus();
                ele1.SetAttribute("selected", "true");
                ele1.InvokeMember("Click");
                if (WaitFrameLoad(win) == -1)
                {
                    return false;
                }


                HtmlElement ele4 = null;
                ele4 = doc1.GetElementById("doGroupSettlement");
                if (ele4 == null)
                {
                    return false;
                }

                ele4.Focus();
                ele4.SetAttribute("selected", "true");
                ele4.InvokeMember("Click");
                Application.DoEvents();
                Thread.Sleep(500);

                if (WaitFrameLoad(win) == -1)
                {
                    return false;
                }

                string strBody = doc1.Body.InnerText;
                // Only the opening of the executed-order message is matched, and it must appear
                // after the first character of the body text.
                if (strBody.IndexOf("下記条件で注文を執行", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    return true;
                }
                if (strBody.IndexOf("注文が失効しました。", StringComparison.OrdinalIgnoreCase) > 0)
                {
                    return false;
                }
                return false;

            }
            catch (Exception)
            {

            }
           
            return false;
        }
        #region other API

        /// <summary>
        /// Builds each price by joining three elements, head, tail and fraction, whose ids end in
        /// index + 1. Bid comes first and ask second, each cleaned by GetRateStrings. Example:
        /// "147." + "25" + "3" gives "147.253". It returns null as soon as any of the six elements
        /// or its text is missing.
        /// </summary>
        public override string[] Fx_GetRateByCurrency(int nCurrencyPairIndex)
        {

            HtmlDocument doc = GetDocument();
            string strBuyRate = "";
            string strSellRate = "";
            string strRateHead = "";
            string strRateTail = "";
            string strRateFraction = "";
            HtmlElement ele;

            int nIndex = nCurrencyPairIndex + 1;
            strRateHead = "bidPriceHead" + nIndex;
            strRateTail = "bidPriceTail" + nIndex;
            strRateFraction = "bidPriceFraction" + nIndex;

            ele = doc.GetElementById(strRateHead); if (ele == null || ele.InnerText == null) return null;
            HtmlElement ele1 = doc.GetElementById(strRateTail); if (ele1 == null || ele1.InnerText == null) return null;
            HtmlElement ele2 = doc.GetElementById(strRateFraction); if (ele2 == null || ele2.InnerText == null) return null;
            strBuyRate = ele.InnerText + ele1.InnerText + ele2.InnerText;
            strBuyRate = this.GetRateStrings(strBuyRate);



            strRateHead = "askPriceHead" + nIndex;
            strRateTail = "askPriceTail" + nIndex;
            strRateFraction = "askPriceFraction" + nIndex;
            ele = doc.GetElementById(strRateHead); if (ele == null || ele.InnerText == null) return null;
            ele1 = doc.GetElementById(strRateTail); if (ele1 == null || ele1.InnerText == null) return null;
            ele2 = doc.GetElementById(strRateFraction); if (ele2 == null || ele2.InnerText == null) return null;
            strSellRate = ele.InnerText + ele1.InnerText + ele2.InnerText;
            strSellRate = this.GetRateStrings(strSellRate);
            string[] result = new string[]{strBuyRate, strSellRate};

            return result;
        }

        /// <summary>
        /// Removes the arrow markers and minus signs that can surround a displayed price, then
        /// trims. For example, "▲147.253" gives "147.253", and "-" gives "" and then "0", so
        /// callers can always parse the result.
        /// </summary>
        private string GetRateStrings(string strRate)
        {
            string strResult = strRate;
            strResult = strResult.Replace("▼", "");
            strResult = strResult.Replace("▲", "");
            strResult = strResult.Replace("△", "");
            strResult = strResult.Replace("▽", "");
            strResult = strResult.Replace("-", "");
            strResult = strResult.Trim();
            strResult = strResult == "" ? "0" : strResult;
            return strResult;
        }
        /// <summary>
        /// Loads the account balance page into the main frame and locates two tables by their
        /// header text. It then reads fixed cell positions, where the first character of each
        /// amount is dropped before parsing. Example: "¥123,456" gives 123456, since double.Parse
        /// accepts thousands separators by default. Any parse error or missing table throws into
        /// the catch and returns -1.
        /// </summary>
        public override int Fx_SetSiteProperty()
        {
            string url = @"https://demo.calnonex.co.jp/fxcwebpresen-otc/ViewAccountBalance.do";
            HtmlElementCollection doc1Collection = null;
            try
            {
                HtmlDocument doc = GetDocument();
                HtmlWindow win = doc.Window.Frames["main"];
                HtmlDocument doc1 = win.Document;

                string strurl;


                strurl = win.Url.AbsoluteUri;



                win.Navigate(url);

                if (WaitFrameLoad(win) == -1)
                {
                    return -1;
                }

                doc1Collection = doc1.GetElementsByTagName("th");
                if (doc1Collection == null || doc1Collection.Count == 0)
                {
                    return -1;
                }

                HtmlElement tr = null;
                foreach (HtmlElement ele in doc1Collection)
                {
                    if (ele.InnerText.Trim() == @"口座維持率")
                    {
                        // If no header matches, tr stays null and the next access throws; the
                        // catch turns that into -1.
                        tr = ele.Parent.Parent.Parent.GetElementsByTagName("tbody")[0];
                        break;
                    }
                }
                HtmlElementCollection trCollection = tr.GetElementsByTagName("td");
                if (trCollection == null )
                {
                    return -1;
                }
                if (trCollection.Count < 10)
                {
                    return -1;
                }

                string strHtml = trCollection[1].InnerText.Trim();
                string strHtml1 = trCollection[3].InnerText.Trim();
                string strHtml2 = trCollection[5].InnerText.Trim();

                // Cell 3 holds equity, cell 5 holds margin used, and cell 1 holds the margin
                // ratio, which is parsed after its last character is removed; "250.5%" gives
                // 250.5.
                site_property.equity = double.Parse(strHtml1.Substring(1));
                site_property.margin_used = double.Parse(strHtml2.Substring(1));
                // A ratio that cannot be parsed is stored as -1 rather than failing the whole
                // read.
                if (double.TryParse(strHtml.Substring(0, strHtml.Length - 1), out site_property.margin_ratio) == false)
                {
                    site_property.margin_ratio = -1;
                }

                tr = null;
                foreach (HtmlElement ele in doc1Collection)
                {
                    if (ele.InnerText.Trim() == @"証拠金詳細")
                    {
                        tr = ele.Parent.Parent.Parent.GetElementsByTagName("tbody")[0];
                        break;
                    }
                }
                trCollection = tr.GetElementsByTagName("td");
                if (trCollection == null)
                {
                    return -1;
                }
                if (trCollection.Count < 10)
                {
                    return -1;
                }

                strHtml1 = trCollection[3].InnerText.Trim();
                strHtml2 = trCollection[11].InnerText.Trim();
                // The second table gives the total profit from cell 11 and the balance from cell
                // 3, each with its first character removed. Leverage is then reset to the fixed
                // 25.
                site_property.allprofit = double.Parse(strHtml2.Substring(1));
                site_property.balance = double.Parse(strHtml1.Substring(1));
                site_property.leverage = 25;
            }

            catch (Exception)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Opens the positions page, parses it, follows at most one next-page link and parses that
        /// page too, then replaces Fx_PositionList with everything collected. It returns 0 even
        /// when parsing found no table, and a timeout on the second page keeps only the first
        /// page's rows.
        /// </summary>
        public override int Fx_GetPositionList()
        {

            if (Fx_PositionList == null)
            {
                Fx_PositionList = new ArrayList();
            }

            m_PositionListTemp.Clear();
            
            HtmlDocument doc = null;
            HtmlElement ele = null;
            doc = GetDocument();
            if (doc == null)
            {
                return -1;
            }
            ele = doc.GetElementById("gmenu3");
            if (ele == null)
            {
                return -1;
            }
           
            ele.Focus();
            ele.SetAttribute ("selected","true");
            ele.InvokeMember("Click");
            HtmlWindow win = doc.Window.Frames["main"];
            if (win == null)
            {
                return -1;
            }

            HtmlDocument doc1 = win.Document;


            if (WaitFrameLoad(win) == -1)
            {
                return -1;
            }
            AnalysePositionList();

            HtmlElementCollection aCollection = doc1.GetElementsByTagName("a");
            foreach (HtmlElement element in aCollection)
            {
                if(element.InnerText!=null    && element.InnerText.Trim() == "次へ")
                {
                    element.Focus();
                    element.SetAttribute("selected", "true");
                    element.InvokeMember("Click");
                    if (WaitFrameLoad(win) == -1)
                    {
                        break;
                    }
                    AnalysePositionList();
                    break;
                }
            }
            

            // Fx_PositionList is cleared only after both pages are parsed, so an early -1 return
            // leaves the previous list untouched.
            this.Fx_PositionList.Clear();
            this.Fx_PositionList.AddRange(m_PositionListTemp);
            return 0;
        }

        /// <summary>
        /// Parses the position table of the main frame into POSITION_INFO entries appended to
        /// m_PositionListTemp. It returns -1 when the form, the headers or the rows are missing,
        /// and 0 otherwise.
        /// </summary>
        public int AnalysePositionList()
        {

            HtmlElement ele = null;
            HtmlWindow win = GetDocument().Window.Frames["main"];
            HtmlDocument doc1 = win.Document;
            ele = doc1.GetElementById("ListContractForm");
           

            if (ele == null)
            {
                return -1;
            }

            int i = 0;
            string strText = "";
            string strHtml = "";
            HtmlElementCollection thCollection = null;
            HtmlElementCollection tbodyCollection = null;
            HtmlElementCollection tdCollection = null;
            thCollection = ele.GetElementsByTagName("th");
            if (thCollection == null || thCollection.Count == 0)
            {
                return -1;
            }
            int j;
            
            HtmlElementCollection tempCollection = null;
            // Stopping at Count - 5 keeps the j + 5 lookups inside the collection.
            for (j = 0; j < thCollection.Count - 5; j++)
            {

                if (thCollection[j].InnerText.Trim() == "通貨ペア" && thCollection[j + 2].InnerText.Trim() == "建玉数量" &&
                    thCollection[j + 3].InnerText.Trim() == "約定価格" && thCollection[j + 4].InnerText.Trim() == "評価価格" &&
                    thCollection[j + 5].InnerText.Trim() == "総評価損益")
                {
                    tempCollection = thCollection[j].Parent.Parent.Parent.GetElementsByTagName("tbody");
                    if (tempCollection == null || tempCollection.Count == 0)
                    {
                        continue;
                    }

                    tbodyCollection = tempCollection[0].GetElementsByTagName("tr");
                    break;
                }
            }



            if (tbodyCollection == null || tbodyCollection.Count == 0)
            {
                return -1;
            }
            
            
            POSITION_INFO position;
            double dblLots = 0;
            HtmlElementCollection linkElements = null;
            string strUrl;
            int k1;
            int k2;
            string[] sArgs;
            string strCall;
            foreach ( HtmlElement trele in tbodyCollection)
            {
                
                position = new POSITION_INFO();
                i = 0;
                tdCollection = trele.GetElementsByTagName("td");
                if (tdCollection == null || tdCollection.Count == 0)
                {
                    continue;
                }
                // i counts only cells that have text and HTML; a cell with null content is skipped
                // without advancing i. Cell 4 is read but not used.
                foreach (HtmlElement tdele in tdCollection)
                {
                    strText = tdele.InnerText;
                    strHtml = tdele.InnerHtml;
                    if (strText == null || strHtml == null)
                    {
                        continue;
                    }

                    switch (i)
                    {
                        case 0:
                            position.symbol = strText;
                            break;
                        case 1:
                            // The side is taken from the cell's HTML: any occurrence of the sell
                            // character makes the position a sell, otherwise it is a buy.
                            position.kind = strHtml.IndexOf("売") >= 0 ? SELL_BUY_KIND.SELL_BUY_KIND_SELL : SELL_BUY_KIND.SELL_BUY_KIND_BUY;
                            break;
                        case 2:
                            strText = strText.Replace(",", "");
                            position.sell_amount = position.buy_amount = 0;
                            // Only the matching side gets an amount; for example, a sell row
                            // showing "3,000" sets sell_amount to 3 and buy_amount to 0.
                            dblLots = double.Parse(strText);
                            if (position.kind == SELL_BUY_KIND.SELL_BUY_KIND_SELL)
                            {
                                position.sell_amount = dblLots / this.Fx_LotUnit;
                            }
                            else
                            {
                                position.buy_amount = dblLots / this.Fx_LotUnit;
                            }
                            
                            break;
                        case 3:
                            position.rate = strText;
                            break;
                        case 5:
                            linkElements = tdele.GetElementsByTagName("a");
                            position.swap = 0;
                            if (linkElements != null && linkElements.Count == 1)
                            {
                                strUrl = linkElements[0].OuterHtml;

                                // The swap is read from the openPlPanel call in the link. Text
                                // from the call up to the first ")" has its quotes and &nbsp;
                                // removed and is split on commas. The fourth part, minus its first
                                // character, is parsed. Example: openPlPanel('a','b','c','¥150')
                                // gives "¥150" and then 150. A parse failure sets swap to 0.
                                k2 = strUrl.IndexOf("openPlPanel");
                                if (k2 != -1)
                                {
                                    k1 = strUrl.IndexOf(")", k2); ;
                                    if (k1 != -1)
                                    {
                                        strCall = strUrl.Substring(k2, k1 - k2);
                                        strCall = strCall.Replace("'", "");
                                        strCall = strCall.Replace("&nbsp;", "");
                                        sArgs = strCall.Split(',');
                                        if (sArgs.Count() > 3)
                                        {
                                            string strP = sArgs[3];
                                            double.TryParse(strP.Substring(1), out position.swap);
                                        }

                                    }
                                }

                            }

                            break;
                    }
                    // A position is added only after the sixth counted cell is handled, so rows
                    // with fewer usable cells are dropped.
                    if (i == 5)
                    {
                        m_PositionListTemp.Add(position);
                        break;
                    }
                    i++;
                }
                
            }
            
            return 0;

        }


        /// <summary>
        /// Stores the credentials without navigating; Fx_Login stores them again when it runs.
        /// </summary>
        public override void Fx_SetSiteLoginInfo(string struser, string strpwd)
        {
            m_sUsername = struser;
            m_sPassword = strpwd;

            this.Fx_LotUnit = 1000;
        }

        /// <summary>
        /// Returns 1 for an empty symbol or one quoted in JPY. Otherwise it looks up the quote
        /// currency's JPY pair and returns the mean of bid and ask. Example: "EUR/USD" gives
        /// "USDJPY"; with bid 150.10 and ask 150.14 the result is 150.12. If getSymbolID returns
        /// -1, the result stays 1.
        /// </summary>
        public override double GetJPYRate(string symbol, bool bBid)
        {
            double result = 1;
            if (symbol == null || symbol == "")
            {
                return result;
            }
            if (symbol.EndsWith("JPY") == false)
            {
                string strJPY = symbol.Substring(4) + "JPY";
                int nIndex = this.getSymbolID(strJPY);
                if (nIndex != -1)
                {
                    string[] price = this.getRateByCurrency(nIndex);
                    double dblbid = double.Parse(price[0]);
                    double dblask = double.Parse(price[1]);
                    result = (dblbid + dblask) / 2;
                }
            }
            return result;
        }
      
        /// <summary>
        /// Sums the profit of every position on this pair and side that has a positive amount. A
        /// buy uses (bid - rate) × amount × lot unit and a sell uses (rate - ask) × amount × lot
        /// unit. The swap is added before JPY conversion, and each result is rounded and then
        /// floored. Example: buy 2 lots at 150.000 with bid 150.105, lot unit 1000 and swap 5 gives
        /// 210 + 5 = 215.
        /// </summary>
        public override double GetPositionProfit(int nCurrencyIndex, SELL_BUY_KIND sellBuy)
        {
            string[] price = null;
            double dblbid = 0;
            double dblask = 0;
            double dblRate = 1;
            double dblProfit = 0;
            // The loop works on a copy of the list, so changes made to Fx_PositionList while it
            // runs do not affect it.
            ArrayList PositionList = new ArrayList(this.Fx_PositionList );
            int pnum = PositionList.Count;
            double lotunit = this.Fx_LotUnit;
            
            // The per-pair lot unit from getCurrencyLotUnit replaces Fx_LotUnit for this
            // calculation.
            lotunit = getCurrencyLotUnit(nCurrencyIndex);
            
            for (int i = 0; i < pnum; i++)
            {

                POSITION_INFO pi = (POSITION_INFO)PositionList[i];
                if (this.SITECURRENCY[nCurrencyIndex] != pi.symbol)
                {
                    continue;
                }
                // Rates are read again for each matching position, and a position is skipped when
                // fewer than two prices come back.
                price = getRateByCurrency(nCurrencyIndex);
                if (price == null || price.Count() <2)
                {
                    continue;
                }

                if (sellBuy == SELL_BUY_KIND.SELL_BUY_KIND_BUY && pi.buy_amount <= 0)
                { continue; }
                if (sellBuy == SELL_BUY_KIND.SELL_BUY_KIND_SELL && pi.sell_amount <= 0)
                { continue; }

                
                dblbid = double.Parse(price[0]);
                dblask = double.Parse(price[1]);

                double profit = 0;
                if (sellBuy == SELL_BUY_KIND.SELL_BUY_KIND_BUY && pi.buy_amount > 0)
                {
                    profit = (dblbid - double.Parse(pi.rate)) * pi.buy_amount * lotunit;
                }
                else if (sellBuy == SELL_BUY_KIND.SELL_BUY_KIND_SELL && pi.sell_amount > 0)
                {
                    profit = ((double.Parse(pi.rate)) - dblask) * pi.sell_amount * lotunit;
                }

                // Only non-JPY pairs with a nonzero profit are converted through GetJPYRate; JPY
                // pairs keep the rate at 1.
                if (profit != 0 && pi.symbol.EndsWith("JPY") == false)
                {
                    if (profit > 0)
                    {
                        dblRate = GetJPYRate(pi.symbol, true);
                    }
                    else
                    {
                        dblRate = GetJPYRate(pi.symbol, false);
                    }
                }
                profit = RoundOff((profit + pi.swap)*  dblRate);          
                profit = Math.Floor(profit);                          
                dblProfit += profit;
            }

            PositionList.Clear();
            
            return dblProfit;
        }
        #endregion
    }

}
