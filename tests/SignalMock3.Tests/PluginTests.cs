using System.IO;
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
            Assembly dll = Assembly.LoadFile(Path.Combine(Application.StartupPath, strName + ".dll"));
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
        }

        [Fact]
        public void SymbolIdMatchesWithOrWithoutSlash()
        {
            CFxSiteAbstract site = LoadSite("Calnonex");
            Assert.Equal(8, site.getSymbolID("EUR/USD"));
            Assert.Equal(0, site.getSymbolID("USDJPY"));
            Assert.Equal(-1, site.getSymbolID("XXX/JPY"));
        }

        [Fact]
        public void SbiFxLotUnitIsPerPair()
        {
            CFxSiteAbstract site = LoadSite("SbiFx");
            Assert.Equal(10000, site.getCurrencyLotUnit(site.getSymbolID("USD/JPY")));
            Assert.Equal(100000, site.getCurrencyLotUnit(site.getSymbolID("HKD/JPY")));
            Assert.Equal(100000, site.getCurrencyLotUnit(site.getSymbolID("MXN/JPY")));
        }

        [Fact]
        public void RoundOffRemovesFloatingErrorAndRoundsHalfAway()
        {
            CFxSiteAbstract site = LoadSite("Yjfx");
            Assert.Equal(360, site.RoundOff((150.12 - 150.00) * 3 * 1000));
            Assert.Equal(-0.13, site.RoundOff(-0.125));
        }
    }
}
