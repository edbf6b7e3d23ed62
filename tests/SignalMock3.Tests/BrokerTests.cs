using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using CFxSite;
using SignalMock;
using Xunit;

namespace SignalMock3.Tests
{
    /// <summary>
    /// The jobs of the order window for each broker, through the program as it joins the parts:
    /// FrmLogin → SpeedOrder → FrmWebBrowser → the plug-in dll → the browser engine → the broker stand-in.
    /// </summary>
    public class BrokerTests
    {
        static readonly Hashtable m_accounts = new Hashtable
        {
            { "Calnonex", new[] { "90000001", "demo1234", "demo.calnonex.co.jp" } },
            { "SbiFx", new[] { "sbidemo", "sbi12345", "fx-demo.sbisec.co.jp" } },
            { "Yjfx", new[] { "yj0001", "demo1234", "d.gaikaex.net" } }
        };

        /// <summary>
        /// Picks the site, fills both boxes and clicks login; strPwd, when given, replaces the
        /// stored password. The result is null when the login created no web form, which is how a
        /// refused password shows.
        /// </summary>
        static SpeedOrder Login(FrmLogin frmLogin, string strSite, string strPwd = null)
        {
            string[] account = (string[])m_accounts[strSite];
            ListView lvSites = Ui.Get<ListView>(frmLogin, "lv_SiteList");
            lvSites.Items.Cast<ListViewItem>().First(item => item.Text == strSite).Selected = true;
            Ui.Get<TextBox>(frmLogin, "txtUsername").Text = account[0];
            Ui.Get<TextBox>(frmLogin, "txtPassword").Text = strPwd ?? account[1];
            Ui.Get<Button>(frmLogin, "btnLogin").PerformClick();
            return OrderWindow(frmLogin);
        }

        // The first order window once its site's rates and positions have come in; null when no site is logged in.
        static SpeedOrder OrderWindow(FrmLogin frmLogin)
        {
            // A refused login leaves m_lstWebForms empty, so the caller gets null instead of an
            // index error.
            if (frmLogin.m_lstWebForms.Count == 0)
            {
                return null;
            }
            SpeedOrder dlg = frmLogin.m_lstWebForms[0].getOrderDlgList()[0];
            CFxSiteAbstract fxSite = dlg.m_linkedwebForm.m_fxSiteController;
            // Rates count as in once the update time has left DateTime's default and the bid label
            // has left its initial "0". Assert.True turns a timed-out wait into a failure.
            Assert.True(Ui.WaitFor(() => fxSite.site_property.updatetime != default(DateTime) && dlg.lblBid.Text != "0"));
            Assert.True(Ui.WaitFor(() => !Ui.Get<bool>(dlg.m_linkedwebForm, "m_bPositionChanged")));
            return dlg;
        }

        /// <summary>
        /// A fresh login form, a login and USD/JPY in the window, since Positions looks only at
        /// that pair; then the job runs. The final logout is skipped when the job has already
        /// logged out and emptied m_lstWebForms.
        /// </summary>
        static void Run(string strSite, Action<FrmLogin, SpeedOrder> job)
        {
            Ui.Run(() =>
            {
                FrmLogin frmLogin = Ui.StartLogin();
                SpeedOrder dlg = Login(frmLogin, strSite);
                SelectPair(dlg, "USD/JPY");
                job(frmLogin, dlg);
                if (frmLogin.m_lstWebForms.Count > 0)
                {
                    frmLogin.LogOutWebBrowser(frmLogin.m_lstWebForms[0]);
                }
            });
        }

        static void SelectPair(SpeedOrder dlg, string strPair)
        {
            // At 0 a pair change switches this window instead of opening another. It goes back to
            // 1 straight after, and the pair test relies on that value to get a second window.
            CGlobalVar.m_nAppendSpeedOrder = 0;
            dlg.cmbPair.SelectedIndex = dlg.cmbPair.Items.IndexOf(strPair);
            CGlobalVar.m_nAppendSpeedOrder = 1;
        }

