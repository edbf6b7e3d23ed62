/*
 * Loads each site plug-in from its DLL beside the test binaries. It checks the currency pairs, lot
 * units, symbol lookups and rounding, and that page calls which fail return -1. Only the
 * browser-driven check needs the UI thread; the other tests run on the test thread.
 */
using System.IO;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using CFxSite;
using Xunit;

namespace SignalMock3.Tests
{
    public class PluginTests
    {
        // As FrmWebBrowser.SiteLogin loads a plug-in: <name>.dll beside the exe, type <name>.FxSite.
        internal static CFxSiteAbstract LoadSite(string strName)
        {
            // LoadFile loads a given path only once, so repeated calls create fresh instances from
            // the same loaded assembly.
            Assembly dll = Assembly.LoadFile(Path.Combine(Application.StartupPath, strName + ".dll"));
            // CreateInstance returns null when the type is missing, and the cast then gives null
            // instead of throwing.
            return (CFxSiteAbstract)dll.CreateInstance(strName + ".FxSite");
        }

        [Theory]
        [InlineData("Calnonex", 13, "USD/JPY", 1000)]
        [InlineData("SbiFx", 20, "USD/JPY", 10000)]
        [InlineData("Yjfx", 12, "EUR/USD", 1000)]
        public void PluginLoadsWithItsPairsAndLotUnit(string strName, int nPairs, string sFirst, double dblLotUnit)
        {
            CFxSiteAbstract site = LoadSite(strName);
            Assert.Equal(nPairs, site.SITECURRENCY.Length);
            Assert.Equal(sFirst, site.SITECURRENCY[0]);
            Assert.Equal(dblLotUnit, site.Fx_LotUnit);
            // After a plug-in is loaded, the process-wide protocol set must not include SSL 3.
            Assert.False(ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Ssl3));
        }

        [Fact]
        public void PageErrorsAreReportedAsFailures()
        {
            // With no page yet, or the site's login page in place of the trading page, each call throws
            // inside the plug-in, which must answer failure rather than success.
            ORDER_INFO reqInfo = new ORDER_INFO { symbolID = 0, symbol = "USD/JPY", kind = SELL_BUY_KIND.SELL_BUY_KIND_SELL, lots = 1, dblCurLots = new double[] { 1, 1 } };
            // These two calls run with no browser at all, and the plug-in has to turn the
            // resulting exception into -1.
            Assert.Equal(-1, LoadSite("SbiFx").Fx_GetPositionList());
            Assert.Equal(-1, LoadSite("Yjfx").Fx_CreateOrder(reqInfo));
            Ui.Run(() =>
            {
                CFxSiteAbstract site = LoadSite("Calnonex");
                site.Fx_Browser = new WebBrowser();
                // The WebBrowser is created and used inside Run, on the STA UI thread.
                site.InitializeBrowser();
                site.Fx_Browser.Navigate("https://demo.calnonex.co.jp/fxcwebpresen-otc/Login.do");
                // The page must have finished loading (result 0), so the calls below fail on the
                // wrong page rather than on a missing one.
                Assert.Equal(0, site.WaitLoadPage(20));
                Assert.Equal(-1, site.Fx_SettleOrder(reqInfo));
                Assert.Equal(-1, site.Fx_SettleAllOrder(0));
                site.Fx_Browser.Dispose();
            });
        }

        [Fact]
        public void SymbolIdMatchesWithOrWithoutSlash()
        {
            CFxSiteAbstract site = LoadSite("Calnonex");
            // The lookup accepts both spellings. "EUR/USD" is index 8, "USDJPY" finds index 0
            // (USD/JPY), and an unknown pair gives -1.
            Assert.Equal(8, site.getSymbolID("EUR/USD"));
            Assert.Equal(0, site.getSymbolID("USDJPY"));
            Assert.Equal(-1, site.getSymbolID("XXX/JPY"));
        }

        [Fact]
        public void SbiFxLotUnitIsPerPair()
        {
            CFxSiteAbstract site = LoadSite("SbiFx");
            // The lot unit is looked up by symbol index, so it can differ from one pair to
            // another.
            Assert.Equal(10000, site.getCurrencyLotUnit(site.getSymbolID("USD/JPY")));
            Assert.Equal(100000, site.getCurrencyLotUnit(site.getSymbolID("HKD/JPY")));
            Assert.Equal(100000, site.getCurrencyLotUnit(site.getSymbolID("MXN/JPY")));
        }

        [Fact]
        public void RoundOffRemovesFloatingErrorAndRoundsHalfAway()
        {
            CFxSiteAbstract site = LoadSite("Yjfx");
            // 150.12 - 150.00 is not exactly 0.12 in binary floating point, so the product misses
            // 360 by a tiny amount, and RoundOff must return exactly 360. In the next line, -0.125
            // rounds away from zero to -0.13 at two decimals.
            Assert.Equal(360, site.RoundOff((150.12 - 150.00) * 3 * 1000));
            Assert.Equal(-0.13, site.RoundOff(-0.125));
        }
    }
}
