/*
 * Hosts the browser control that a site plug-in drives, and runs the trading work for the
 * speed-order dialogs. GetSite loads "<site_name>.dll" from the startup folder, creates its
 * "<site_name>.FxSite" type, binds it to the browser and starts two STA worker threads. One worker
 * polls bid/ask rates into m_dicRates. The other drains a first-in-first-out order queue filled by
 * the REQ_ methods, and refreshes account and position data when the queue is idle or a flag asks
 * for it. Both workers loop only while m_bRunning is set, which a successful SiteLogin sets and
 * LogOut clears, so login must succeed before GetSite starts them. Margin, profit and margin ratio
 * are computed from a snapshot of the plug-in's position list and the cached rates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Security.Principal;
using CFxSite;
using System.Collections;
using SignalMock3;

namespace SignalMock
{
    public partial class FrmWebBrowser : Form
    {
        /// <summary>
        /// Set by LogOut so that FormClosing blanks the page before hiding.
        /// </summary>
        public bool bLogOut;
        /// <summary>
        /// Set by the order worker when the plug-in reports the login is gone, just before that
        /// worker exits.
        /// </summary>
        public bool m_bSessionClosed;
        public SignalMock3.SiteInfo m_siteInfo;
        /// <summary>
        /// Created once by GetSite and cached; every later GetSite call returns this same instance.
        /// </summary>
        public CFxSite.CFxSiteAbstract m_fxSiteController;
        /// <summary>
        /// Raised by REQ_RequestAccountInfo and cleared by the order worker after an account-only
        /// refresh.
        /// </summary>
        bool m_bRequestAccount;
        /// <summary>
        /// Starts true so the order worker's first idle pass refreshes both account and positions.
        /// </summary>
        bool m_bPositionChanged = true;

        /// <summary>
        /// Pending orders, guarded by locking the list itself; the REQ_ methods append at the end
        /// and the order worker removes from index 0.
        /// </summary>
        List<T_ORDERQUEUE> m_lstOrdersQueue = new List<T_ORDERQUEUE>();  //오퍼레수식대기렬

        /// <summary>
        /// Open speed-order dialogs; add and remove lock the list.
        /// </summary>
        List<SpeedOrder> m_lstSpeedDlg = new List<SpeedOrder>();
        /// <summary>
        /// Pair name to latest rate, added in site_currency order; index reads through ElementAt
        /// treat entries as being in that order.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, CFxSite.T_RATE> m_dicRates = new Dictionary<string, CFxSite.T_RATE>();
        //rate
        System.Threading.Thread m_orderThread, m_rateThread;
        /// <summary>
        /// Equity as a percentage of margin used, or 0 when no margin is used.
        /// </summary>
        public double m_dMarginRatio;

        bool m_bRunning;

        [DllImport("user32.dll")]
        private static extern bool FlashWindow(IntPtr hwnd, bool bInvert);

        public FrmWebBrowser()
        {
            InitializeComponent();
        }

        private void FrmWebBrowser_Load(object sender, EventArgs e)
        {
            int x, y;
            // Puts the form at the bottom right of the primary working area, leaving 297 pixels to
            // its right; a 1920-wide area and a 400-wide form give x = 1920 - 697 = 1223.
            x = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width - (this.Width + 292 + 5);
            y = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height - (this.Height);
            this.SetDesktopLocation(x, y);
             
            bLogOut = false;
            m_bSessionClosed = false;
            // Turns script error dialogs back on, replacing the designer's true.
            web_Browser.ScriptErrorsSuppressed = false;
        }

        public List<SpeedOrder> getOrderDlgList()
        {
            return m_lstSpeedDlg;
        }

        public void appendSpeedOrderDlg(SpeedOrder pOrderDlg)
        {
            lock (m_lstSpeedDlg)
            {
                m_lstSpeedDlg.Add(pOrderDlg);
            }
        }

        public void removeSpeedOrderDlg(SpeedOrder pOrderDlg)
        {
            lock (m_lstSpeedDlg)
            {
                m_lstSpeedDlg.Remove(pOrderDlg);
            }
        }

        //있는지 검사
        /// <summary>
        /// 이 사이트에 이 통화쌍의 주문창이 있으면 true. 없으면 false
        /// </summary>
        /// <param name="nPairIndex">검사하려는 통화쌍 순서번호</param>
        /// <returns></returns>
        public bool isAlreadyOpenSymbol(int nPairIndex)
        {
            // Scans from the end and returns on the first dialog for that pair; the list is not
            // locked here.
            for (int count = m_lstSpeedDlg.Count - 1; count >= 0; count--)
            {
                if (m_lstSpeedDlg[count].mnCurrencyPairIndex == nPairIndex)
                    return true;
            }
            return false;
        }

        public LOGIN_RESULT SiteLogin(object siteObj)
        {
            SignalMock3.SiteInfo this_site = (SignalMock3.SiteInfo)siteObj;
            // A missing DLL gives LOGIN_RESULT_OTHER_ERROR before any loading. The plug-in is
            // created anew here and is not kept in m_fxSiteController.
            string sFilePath = System.IO.Path.Combine(Application.StartupPath, this_site.site_name + ".dll");
            if (!File.Exists(sFilePath))
                return CFxSite.LOGIN_RESULT.LOGIN_RESULT_OTHER_ERROR;
            Assembly dll = System.Reflection.Assembly.LoadFile(sFilePath);
            CFxSite.CFxSiteAbstract site = (CFxSite.CFxSiteAbstract)dll.CreateInstance(this_site.site_name + ".FxSite");
            // Logs in when the browser has no page, its URL lacks site_url_one, or it contains
            // site_url_two or site_url_three; any other page returns LOGIN_RESULT_ALREADY without
            // a login attempt.
            if (this.web_Browser.Url == null || this.web_Browser.Url.AbsoluteUri.IndexOf(this_site.site_url_one) == -1
                 || this.web_Browser.Url.AbsoluteUri.IndexOf(this_site.site_url_two) > -1
                 || this.web_Browser.Url.AbsoluteUri.IndexOf(this_site.site_url_three) > -1)
            {
                site.Fx_Browser = this.web_Browser;
                site.InitializeBrowser();
                LOGIN_RESULT sts = site.Fx_Login(this_site.login_user, this_site.login_pwd);
                if (sts == LOGIN_RESULT.LOGIN_RESULT_SUCCESS)
                {
                    // Both worker loops need this flag, so only a successful login lets them run.
                    m_bRunning = true;
                }
                return sts;
            }
            return LOGIN_RESULT.LOGIN_RESULT_ALREADY;
        }

        public void flashSpeedOrder(int nPairIndex)
        {
            // Restores and activates every dialog on the pair, not just the first match.
            for (int count = m_lstSpeedDlg.Count - 1; count >= 0; count--)
            {
                if (m_lstSpeedDlg[count].mnCurrencyPairIndex == nPairIndex)
                {
                    m_lstSpeedDlg[count].Show();
                    m_lstSpeedDlg[count].WindowState = FormWindowState.Normal;
                    m_lstSpeedDlg[count].Activate();
                }
            }
        }

        public object GetSite(object siteObj)
        {
            SignalMock3.SiteInfo this_site = (SignalMock3.SiteInfo)siteObj;
            // Later calls return the cached controller, so the DLL is loaded and the threads are
            // started only once.
            if (m_fxSiteController != null)
                return m_fxSiteController;
            string sFilePath = System.IO.Path.Combine(Application.StartupPath, this_site.site_name + ".dll");
            Assembly dll = System.Reflection.Assembly.LoadFile(sFilePath);
            CFxSiteAbstract site = (CFxSiteAbstract)dll.CreateInstance(this_site.site_name + ".FxSite");
            // Stored before the threads start, since both workers read site_currency from it.
            m_siteInfo = this_site;
            site.Fx_Browser = this.web_Browser;
            site.InitializeBrowser();
            site.Fx_SetSiteLoginInfo(this_site.login_user, this_site.login_pwd);
            m_fxSiteController = site;
            m_orderThread = new System.Threading.Thread(this.processOrderThread);
            // Both workers are STA threads, the apartment model that COM objects such as the
            // WebBrowser control expect.
            m_orderThread.SetApartmentState(System.Threading.ApartmentState.STA);
            m_orderThread.Start();
            m_rateThread = new System.Threading.Thread(this.processRateUpdate);
            m_rateThread.SetApartmentState(System.Threading.ApartmentState.STA);
            m_rateThread.Start();
            // Appends the site name to the caption.
            this.Text = this.Text + " - " + getSiteAccountString();
            return m_fxSiteController;
        }

        private void FrmWebBrowser_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The close is always cancelled, so the form is only hidden and never disposed here;
            // in the logout case the page is blanked and the thread sleeps 500 ms first.
            this.Hide();
            if (bLogOut == true)
            {
                web_Browser.DocumentText = "";
                System.Threading.Thread.Sleep(500);
            }
            e.Cancel = true;
        }

        public void LogOut()
        {
            // Clearing the flag first lets both worker loops end.
            m_bRunning = false;
            bLogOut = true;
            // Waits for both workers to end; messages are pumped meanwhile, so a page load the order
            // worker waits for still completes.
            while (m_orderThread.IsAlive || m_rateThread.IsAlive)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            // Dialogs are marked logged out before the plug-in's logout call.
            for (int count = m_lstSpeedDlg.Count - 1; count >= 0; count--)
            {
                m_lstSpeedDlg[count].bSiteLogin = false;
            }
            // Runs only after both workers have ended, so no worker call overlaps the logout.
            m_fxSiteController.Fx_LogOut();

            this.Visible = false;

            for (int i = m_lstSpeedDlg.Count - 1; i >= 0; i--)
            {
                // Closes from the end so removals during Close do not shift the dialogs still to
                // visit.
                m_lstSpeedDlg[i].Close();
            }

            // Goes through FormClosing, which cancels the close, so the form ends up hidden.
            this.Close();
        }

        public int getSpeedDlgCount()
        {
            return m_lstSpeedDlg.Count();
        }

        public void ShowAllSpeedOrder()
        {
            for (int count = 0; count < m_lstSpeedDlg.Count; count++)
            {
                m_lstSpeedDlg[count].Show();
                // Minimized dialogs are restored to normal size; others keep their state.
                if (m_lstSpeedDlg[count].WindowState == FormWindowState.Minimized)
                {
                    m_lstSpeedDlg[count].WindowState = FormWindowState.Normal;
                }
                
            }
        }

        public string getSiteAccountString()
        {
            // Empty until GetSite has stored the site info.
            if (m_siteInfo == null)
                return "";
            else
                return String.Format("{0}", m_siteInfo.site_name);
        }

        public void processRateUpdate()
        {
            // Seeds one "0"/"0" entry per pair in site_currency order; a duplicate pair name makes
            // Add throw.
            m_dicRates.Clear();
            for (int nTemp = 0; nTemp < m_siteInfo.site_currency.Length; nTemp++)
            {
                string item = m_siteInfo.site_currency[nTemp];
                T_RATE rateInfo = new T_RATE();
                rateInfo.sPairName = item;
                rateInfo.sAsk = "0";
                rateInfo.sBid = "0";
                m_dicRates.Add(item, rateInfo);
            }
            // Polls every pair in turn, then sleeps 100 ms; a null result keeps the previous rate
            // for that pair.
            while (m_bRunning)
            {
                for (int nTemp = 0; nTemp < m_siteInfo.site_currency.Length; nTemp++)
                {
                    if (!m_bRunning)
                        break;
                    string[] sRateBidAsk = this.m_fxSiteController.UpdateRateCurrency(nTemp);
                    if (sRateBidAsk != null)
                    {
                        lock (m_dicRates)
                        {
                            // Reads the entry at position nTemp, sets bid from element 0 and ask
                            // from element 1, and stores it back under its pair name.
                            T_RATE rateInfo = m_dicRates.ElementAt(nTemp).Value;
                            rateInfo.sBid = sRateBidAsk[0];
                            rateInfo.sAsk = sRateBidAsk[1];
                            m_dicRates[rateInfo.sPairName] = rateInfo;
                        }
                        sRateBidAsk = null;
                    }
                }
                System.Threading.Thread.Sleep(100);
            }
        }

        public int getCurrencyIndex(string sPairName)
        {
            // Exact, case-sensitive match; the first match wins and -1 means the pair is not
            // listed.
            for (int nTemp = 0; nTemp < m_siteInfo.site_currency.Length; nTemp++)
            {
                if (sPairName == m_siteInfo.site_currency[nTemp])
                    return nTemp;
            }
            return -1;
        }

        double GetCurrentMargin_Monex()
        {
            // Leverage divides every position's notional value to give its margin.
            double dMargin = 0, dLeverage = m_fxSiteController.site_property.leverage;
            string[] sRate = null;
            int nCurrencyIndex = 0;
            // One buy and one sell total per listed pair; the site margin is the sum of the larger
            // side of each pair.
            List<double> buyMargin = new List<double>(), sellMargin = new List<double>();
            for (int nTemp = 0; nTemp < m_siteInfo.site_currency.Length; nTemp++)
            {
                buyMargin.Add(0);
                sellMargin.Add(0);
            }
            // Copies the plug-in's list into an ArrayList so the loop walks a snapshot.
            ArrayList arrPosition = new ArrayList(m_fxSiteController.Fx_PositionList);
            int n = arrPosition.Count;
            for (int nTemp = 0; nTemp < n; nTemp++)
            {
                POSITION_INFO pinfo = (POSITION_INFO)arrPosition[nTemp];
                // The first three characters of the symbol plus "/JPY" pick the yen rate, so
                // "EUR/USD" is priced with "EUR/JPY"; positions whose yen pair is not listed are
                // skipped.
                nCurrencyIndex = getCurrencyIndex(pinfo.symbol.Substring(0, 3) + "/JPY");   //해외가상화폐거래관련
                if (nCurrencyIndex < 0)
                    continue;
                sRate = getRateByCurrency(nCurrencyIndex);
                if (sRate == null || sRate.Count() < 2)
                {
                    CGlobalVar.addLog("Can't get rate from fx component", true);
                    continue;
                }
                // Starts at the site-wide lot unit and is replaced by the per-pair unit when the
                // position's own symbol is listed; otherwise its margin counts under its yen pair.
                double dLotSize = m_fxSiteController.Fx_LotUnit;
     

                int k = getCurrencyIndex(pinfo.symbol);
                if (k != -1)
                {
                    dLotSize = m_fxSiteController.getCurrencyLotUnit(k);
                }
                else
                {
                    k = nCurrencyIndex;
                }
                if (pinfo.buy_amount > 0)
                    buyMargin[k] += Math.Ceiling((double.Parse(sRate[0])) * dLotSize * pinfo.buy_amount / dLeverage);
                if (pinfo.sell_amount > 0)
                    sellMargin[k] += Math.Ceiling((double.Parse(sRate[1])) * dLotSize * pinfo.sell_amount / dLeverage);
            }
            arrPosition.Clear();
            for (int nTemp = 0; nTemp < m_siteInfo.site_currency.Length; nTemp++)
            {
                // Only the larger side counts; buy 12000 and sell 8000 on one pair add 12000.
                dMargin += (buyMargin[nTemp] > sellMargin[nTemp] ? buyMargin[nTemp] : sellMargin[nTemp]);
            }
            sellMargin.Clear();
            buyMargin.Clear();
            return dMargin;
        }

        double GetCurrentMarginUsed()
        {
            string site_name = m_siteInfo.site_name.ToLower();
            // Names are matched in lower case; "yj" and "sbi" use the margin the plug-in reported,
            // and "monex" and all other names compute it here.
            if (site_name.Contains("monex"))
            {
                return GetCurrentMargin_Monex();
            }
            else if (site_name.Contains("yj"))
            {
                return m_fxSiteController.site_property.margin_used;
            }
            else if (site_name.Contains("sbi"))
            {
                return m_fxSiteController.site_property.margin_used;
            }
            return GetCurrentMargin_Monex();
        }

        public void setMarginRatio()
        {
            double allprofit = GetAllPositionProfit();
            // Reads site_property, changes its fields and assigns it back as a whole.
            SITE_PROPERTY sp = m_fxSiteController.site_property;
            sp.margin_used = GetCurrentMarginUsed();
            sp.allprofit = allprofit;
            sp.equity = sp.balance + sp.allprofit;
            m_fxSiteController.site_property = sp;
            // No margin gives a ratio of 0 instead of a division by zero.
            if (sp.margin_used == 0)
            {
                m_dMarginRatio = 0;
                return;
            }
            // Balance 1,000,000, profit -20,000 and margin 49,000 give 980,000 / 49,000 × 100 =
            // 2000.
            m_dMarginRatio = (sp.equity) / sp.margin_used * 100;
        }

        double GetPositionProfit(int nCurrencyIndex)
        {
            string[] sRate = null;
            double dProfit = 0;
            double jpy_rate = 1.0;
            ArrayList arrPosition = new ArrayList(m_fxSiteController.Fx_PositionList);
            int n = arrPosition.Count;
            for (int nTemp = 0; nTemp < n; nTemp++)
            {
                POSITION_INFO pinfo = (POSITION_INFO)arrPosition[nTemp];
                // Only positions whose symbol equals this pair's name count.
                if (m_siteInfo.site_currency[nCurrencyIndex] != pinfo.symbol)
                    continue;
                // All counted positions share one symbol, so the yen conversion rate is looked up
                // at most once.
                if (jpy_rate == 1.0 && pinfo.symbol.EndsWith("JPY") == false)
                {
                    jpy_rate = this.GetJPYRate(pinfo.symbol);
                }
                sRate = this.getRateByCurrency(nCurrencyIndex);
                if (sRate == null || sRate.Count() < 2)
                    continue;
                // A position with both amounts counts only its buy side.
                if (pinfo.buy_amount > 0)
                {
                    // A buy of 1 unit with lot 10000, opened at 150.00 and now bid 150.25, gives
                    // 0.25 × 1 × 10000 = 2500.
                    dProfit += ((double.Parse(sRate[0])) - double.Parse(pinfo.rate)) * pinfo.buy_amount * m_fxSiteController.getCurrencyLotUnit(nCurrencyIndex);
                }
                else if (pinfo.sell_amount > 0)
                {
                    dProfit += (double.Parse(pinfo.rate) - (double.Parse(sRate[1]))) * pinfo.sell_amount * m_fxSiteController.getCurrencyLotUnit(nCurrencyIndex);
                }
            }
            arrPosition.Clear();
            // Non-yen profit is converted to yen by the quote currency's yen bid, then rounded up.
            return Math.Ceiling(dProfit * jpy_rate);
        }

        public double GetJPYRate(string symbol)
        {
            double jpy_rate = 1.0;
            if (symbol == null || symbol == "")
                return jpy_rate;
            if (symbol.EndsWith("JPY") == false)
            {
                // Characters from index 4 on are taken as the quote currency, so "EUR/USD" looks
                // up "USD/JPY"; an unlisted pair leaves the rate at 1.0.
                int nSecondSymbol = this.getCurrencyIndex(symbol.Substring(4) + "/JPY");
                if (nSecondSymbol != -1)
                {
                    string[] sRate = this.getRateByCurrency(nSecondSymbol);
                    // Uses the bid, which is "0" until the first poll has filled that pair.
                    jpy_rate = double.Parse(sRate[0]);
                    sRate = null;
                }
            }
            return jpy_rate;
        }

        double GetAllPositionProfit()
        {
            double dProfit = 0;
            for (int nTemp = 0; nTemp < m_siteInfo.site_currency.Length; nTemp++)
            {
                dProfit += GetPositionProfit(nTemp);
            }
            return dProfit;
        }

        public string[] getRateByCurrency(int nPairIndex)
        {
            string[] sRateBidAsk = new string[2];
            sRateBidAsk[0] = "0";
            sRateBidAsk[1] = "0";
            // An index past the cached pairs returns "0" for both; otherwise element 0 is the bid
            // and element 1 the ask.
            if (m_dicRates.Count <= nPairIndex)
                return sRateBidAsk;
            T_RATE rateInfo;
            lock (m_dicRates)
            {
                rateInfo = m_dicRates.ElementAt(nPairIndex).Value;
            }
            sRateBidAsk[0] = rateInfo.sBid;
            sRateBidAsk[1] = rateInfo.sAsk;
            return sRateBidAsk;
        }

        public void updateAccountInfo()
        {
            // A failure is retried once after 500 ms, and the retry's result is not checked.
            int nStatus = m_fxSiteController.Fx_SetSiteProperty();
            if (nStatus != (int)E_FXERROR.S_ERR_SUCCESS)
            {
                System.Threading.Thread.Sleep(500);
                m_fxSiteController.Fx_SetSiteProperty();
            }
            SITE_PROPERTY sp = m_fxSiteController.site_property;
            // The update time is stamped whether or not the refresh succeeded.
            sp.updatetime = DateTime.Now;
            m_fxSiteController.site_property = sp;
        }
        public void updatePositionList()
        {
            // Same single retry as the account refresh; the dialogs are then told to update from
            // the new list.
            int nStatus = m_fxSiteController.Fx_GetPositionList();              
            if (nStatus != (int)E_FXERROR.S_ERR_SUCCESS)
            {
                System.Threading.Thread.Sleep(500);
                m_fxSiteController.Fx_GetPositionList();
            }
            updateAllOrderDlg();
        }

        void CloseAllSpeedDlgButOne()
        {
            // Stops at index 1, keeping the first dialog open. The lock keeps the UI thread from
            // changing the list meanwhile.
            lock (m_lstSpeedDlg)
            {
                for (int count = m_lstSpeedDlg.Count() - 1; count >= 1; count--)
                {
                    m_lstSpeedDlg[count].CloseDlg();
                }
            }
        }
        public void processOrderThread()
        {
            // Holds the last order taken; getNextOrderQueue overwrites it only when an order is
            // available.
            T_ORDERQUEUE nextQueue = new T_ORDERQUEUE();
            System.DateTime prevTime = DateTime.Now;
            // Waits 500 ms before the first login check.
            System.Threading.Thread.Sleep(500);
            m_bPositionChanged = true;
            while (m_bRunning)
            {
                System.Threading.Thread.Sleep(100);
                // Checks the login every 100 ms; on failure it closes all dialogs but the first,
                // flags the session and ends only this worker.
                if (m_fxSiteController.Fx_CheckLogin() == false)
                {
                    CloseAllSpeedDlgButOne();
                    m_bSessionClosed = true;
                    return;
                }
                // Refreshes happen only while the queue is empty, so pending orders postpone them.
                if (getOrderQueueCount() == 0)
                {
                    System.TimeSpan diffTime = DateTime.Now - prevTime;

                    // A full refresh runs after an order, on request, or once HEARTBEAT_INTERVAL
                    // seconds have passed; otherwise only a requested account refresh runs.
                    if (m_bPositionChanged || diffTime.TotalSeconds > CGlobalVar.HEARTBEAT_INTERVAL)
                    {
                        updateAccountInfo();
                        updatePositionList();
                        m_bPositionChanged = false;
                        prevTime = DateTime.Now;
                    }
                    else if (m_bRequestAccount)
                    {
                        updateAccountInfo();
                        m_bRequestAccount = false;
                        prevTime = DateTime.Now;
                    }
                    continue;
                }
                if (getNextOrderQueue(ref nextQueue) == true)
                {
                    // Stays -1 if the order type matches no case.
                    int nResult = -1;
                    switch (nextQueue.orderType)
                    {
                        case E_ORDERTYPE.ORDER_CREATE:
                            nResult = m_fxSiteController.Fx_CreateOrder(nextQueue.reqInfo);
                            break;
                        case E_ORDERTYPE.ORDER_SETTLE:
                            nResult = m_fxSiteController.Fx_SettleOrder(nextQueue.reqInfo);
                            break;
                        case E_ORDERTYPE.ORDER_SETTLEALL:
                            nResult = m_fxSiteController.Fx_SettleAllOrder(nextQueue.npairIndex);
                            break;
                    }
                    // Marks the positions stale so the next idle pass refreshes them.
                    m_bPositionChanged = true;
                    SpeedOrder orderform = nextQueue.pOrderForm;
                    // The callback runs on this worker thread with the plug-in's last message,
                    // which is then cleared for the next order.
                    orderform.processOrderCallBack(nextQueue, nResult, m_fxSiteController.m_sLastOrderMessage);
                    m_fxSiteController.m_sLastOrderMessage = "";
                }
            }
        }
        /// <summary>
        ///  update all speed order dlg
        /// </summary>
        public void updateAllOrderDlg()
        {
            // Locks the dialog list and runs each dialog's callback on the calling thread.
            lock (m_lstSpeedDlg)
            {
                for (int nTemp = 0; nTemp < m_lstSpeedDlg.Count(); nTemp++)
                {
                    m_lstSpeedDlg[nTemp].updatePositionCallBack();
                }
            }
        }
        public void appendOrderQueue(T_ORDERQUEUE orderQueue)
        {
            lock (m_lstOrdersQueue)
            {
                m_lstOrdersQueue.Add(orderQueue);
            }
        }

        public int getOrderQueueCount()
        {
            int nQueueCount = 0;
            lock (m_lstOrdersQueue)
            {
                nQueueCount = m_lstOrdersQueue.Count();
            }
            return nQueueCount;
        }
        public bool getNextOrderQueue(ref T_ORDERQUEUE nextQueue)
        {
            bool bGetNext = false;
            lock (m_lstOrdersQueue)
            {
                if (m_lstOrdersQueue.Count() > 0)
                {
                    bGetNext = true;
                    // Takes and removes the oldest order under the same lock that appendOrderQueue
                    // uses.
                    nextQueue = m_lstOrdersQueue[0];
                    m_lstOrdersQueue.RemoveAt(0);
                }
            }
            return bGetNext;
        }

        /// <summary>
        /// INTERFACE FUNCTION 
        /// </summary>
        /// <param name="pOrderForm"> dialog object using this function</param>
        /// <param name="reqInfo">request return to the dialog</param>
        /// <returns>0:succcess,other: fail</returns>
        public int REQ_CreateOrder(SpeedOrder pOrderForm, ORDER_INFO reqInfo)
        {
            // Returns 0 at once; the real outcome reaches the dialog later through
            // processOrderCallBack.
            T_ORDERQUEUE orderQueue = new T_ORDERQUEUE();
            orderQueue.orderType = E_ORDERTYPE.ORDER_CREATE;
            // The pair index is used only by settle-all orders.
            orderQueue.npairIndex = -1;
            orderQueue.reqInfo = reqInfo;
            orderQueue.pOrderForm = pOrderForm;
            appendOrderQueue(orderQueue);
            return 0;
        }

        /// <summary>
        /// INTERFACE FUNCTION 
        /// </summary>
        /// <param name="pOrderForm"> dialog object using this function</param>
        /// <param name="reqInfo">request return to the dialog</param>
        /// <returns>0:succcess,other: fail</returns>
        public int REQ_SettleOrder(SpeedOrder pOrderForm, ORDER_INFO reqInfo)
        {
            T_ORDERQUEUE orderQueue = new T_ORDERQUEUE();
            orderQueue.orderType = E_ORDERTYPE.ORDER_SETTLE;
            orderQueue.npairIndex = -1;
            orderQueue.reqInfo = reqInfo;
            orderQueue.pOrderForm = pOrderForm;
            appendOrderQueue(orderQueue);
            return 0;
        }

        /// <summary>
        /// INTERFACE FUNCTION 
        /// </summary>
        /// <param name="pOrderForm"> dialog object using this function</param>
        /// <param name="pairIndex">request return to the dialog</param>
        /// <returns>0:succcess,other: fail</returns>
        public int REQ_SettleAllOrder(SpeedOrder pOrderForm, int pairIndex)
        {
            T_ORDERQUEUE orderQueue = new T_ORDERQUEUE();
            orderQueue.orderType = E_ORDERTYPE.ORDER_SETTLEALL;
            orderQueue.npairIndex = pairIndex;
            // Only the pair index is passed to Fx_SettleAllOrder; the order details stay default.
            orderQueue.reqInfo = new ORDER_INFO();
            orderQueue.pOrderForm = pOrderForm;
            appendOrderQueue(orderQueue);
            return 0;

        }

        /// <summary>
        /// INTERFACE FUNCTION 
        /// </summary>
        /// <returns>0:succcess,other: fail</returns>
        public int REQ_GetPositionList()
        {
            // Only raises the flag; the order worker refreshes positions on its next idle pass.
            m_bPositionChanged = true;
            return 0;
        }
        /// <summary>
        ///  스피드주문대화칸에서 대리기지참여객실불러들이기와 관계되는 명령문
        /// </summary>
        /// <returns>성공:0...기타실패</returns>
        public int REQ_RequestAccountInfo()
        {
            // The account refresh happens on the order worker's next idle pass that has no full
            // refresh due.
            m_bRequestAccount = true;
            return 0;
        }
    }
}