        static double Number(Label lbl)
        {
            // Commas are dropped, then the first signed run of digits and dots is parsed, so
            // "1,234.5" gives 1234.5 and "-2,000" gives -2000. A label with no digits makes
            // double.Parse throw.
            return double.Parse(Regex.Match(lbl.Text.Replace(",", ""), @"-?[0-9.]+").Value, CultureInfo.InvariantCulture);
        }

        // Places an order from the window and waits for its result and the refreshed positions.
        static string Order(SpeedOrder dlg, Button btn, double dblLots)
        {
            dlg.nudLots.Value = (decimal)dblLots;
            btn.PerformClick();
            // Success and failure messages both end in "しました", so this waits for either; callers
            // tell them apart from the returned text.
            Assert.True(Ui.WaitFor(() => dlg.lblStatus.Text.Contains("しました"), 60));
            Assert.True(Ui.WaitFor(() => !Ui.Get<bool>(dlg.m_linkedwebForm, "m_bPositionChanged"), 60));
            dlg.updateOrderInfo();
            return dlg.lblStatus.Text;
        }

        static POSITION_INFO[] Positions(SpeedOrder dlg, SELL_BUY_KIND kind)
        {
            // Copies the controller's list into a new ArrayList and filters the copy, keeping
            // USD/JPY entries with a positive amount on the side asked for.
            return new ArrayList(dlg.m_linkedwebForm.m_fxSiteController.Fx_PositionList).Cast<POSITION_INFO>()
                .Where(pinfo => pinfo.symbol == "USD/JPY" && (kind == SELL_BUY_KIND.SELL_BUY_KIND_BUY ? pinfo.buy_amount : pinfo.sell_amount) > 0).ToArray();
        }

        [Theory]
        [InlineData("Calnonex")]
        [InlineData("SbiFx")]
        [InlineData("Yjfx")]
        public void LoginOpensTheOrderWindowAndRefusesAWrongPassword(string strSite)
        {
            Ui.Run(() =>
            {
                FrmLogin frmLogin = Ui.StartLogin();
                // A wrong password gives no order window and exactly one message box, and the
                // login form stays up.
                Assert.Null(Login(frmLogin, strSite, "wrong-password"));
                Assert.Equal("ユーザーIDまたはパスワードが正しくありません。", Ui.Messages.Single());
                Assert.True(frmLogin.Visible);
                // Set before the real login; the asserts below expect only the order window to be
                // shown, with the web form hidden.
                CGlobalVar.m_nShowBrowser = 0;
                SpeedOrder dlg = Login(frmLogin, strSite);
                Assert.True(dlg.Visible);
                Assert.False(dlg.m_linkedwebForm.Visible);
                Assert.False(frmLogin.Visible);
                Assert.Contains(strSite + ":" + ((string[])m_accounts[strSite])[0], File.ReadAllText(SiteLogger.m_sLogPath));
                // The same site can't be logged in twice.
                frmLogin.Show();
                Ui.Get<Button>(frmLogin, "btnLogin").PerformClick();
                Assert.Equal("このFXサイトには既にログインされています。", Ui.Messages.Last());
                frmLogin.LogOutWebBrowser(dlg.m_linkedwebForm);
            });
        }

        [Fact]
        public void AutoLoginWaitsForASlowVersionCheck()
        {
            // A version server that answers after the 500 ms auto-login timer.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 18083);
            listener.Start();
            // Accepts a single connection and reads up to 4096 bytes of the request without
            // parsing it. It then waits a second and answers with a five-byte body that matches
            // its Content-Length.
            listener.BeginAcceptTcpClient(ar =>
            {
                using (TcpClient client = listener.EndAcceptTcpClient(ar))
                {
                    NetworkStream stream = client.GetStream();
                    stream.Read(new byte[4096], 0, 4096);
                    Thread.Sleep(1000);
                    byte[] data = Encoding.ASCII.GetBytes("HTTP/1.0 200 OK\r\nContent-Length: 5\r\n\r\n0.0.1");
                    stream.Write(data, 0, data.Length);
                }
            }, null);
            Ui.Run(() =>
            {
                // Saved with the last argument true, so the new FrmLogin logs in by itself; no
                // button is clicked in this test.
                LoginFormTests.SaveAccount("Calnonex", "90000001", "demo1234", true);
                FrmLogin frmLogin = new FrmLogin();
                frmLogin.Show();
                // Ui.Run's second argument points the version check at the listener above, so the
                // login must still happen after the slow reply, within the 15 given here.
                Assert.True(Ui.WaitFor(() => frmLogin.m_lstWebForms.Count == 1, 15));
                SpeedOrder dlg = OrderWindow(frmLogin);
                Assert.True(dlg.Visible);
                frmLogin.LogOutWebBrowser(dlg.m_linkedwebForm);
            }, "http://127.0.0.1:18083/wordpress/fxagentcheck.php");
            listener.Stop();
        }

