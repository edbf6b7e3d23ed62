/*
 * Defines the kinds of order request and one queued request, bundling its kind, a pair index,
 * request details and the form it came from.
 */
using CFxSite;

namespace SignalMock
{
    public enum E_ORDERTYPE
    {
        ORDER_CREATE,
        ORDER_SETTLE,
        ORDER_SETTLEALL
    }

    /// <summary>
    /// FrmWebBrowserの注文待ち行列の一件。npairIndexは全決済の通貨ペア、その他は-1。
    /// </summary>
    public struct T_ORDERQUEUE
    {
        public E_ORDERTYPE orderType;
        public int npairIndex;
        public ORDER_INFO reqInfo;
        public SpeedOrder pOrderForm;
    }
}
