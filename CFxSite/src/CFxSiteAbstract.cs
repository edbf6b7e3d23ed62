/*
 * Holds the state that every site implementation shares: the embedded browser, the latest rate for
 * each currency-pair index, the position list and the URLs whose pages have finished loading. A
 * rate thread fills the rate cache through UpdateRateCurrency, which calls the subclass's
 * Fx_GetRateByCurrency. getRateByCurrency, GetJPYRate and GetPositionProfit only read that cache,
 * so profits stay 0 until a rate has been stored. Page waits depend on InitializeBrowser having
 * hooked DocumentCompleted; otherwise no URL is ever recorded and every wait runs to its timeout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace CFxSite
{
    public abstract class CFxSiteAbstract
    {
        public WebBrowser Fx_Browser;
        public string site_url = "";
        public double Fx_LotUnit = 1;
        public SITE_PROPERTY site_property;
        public ArrayList Fx_PositionList = new ArrayList();
        public string m_sLastOrderMessage = "";

        /// <summary>
        /// Keyed by the index into SITECURRENCY, and each value is {bid, ask} as strings. Every
        /// access locks the dictionary because the writer and the readers run on different threads.
        /// </summary>
        private Dictionary<int, string[]> m_dicRate = new Dictionary<int, string[]>();
        /// <summary>
        /// Holds the URLs reported by DocumentCompleted since the last wait finished. WaitLoaded
        /// clears it.
        /// </summary>
        private List<string> m_lstLoadedUrl = new List<string>();
        private DateTime m_dtCheckStart = DateTime.Now;

        public abstract string[] SITECURRENCY { get; }

        public abstract LOGIN_RESULT Fx_Login(string struser, string strpwd);
        public abstract bool Fx_CheckLogin();
        public abstract int Fx_LogOut();
        public abstract int Fx_CreateOrder(ORDER_INFO reqInfo);
        public abstract int Fx_SettleOrder(ORDER_INFO reqInfo);
        public abstract int Fx_SettleAllOrder(int symbolID);
        public abstract string[] Fx_GetRateByCurrency(int nCurrencyPairIndex);
        public abstract int Fx_SetSiteProperty();
        public abstract int Fx_GetPositionList();
        public abstract void Fx_SetSiteLoginInfo(string struser, string strpwd);

        public virtual void InitializeBrowser()
        {
            // Nothing is subscribed while Fx_Browser is unset, so this must be called after the
            // browser is assigned.
            if (Fx_Browser == null)
            {
                return;
            }
            Fx_Browser.DocumentCompleted += webBrowser_DocumentCompleted;
        }

        /// <summary>
        /// 通貨ペア毎のロット単位。サイト共通の単位と異なるサイトは上書きする。
        /// </summary>
        public virtual double getCurrencyLotUnit(int nCurrencyIndex)
        {
            return Fx_LotUnit;
        }

        /// <summary>
        /// 決済通貨の円レート。"EUR/USD"ならUSD/JPYの売り(bBid)または買いレート、円の通貨ペアは1。
        /// </summary>
        public virtual double GetJPYRate(string symbol, bool bBid)
        {
            double dRate = 1;
            if (symbol == null || symbol.EndsWith("JPY"))
            {
                return dRate;
            }
            // "EUR/USD" becomes "USD/JPY". If the site lists no such pair, or its rate has not
            // been fetched yet, the rate stays 1.
            int nIndex = getSymbolID(symbol.Substring(4) + "/JPY");
            string[] sRate = (nIndex == -1) ? null : getRateByCurrency(nIndex);
            if (sRate != null)
            {
                // GetPositionProfit passes dTemp > 0, so a profit is converted at the bid of the
                // yen pair and a loss at its ask.
                dRate = double.Parse(bBid ? sRate[0] : sRate[1]);
            }
            return dRate;
        }

        /// <summary>
        /// 通貨ペアの売りまたは買いポジションの評価損益(円)。買いは売値、売りは買値で評価する。
        /// </summary>
        public virtual double GetPositionProfit(int nCurrencyIndex, SELL_BUY_KIND sellBuy)
        {
            double dProfit = 0;
            double dLotUnit = getCurrencyLotUnit(nCurrencyIndex);
            string[] sRate = getRateByCurrency(nCurrencyIndex);
            // Iterates a copy so that changes to Fx_PositionList during the loop cannot invalidate
            // the enumerator.
            ArrayList arrPosition = new ArrayList(Fx_PositionList);
            foreach (POSITION_INFO pinfo in arrPosition)
            {
                // Positions of other pairs are skipped. With no stored rate every position is
                // skipped, so the result is 0.
                if (sRate == null || pinfo.symbol != SITECURRENCY[nCurrencyIndex])
                {
                    continue;
                }
                double dTemp = 0;
                if (sellBuy == SELL_BUY_KIND.SELL_BUY_KIND_BUY && pinfo.buy_amount > 0)
                {
                    // Buys are valued at the bid. For example, 2 lots bought at 110.00 with a bid
                    // of 110.25 and a lot unit of 10000 give 0.25 × 2 × 10000 = 5000, and because
                    // USD/JPY ends in JPY the yen rate is 1.
                    dTemp = (double.Parse(sRate[0]) - double.Parse(pinfo.rate)) * pinfo.buy_amount * dLotUnit;
                }
                else if (sellBuy == SELL_BUY_KIND.SELL_BUY_KIND_SELL && pinfo.sell_amount > 0)
                {
                    // Sells are valued at the ask, so the subtraction is reversed: entry price
                    // minus current price.
                    dTemp = (double.Parse(pinfo.rate) - double.Parse(sRate[1])) * pinfo.sell_amount * dLotUnit;
                }
                // Each position is first rounded to two decimals, so 4999.99999 becomes 5000
                // instead of flooring to 4999. It is then floored to whole yen, which turns a loss
                // such as -12.3 into -13.
                dProfit += Math.Floor(RoundOff(dTemp * GetJPYRate(pinfo.symbol, dTemp > 0)));
            }
            return dProfit;
        }

        /// <summary>
        /// レートスレッドから呼ばれる。サイトのレートを取得して通貨ペア毎に保存する。
        /// </summary>
        public string[] UpdateRateCurrency(int nCurrencyPairIndex)
        {
            // Only a non-null result replaces the cache, so a failed fetch leaves the previous
            // rate in place.
            string[] sRate = Fx_GetRateByCurrency(nCurrencyPairIndex);
            if (sRate != null)
            {
                lock (m_dicRate)
                {
                    m_dicRate[nCurrencyPairIndex] = sRate;
                }
            }
            return sRate;
        }

        /// <summary>
        /// 保存されたレート {売値, 買値}。まだ取得していなければnull。
        /// </summary>
        public string[] getRateByCurrency(int nCurrencyPairIndex)
        {
            string[] sRate = null;
            lock (m_dicRate)
            {
                // TryGetValue leaves sRate null when the index has no entry.
                m_dicRate.TryGetValue(nCurrencyPairIndex, out sRate);
            }
            return sRate;
        }

        /// <summary>
        /// 通貨ペア名の順序番号。"USD/JPY"も"USDJPY"も同じペア。無ければ-1。
        /// </summary>
        public int getSymbolID(string symbol)
        {
            for (int nTemp = 0; nTemp < SITECURRENCY.Length; nTemp++)
            {
                // Slashes are removed on both sides, so "USDJPY" matches "USD/JPY". The first
                // match wins.
                if (SITECURRENCY[nTemp].Replace("/", "") == symbol.Replace("/", ""))
                {
                    return nTemp;
                }
            }
            return -1;
        }

        /// <summary>
        /// 小数第3位で四捨五入し、浮動小数の誤差(359.99999999など)を消す。
        /// </summary>
        public double RoundOff(double dValue)
        {
            // 359.999999 becomes 360.00, and 0.125 becomes 0.13 because midpoints round away from
            // zero.
            return Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
        }

        public HtmlDocument GetDocument()
        {
            return Fx_Browser.Document;
        }

        /// <summary>
        /// ページとそのフレームのHTML。
        /// </summary>
        public string GetBrowserText()
        {
            HtmlDocument doc = GetDocument();
            if (doc == null || doc.Body == null)
            {
                return "";
            }
            // The top-level body comes first, then the body of each direct frame in frame order.
            // Frames whose document or body is missing are skipped.
            string strText = doc.Body.OuterHtml;
            foreach (HtmlWindow win in doc.Window.Frames)
            {
                if (win.Document != null && win.Document.Body != null)
                {
                    strText += win.Document.Body.OuterHtml;
                }
            }
            return strText;
        }

        public void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            lock (m_lstLoadedUrl)
            {
                // The lock pairs with the reads and the clear in WaitLoaded.
                m_lstLoadedUrl.Add(e.Url.AbsoluteUri);
            }
        }

        /// <summary>
        /// ページ全体の読み込み完了(DocumentCompleted)を待つ。時間切れは-1。
        /// </summary>
        public int WaitLoadPage(int nSeconds)
        {
            return WaitLoaded(null, nSeconds);
        }

        /// <summary>
        /// フレームの文書の読み込み完了を待つ。時間切れは-1。
        /// </summary>
        public int WaitFrameLoad(HtmlWindow win)
        {
            return WaitLoaded(win, 30);
        }

        /// <summary>
        /// 前回の待機の後に読み込みを終えたURLの中に、そのページ(フレーム)のURLが現れるまで待つ。
        /// 読み込みが待機より先に終わっていても取りこぼさない。
        /// </summary>
        private int WaitLoaded(HtmlWindow win, int nSeconds)
        {
            int nResult = -1;
            DateTime dtStart = DateTime.Now;
            while (nResult == -1 && (DateTime.Now - dtStart).TotalSeconds <= nSeconds)
            {
                // Pumping messages lets DocumentCompleted run while this loop occupies the UI
                // thread. Without it the list could not grow during the wait.
                Application.DoEvents();
                // The URL is re-read on every pass because navigation can change it while waiting.
                Uri url = (win == null) ? Fx_Browser.Url : win.Url;
                lock (m_lstLoadedUrl)
                {
                    if (url != null && m_lstLoadedUrl.Contains(url.AbsoluteUri))
                    {
                        nResult = 0;
                    }
                }
                Thread.Sleep(50);
            }
            lock (m_lstLoadedUrl)
            {
                // The list is cleared on both success and timeout, so the next wait only sees
                // completions that arrive after this one ends.
                m_lstLoadedUrl.Clear();
            }
            return nResult;
        }

        public void StartCheckTime()
        {
            m_dtCheckStart = DateTime.Now;
        }

        public bool CheckTimeOuted(int nSeconds)
        {
            // True only once strictly more than nSeconds have passed since the last
            // StartCheckTime, or since construction.
            return (DateTime.Now - m_dtCheckStart).TotalSeconds > nSeconds;
        }

        public void TrySetSuppressScriptErrors(WebBrowser browser, bool bSuppress)
        {
            browser.ScriptErrorsSuppressed = bSuppress;
        }
    }
}