        [Theory]
        [InlineData("Calnonex")]
        [InlineData("SbiFx")]
        [InlineData("Yjfx")]
        public void RatesMoveWithTheSitesSpread(string strSite)
        {
            Run(strSite, (frmLogin, dlg) =>
            {
                string strFirst = dlg.lblBid.Text;
                Assert.True(Ui.WaitFor(() => dlg.lblBid.Text != strFirst, 20));
                string[] sRate = dlg.m_linkedwebForm.getRateByCurrency(dlg.mnCurrencyPairIndex);
                // The second element minus the first must be the spread of 0.006, within 0.0001
                // for rounding; for example, 150.006 minus 150.000.
                Assert.InRange(double.Parse(sRate[1]) - double.Parse(sRate[0]), 0.0059, 0.0061);
            });
        }

        [Theory]
        [InlineData("Calnonex")]
        [InlineData("SbiFx")]
        [InlineData("Yjfx")]
        public void BuyAndSellFillAtTheSitesRate(string strSite)
        {
            Run(strSite, (frmLogin, dlg) =>
            {
                int nBuys = Positions(dlg, SELL_BUY_KIND.SELL_BUY_KIND_BUY).Length;
                // The ask is read before the buy. The fill may differ from it by up to 0.2,
                // because rates keep moving during the order.
                double dblAsk = double.Parse(dlg.lblAsk.Text);
                Assert.Contains("新規買 USD/JPY 2ロット : 成功しました。", Order(dlg, dlg.btnBuy, 2));
                POSITION_INFO[] buys = Positions(dlg, SELL_BUY_KIND.SELL_BUY_KIND_BUY);
                Assert.Equal(nBuys + 1, buys.Length);
                Assert.Contains(buys, pinfo => pinfo.buy_amount == 2 && Math.Abs(double.Parse(pinfo.rate) - dblAsk) < 0.2);
                int nSells = Positions(dlg, SELL_BUY_KIND.SELL_BUY_KIND_SELL).Length;
                Assert.Contains("成功しました。", Order(dlg, dlg.btnSell, 1));
                Assert.Equal(nSells + 1, Positions(dlg, SELL_BUY_KIND.SELL_BUY_KIND_SELL).Length);
                Assert.Contains("ORDER\tOK\t新規買 USD/JPY 2ロット : 成功しました。", File.ReadAllText(SiteLogger.m_sLogPath));
            });
        }

        [Theory]
        [InlineData("Calnonex")]
        [InlineData("SbiFx")]
        [InlineData("Yjfx")]
        public void SettlePartOfOneSideAndRefuseMoreThanHeld(string strSite)
        {
            Run(strSite, (frmLogin, dlg) =>
            {
                Order(dlg, dlg.btnBuy, 3);
                // Lot totals are read after the 3-lot buy. A sell settlement closes buy lots, so
                // only the buy total may drop.
                double dblBuys = Number(dlg.lblBuyLots);
                double dblSells = Number(dlg.lblSellLots);
                Assert.Contains("売決済 USD/JPY 1ロット : 成功しました。", Order(dlg, dlg.btnSettleSell, 1));
                Assert.Equal(dblBuys - 1, Number(dlg.lblBuyLots));
                Assert.Equal(dblSells, Number(dlg.lblSellLots));
                // Asks to settle the earlier total, which is one more than is now held (3 before,
                // 2 left). The settlement must fail and leave the total unchanged.
                Assert.Contains("失敗しました。", Order(dlg, dlg.btnSettleSell, dblBuys));
                Assert.Equal(dblBuys - 1, Number(dlg.lblBuyLots));
            });
        }

