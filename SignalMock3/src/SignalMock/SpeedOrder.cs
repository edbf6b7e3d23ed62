/*
 * A small order window bound to one currency pair of a logged-in site, and several of them can
 * share one FrmWebBrowser. A 500 ms timer and the position callbacks redraw rates, held lots,
 * profits and account figures from the linked form. The buttons only build ORDER_INFO requests and
 * hand them to that form. Results arrive on another thread through processOrderCallBack and are
 * posted to the UI thread. SetSiteName must come before SiteLogin, m_linkedwebForm and
 * mnCurrencyPairIndex must be set before the form loads, and closing the last window of a
 * logged-in site logs it out.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using CFxSite;
using MetroFramework.Forms;
using SignalMock3;

namespace SignalMock
{
    /// <summary>
    /// スピード注文画面。一つの通貨ペアのレート、ポジション、口座を表示し、注文はリンクしたFrmWebBrowserの待ち行列に入れる。
    /// </summary>
    public partial class SpeedOrder : MetroForm
    {
        public FrmWebBrowser m_linkedwebForm;
        public SiteLogger mLogger = new SiteLogger();
        public string strUsername = "";
        public string strSitename = "";
        /// <summary>
        /// Index into the site's currency list. It selects the rates, positions and pair name used
        /// by every request from this window.
        /// </summary>
        public int mnCurrencyPairIndex;
        /// <summary>
        /// Set after a successful login. FormClosed uses it to decide whether closing this window
        /// logs out.
        /// </summary>
        public bool bSiteLogin;
        FrmLogin m_frmLogin;
        SiteInfo m_siteInfo;

        public SpeedOrder(FrmLogin frmLogin)
        {
            InitializeComponent();
            m_frmLogin = frmLogin;
        }

        public bool SetSiteName(string site, string user, string pwd, bool bDemo)
        {
            // Only the first site with a matching name is used, and its SiteInfo from SiteList
            // receives the credentials. When the method returns false, m_siteInfo stays unset.
            for (int nTemp = 0; nTemp < SiteList.items.Count; nTemp++)
            {
                SiteInfo info = (SiteInfo)SiteList.items[nTemp];
                if (info.site_name == site)
                {
                    info.login_user = user;
                    info.login_pwd = pwd;
                    m_siteInfo = info;
                    return true;
                }
            }
            return false;
        }

        public LOGIN_RESULT SiteLogin()
        {
            // Only a successful login registers this window with the web form and positions it.
            LOGIN_RESULT result = m_linkedwebForm.SiteLogin(m_siteInfo);
            if (result == LOGIN_RESULT.LOGIN_RESULT_SUCCESS)
            {
                m_linkedwebForm.GetSite(m_siteInfo);
                m_linkedwebForm.appendSpeedOrderDlg(this);
                bSiteLogin = true;
                this.Location = m_frmLogin.getOrderDlgPosition(this);
            }
            return result;
        }

        private void SpeedOrder_Load(object sender, EventArgs e)
        {
            this.Text = lblTitle.Text = strSitename + " : " + strUsername;
            for (int nTemp = 0; nTemp < m_linkedwebForm.m_siteInfo.site_currency.Length; nTemp++)
            {
                cmbPair.Items.Add(m_linkedwebForm.m_siteInfo.site_currency[nTemp]);
            }
            // Setting SelectedIndex raises SelectedIndexChanged, which returns at once because the
            // index equals mnCurrencyPairIndex.
            cmbPair.SelectedIndex = mnCurrencyPairIndex;
            updateOrderInfo();
            tmrUpdate.Start();
        }

        string getPairName(int nPairIndex)
        {
            return m_linkedwebForm.m_siteInfo.site_currency[nPairIndex];
        }

        /// <summary>
        /// この通貨ペアの保有ロット {売り, 買い}。ORDER_INFO.dblCurLotsと同じ並び(売決済は買いを閉じる)。
        /// </summary>
        double[] getCurrentLots()
        {
            double[] dblLots = new double[2];
            // Sums every position of the pair, so sell entries of 1 and 2 lots give 3 in slot 0.
            ArrayList arrPosition = new ArrayList(m_linkedwebForm.m_fxSiteController.Fx_PositionList);
            foreach (POSITION_INFO pinfo in arrPosition)
            {
                if (pinfo.symbol == getPairName(mnCurrencyPairIndex))
                {
                    dblLots[0] += pinfo.sell_amount;
                    dblLots[1] += pinfo.buy_amount;
                }
            }
            return dblLots;
        }

        /// <summary>
        /// レート、保有ロットと損益、維持率と残高、セッション切れを表示する。UIスレッドで呼ぶ。
        /// </summary>
        public void updateOrderInfo()
        {
            CFxSiteAbstract fxSite = m_linkedwebForm.m_fxSiteController;
            string[] sRate = m_linkedwebForm.getRateByCurrency(mnCurrencyPairIndex);
            lblBid.Text = sRate[0];
            lblAsk.Text = sRate[1];
            double[] dblLots = getCurrentLots();
            lblBuyLots.Text = "買 " + dblLots[1] + " ロット";
            lblSellLots.Text = "売 " + dblLots[0] + " ロット";
            // "#,0" drops decimals and groups thousands, so 12345 shows as "12,345" and -5000 as
            // "-5,000".
            lblBuyProfit.Text = "損益 " + fxSite.GetPositionProfit(mnCurrencyPairIndex, SELL_BUY_KIND.SELL_BUY_KIND_BUY).ToString("#,0") + " 円";
            lblSellProfit.Text = "損益 " + fxSite.GetPositionProfit(mnCurrencyPairIndex, SELL_BUY_KIND.SELL_BUY_KIND_SELL).ToString("#,0") + " 円";
            m_linkedwebForm.setMarginRatio();
            lblMarginRatio.Text = String.Format("維持率 {0:0.00} %", m_linkedwebForm.m_dMarginRatio);
            lblBalance.Text = "残高 " + fxSite.site_property.balance.ToString("#,0") + " 円";
            if (m_linkedwebForm.m_bSessionClosed)
            {
                // 注文スレッドは終わっているので、ログアウトのほかは受け付けない。
                tmrUpdate.Stop();
                // Logout, minimize and close stay enabled so the user can still leave the window.
                foreach (Control ctrl in new Control[] { cmbPair, btnSell, btnBuy, btnSettleSell, btnSettleBuy, btnSettleAll, btnRefresh })
                {
                    ctrl.Enabled = false;
                }
                lblStatus.Text = "セッションが切れました。ログアウトして再度ログインしてください。";
            }
        }

        void sendOrder(SELL_BUY_KIND kind, bool bSettle)
        {
            ORDER_INFO reqInfo = new ORDER_INFO();
            reqInfo.symbolID = mnCurrencyPairIndex;
            reqInfo.symbol = getPairName(mnCurrencyPairIndex);
            reqInfo.kind = kind;
            // The spinner limits lots to the range 1 to 1000.
            reqInfo.lots = (double)nudLots.Value;
            // Held lots are captured at click time, so the request carries the position sizes as
            // this window last saw them.
            reqInfo.dblCurLots = getCurrentLots();
            if (bSettle)
            {
                m_linkedwebForm.REQ_SettleOrder(this, reqInfo);
            }
            else
            {
                m_linkedwebForm.REQ_CreateOrder(this, reqInfo);
            }
            // This text stays until processOrderCallBack replaces it with the result.
            lblStatus.Text = "注文中…";
        }

        private void btnSell_Click(object sender, EventArgs e)
        {
            sendOrder(SELL_BUY_KIND.SELL_BUY_KIND_SELL, false);
        }

        private void btnBuy_Click(object sender, EventArgs e)
        {
            sendOrder(SELL_BUY_KIND.SELL_BUY_KIND_BUY, false);
        }

        private void btnSettleSell_Click(object sender, EventArgs e)
        {
            sendOrder(SELL_BUY_KIND.SELL_BUY_KIND_SELL, true);
        }

        private void btnSettleBuy_Click(object sender, EventArgs e)
        {
            sendOrder(SELL_BUY_KIND.SELL_BUY_KIND_BUY, true);
        }

        private void btnSettleAll_Click(object sender, EventArgs e)
        {
            // Sends only the pair index. The callback builds its log text from
            // orderQueue.npairIndex.
            m_linkedwebForm.REQ_SettleAllOrder(this, mnCurrencyPairIndex);
            lblStatus.Text = "注文中…";
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            m_linkedwebForm.REQ_RequestAccountInfo();
            m_linkedwebForm.REQ_GetPositionList();
        }

        private void btnLogout_Click(object sender, EventArgs e)
        {
            // Written before logging out and with no result check, so it is always logged as OK.
            mLogger.writeLog(SITE_LOG_KIND.SITE_LOG_KIND_LOGOUT, false, strSitename + ":" + strUsername);
            m_frmLogin.LogOutWebBrowser(m_linkedwebForm);
        }

        private void tmrUpdate_Tick(object sender, EventArgs e)
        {
            updateOrderInfo();
        }

        private void cmbPair_SelectedIndexChanged(object sender, EventArgs e)
        {
            int nPairIndex = cmbPair.SelectedIndex;
            // This also stops the re-entry caused when a branch below resets SelectedIndex to the
            // current pair.
            if (nPairIndex == mnCurrencyPairIndex)
            {
                return;
            }
            // A pair already shown in another window is not duplicated: the combo box goes back
            // and that window is flashed.
            if (m_linkedwebForm.isAlreadyOpenSymbol(nPairIndex))
            {
                cmbPair.SelectedIndex = mnCurrencyPairIndex;
                m_linkedwebForm.flashSpeedOrder(nPairIndex);
            }
            else if (CGlobalVar.m_nAppendSpeedOrder == 1)
            {
                // This window keeps its pair, and a new window that copies the site, user and
                // login state is opened for the chosen pair.
                cmbPair.SelectedIndex = mnCurrencyPairIndex;
                SpeedOrder newDlg = new SpeedOrder(m_frmLogin);
                newDlg.m_linkedwebForm = m_linkedwebForm;
                newDlg.mnCurrencyPairIndex = nPairIndex;
                newDlg.strUsername = strUsername;
                newDlg.strSitename = strSitename;
                newDlg.bSiteLogin = bSiteLogin;
                m_linkedwebForm.appendSpeedOrderDlg(newDlg);
                newDlg.Location = m_frmLogin.getOrderDlgPosition(newDlg);
                newDlg.Show();
            }
            else
            {
                // This window switches pairs and redraws at once instead of waiting for the timer.
                mnCurrencyPairIndex = nPairIndex;
                updateOrderInfo();
            }
        }

        /// <summary>
        /// 注文スレッドから呼ばれる。注文ログを書き、結果をUIスレッドで表示する。
        /// </summary>
        public void processOrderCallBack(T_ORDERQUEUE orderQueue, int nResult, string sMessage)
        {
            ORDER_INFO reqInfo = orderQueue.reqInfo;
            string strKind = (reqInfo.kind == SELL_BUY_KIND.SELL_BUY_KIND_SELL) ? "売" : "買";
            SITE_LOG_KIND logKind = SITE_LOG_KIND.SITE_LOG_KIND_ORDER;
            // Default text for a new order. Settlements and settle-all overwrite it below, and
            // then the outcome and any site message are appended.
            string strMsg = String.Format("新規{0} {1} {2}ロット", strKind, reqInfo.symbol, reqInfo.lots);
            if (orderQueue.orderType == E_ORDERTYPE.ORDER_SETTLE)
            {
                logKind = SITE_LOG_KIND.SITE_LOG_KIND_SETTLE;
                strMsg = String.Format("{0}決済 {1} {2}ロット", strKind, reqInfo.symbol, reqInfo.lots);
            }
            else if (orderQueue.orderType == E_ORDERTYPE.ORDER_SETTLEALL)
            {
                logKind = SITE_LOG_KIND.SITE_LOG_KIND_SETTLEALL;
                strMsg = "全決済 " + getPairName(orderQueue.npairIndex);
            }
            strMsg += (nResult == 0) ? " : 成功しました。" : " : 失敗しました。";
            if (!String.IsNullOrEmpty(sMessage))
            {
                strMsg += " " + sMessage;
            }
            // Logged as NG whenever nResult is not 0.
            mLogger.writeLog(logKind, nResult != 0, strMsg);
            // 結果が届く前に閉じた画面には表示しない。
            if (IsHandleCreated)
            {
                // BeginInvoke posts the label update to the UI thread without making the calling
                // thread wait.
                BeginInvoke(new MethodInvoker(delegate { lblStatus.Text = strMsg; }));
            }
        }

        /// <summary>
        /// 注文スレッドがポジション一覧を更新した後に呼ばれる。
        /// </summary>
        public void updatePositionCallBack()
        {
            if (IsHandleCreated)
            {
                // The redraw is posted to the UI thread because updateOrderInfo touches controls.
                BeginInvoke(new MethodInvoker(updateOrderInfo));
            }
        }

        /// <summary>
        /// 注文スレッドからも呼ばれる(セッション切れ)。
        /// </summary>
        public void CloseDlg()
        {
            // When called from another thread, the method re-posts itself to the UI thread and
            // returns, and that second call closes the window.
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(CloseDlg));
                return;
            }
            this.Close();
        }

        private void SpeedOrder_FormClosed(object sender, FormClosedEventArgs e)
        {
            tmrUpdate.Stop();
            // Removal comes before the count check so that this window is not counted itself.
            m_linkedwebForm.removeSpeedOrderDlg(this);
            // ログイン中の最後の注文画面を閉じたらログアウトする。LogOutから閉じられた時はbSiteLoginがfalse。
            if (bSiteLogin && m_linkedwebForm.getSpeedDlgCount() == 0)
            {
                mLogger.writeLog(SITE_LOG_KIND.SITE_LOG_KIND_LOGOUT, false, strSitename + ":" + strUsername);
                m_frmLogin.LogOutWebBrowser(m_linkedwebForm);
            }
        }

        private void btnMinimize_Click(object sender, EventArgs e)
        {
            this.WindowState = FormWindowState.Minimized;
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            CloseDlg();
        }
    }
}