        [Fact]
        public void CalnonexSettleOverTwoPagesSettlesEveryLot()
        {
            Run("Calnonex", (frmLogin, dlg) =>
            {
                Order(dlg, dlg.btnSettleAll, 1);
                // 101 one-lot buys placed from a second session: the settle list shows 100 a page.
                CookieContainer cookies = new CookieContainer();
                // A separate cookie container makes a second session. Post reuses these cookies,
                // so the 101 orders run as the logged-in user.
                Post(cookies, "Login.do", "loginId=90000001&password=demo1234");
                for (int nTemp = 0; nTemp < 101; nTemp++)
                {
                    Post(cookies, "StreamingOrder.do", "productId=USD%2FJPY&buySellType=BUY&orderAmount=1&agreed=on");
                }
                // The position list holds two pages of 20, so the held lots are given here.
                ORDER_INFO reqInfo = new ORDER_INFO { symbolID = dlg.mnCurrencyPairIndex, symbol = "USD/JPY", kind = SELL_BUY_KIND.SELL_BUY_KIND_SELL, lots = 101, dblCurLots = new double[] { 0, 101 } };
                // The settle request is made directly with 101 lots, one past a full page of 100,
                // so it has to continue on a second page; up to 120 is allowed for it.
                dlg.m_linkedwebForm.REQ_SettleOrder(dlg, reqInfo);
                Assert.True(Ui.WaitFor(() => dlg.lblStatus.Text.StartsWith("売決済"), 120));
                Assert.True(Ui.WaitFor(() => !Ui.Get<bool>(dlg.m_linkedwebForm, "m_bPositionChanged"), 60));
                Assert.Equal("売決済 USD/JPY 101ロット : 成功しました。", dlg.lblStatus.Text);
                Assert.Empty(Positions(dlg, SELL_BUY_KIND.SELL_BUY_KIND_BUY));
            });
        }

        static void Post(CookieContainer cookies, string strPath, string strBody)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("https://demo.calnonex.co.jp/fxcwebpresen-otc/" + strPath);
            req.Method = "POST";
            req.CookieContainer = cookies;
            req.ContentType = "application/x-www-form-urlencoded";
            byte[] data = Encoding.ASCII.GetBytes(strBody);
            using (Stream stream = req.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            req.GetResponse().Close();
        }

        [Fact]
        public void MarginCountsAPositionOfAnUnlistedPairUnderItsYenPair()
        {
            Ui.Run(() =>
            {
                // Builds a web form without any login: the first site in SiteList, a controller
                // loaded straight from the plug-in, a single USD/JPY rate and leverage 25.
                FrmWebBrowser frmWeb = new FrmWebBrowser();
                frmWeb.m_siteInfo = (SiteInfo)SiteList.items[0];
                frmWeb.m_fxSiteController = PluginTests.LoadSite("Calnonex");
                frmWeb.m_dicRates["USD/JPY"] = new T_RATE { sPairName = "USD/JPY", sBid = "150", sAsk = "150.01" };
                SITE_PROPERTY sp = frmWeb.m_fxSiteController.site_property;
                sp.leverage = 25;
                frmWeb.m_fxSiteController.site_property = sp;
                // USD/CHF isn't listed for Calnonex; USD/JPY is.
                frmWeb.m_fxSiteController.Fx_PositionList.Add(new POSITION_INFO { symbol = "USD/CHF", rate = "0.9", buy_amount = 2 });
                // No USD/CHF rate exists here, so the USD/JPY bid prices the position: 150 × 1000
                // × 2 lots / 25 = 12000, rounded up. The position's own rate of 0.9 takes no part.
                frmWeb.setMarginRatio();
                Assert.Equal(Math.Ceiling(150 * 1000 * 2 / 25.0), frmWeb.m_fxSiteController.site_property.margin_used);
                frmWeb.Dispose();
            });
        }

        [Theory]
        [InlineData("Calnonex")]
        [InlineData("SbiFx")]
        [InlineData("Yjfx")]
        public void SettleAllClosesBothSidesOfThePair(string strSite)
        {
            Run(strSite, (frmLogin, dlg) =>
            {
                Order(dlg, dlg.btnBuy, 1);
                Order(dlg, dlg.btnSell, 1);
                Assert.Contains("全決済 USD/JPY : 成功しました。", Order(dlg, dlg.btnSettleAll, 1));
                Assert.True(Ui.WaitFor(() => Number(dlg.lblBuyLots) == 0 && Number(dlg.lblSellLots) == 0));
                Assert.Empty(Positions(dlg, SELL_BUY_KIND.SELL_BUY_KIND_BUY));
            });
        }

        [Theory]
        [InlineData("Calnonex")]
        [InlineData("SbiFx")]
        [InlineData("Yjfx")]
        public void PositionsShowHeldLotsAndProfitAtTheSitesRates(string strSite)
        {
            Run(strSite, (frmLogin, dlg) =>
            {
                Order(dlg, dlg.btnSettleAll, 1);
                Order(dlg, dlg.btnBuy, 2);
                Assert.Equal(2, Number(dlg.lblBuyLots));
                CFxSiteAbstract fxSite = dlg.m_linkedwebForm.m_fxSiteController;
                POSITION_INFO pinfo = Positions(dlg, SELL_BUY_KIND.SELL_BUY_KIND_BUY).Single();
                string[] sRate;
                double dblProfit;
                do
                {
                    sRate = fxSite.getRateByCurrency(dlg.mnCurrencyPairIndex);
                    dblProfit = fxSite.GetPositionProfit(dlg.mnCurrencyPairIndex, SELL_BUY_KIND.SELL_BUY_KIND_BUY);
                } while (sRate != fxSite.getRateByCurrency(dlg.mnCurrencyPairIndex));
                // (first element − entry rate) × 2 lots × lot unit; for example, 150.10, 150.00
                // and a unit of 1000 give 0.10 × 2 × 1000 = 200. The margin of ±1.01 allows for
                // rounding.
                double dblExpected = (double.Parse(sRate[0]) - double.Parse(pinfo.rate)) * 2 * fxSite.getCurrencyLotUnit(dlg.mnCurrencyPairIndex);
                Assert.InRange(dblProfit, dblExpected - 1.01, dblExpected + 1.01);
                dlg.updateOrderInfo();
                Assert.Equal(fxSite.GetPositionProfit(dlg.mnCurrencyPairIndex, SELL_BUY_KIND.SELL_BUY_KIND_BUY), Number(dlg.lblBuyProfit), 0);
            });
        }

        [Theory]
        [InlineData("Calnonex")]
        [InlineData("SbiFx")]
        [InlineData("Yjfx")]
        public void AccountShowsTheSitesBalanceAndMarginRatio(string strSite)
        {
            Run(strSite, (frmLogin, dlg) =>
            {
                // A buy is placed only when none is held, so margin is in use when the ratio is
                // compared.
                if (Number(dlg.lblBuyLots) == 0)
                {
                    Order(dlg, dlg.btnBuy, 1);
                }
                CFxSiteAbstract fxSite = dlg.m_linkedwebForm.m_fxSiteController;
                DateTime dtUpdated = fxSite.site_property.updatetime;
                dlg.btnRefresh.PerformClick();
                // Both refreshes end before the figures are read.
                Assert.True(Ui.WaitFor(() => fxSite.site_property.updatetime != dtUpdated
                    && !Ui.Get<bool>(dlg.m_linkedwebForm, "m_bPositionChanged") && !Ui.Get<bool>(dlg.m_linkedwebForm, "m_bRequestAccount")));
                dlg.updateOrderInfo();
                Assert.Equal(fxSite.site_property.balance, Number(dlg.lblBalance));
                Assert.True(fxSite.site_property.balance > 0);
                double dblRatio = Number(dlg.lblMarginRatio);
                // The label may differ from margin_ratio by 2% either way; a ratio of 400 accepts
                // 392 to 408.
                Assert.InRange(dblRatio, fxSite.site_property.margin_ratio * 0.98, fxSite.site_property.margin_ratio * 1.02);
            });
        }

        [Theory]
        [InlineData("Calnonex")]
        [InlineData("SbiFx")]
        [InlineData("Yjfx")]
        public void AnotherPairOpensItsOwnWindowOrSwitchesTheWindow(string strSite)
        {
            Run(strSite, (frmLogin, dlg) =>
            {
                FrmWebBrowser frmWeb = dlg.m_linkedwebForm;
                int nUsd = dlg.mnCurrencyPairIndex;
                int nEur = dlg.cmbPair.Items.IndexOf("EUR/JPY");
                // m_nAppendSpeedOrder is 1 here, so EUR/JPY opens a second window at another
                // position, and the first window keeps USD/JPY.
                dlg.cmbPair.SelectedIndex = nEur;
                Assert.Equal(2, frmWeb.getSpeedDlgCount());
                SpeedOrder dlgEur = frmWeb.getOrderDlgList()[1];
                Assert.Equal(nEur, dlgEur.mnCurrencyPairIndex);
                Assert.Equal(nUsd, dlg.mnCurrencyPairIndex);
                Assert.NotEqual(dlg.Location, dlgEur.Location);
                // An open pair brings its window forward instead of opening another.
                dlgEur.WindowState = FormWindowState.Minimized;
                // Choosing EUR/JPY again finds its open window and restores it from minimized; no
                // third window opens.
                dlg.cmbPair.SelectedIndex = nEur;
                Assert.Equal(2, frmWeb.getSpeedDlgCount());
                Assert.Equal(FormWindowState.Normal, dlgEur.WindowState);
                // With AppendSpeedOrder 0 the window switches its pair.
                SelectPair(dlg, "GBP/JPY");
                Assert.Equal(2, frmWeb.getSpeedDlgCount());
                Assert.Equal(dlg.cmbPair.Items.IndexOf("GBP/JPY"), dlg.mnCurrencyPairIndex);
            });
        }

        [Theory]
        [InlineData("Calnonex")]
        [InlineData("SbiFx")]
        [InlineData("Yjfx")]
        public void LostSessionClosesAllButTheFirstWindow(string strSite)
        {
            Run(strSite, (frmLogin, dlg) =>
            {
                dlg.cmbPair.SelectedIndex = dlg.cmbPair.Items.IndexOf("EUR/JPY");
                Assert.Equal(2, dlg.m_linkedwebForm.getSpeedDlgCount());
                // A request to end_sessions on the site's host ends the session without the
                // program's knowledge; the program must notice within 30.
                new WebClient().DownloadString("https://" + ((string[])m_accounts[strSite])[2] + "/__stub/end_sessions");
                Assert.True(Ui.WaitFor(() => dlg.m_linkedwebForm.m_bSessionClosed, 30));
                Assert.True(Ui.WaitFor(() => dlg.m_linkedwebForm.getSpeedDlgCount() == 1));
                dlg.updateOrderInfo();
                Assert.Contains("セッションが切れました", dlg.lblStatus.Text);
                // Every label of the window is high enough for its text to be drawn (mono draws nothing otherwise).
                Assert.All(dlg.Controls.OfType<Label>(), lbl => Assert.True(TextRenderer.MeasureText(lbl.Text, lbl.Font, new Size(lbl.Width, 0), TextFormatFlags.WordBreak).Height <= lbl.Height, lbl.Name));
                Assert.False(dlg.btnBuy.Enabled);
            });
        }

        [Theory]
        [InlineData("Calnonex")]
        [InlineData("SbiFx")]
        [InlineData("Yjfx")]
        public void LogOutEndsTheSessionAndBringsBackTheLoginForm(string strSite)
        {
            Run(strSite, (frmLogin, dlg) =>
            {
                CFxSiteAbstract fxSite = dlg.m_linkedwebForm.m_fxSiteController;
                // The controller reports logged in before the click and not after, so the session
                // itself ended, not only the windows.
                Assert.True(fxSite.Fx_CheckLogin());
                dlg.btnLogout.PerformClick();
                Assert.Empty(frmLogin.m_lstWebForms);
                Assert.True(frmLogin.Visible);
                Assert.True(dlg.IsDisposed || !dlg.Visible);
                Assert.False(fxSite.Fx_CheckLogin());
            });
        }
    }
}
