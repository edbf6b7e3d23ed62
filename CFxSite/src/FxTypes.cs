/*
 * Enums and plain data carriers passed between the site classes and the order screens. Positions,
 * orders and account figures all travel as these public fields.
 */
using System;

namespace CFxSite
{
    public enum LOGIN_RESULT
    {
        LOGIN_RESULT_SUCCESS,
        LOGIN_RESULT_UNSUPPORTED,
        LOGIN_RESULT_INCORRECT_LOGIN_INFO,
        LOGIN_RESULT_REPLY_INDEFINITE,
        LOGIN_RESULT_NO_REPLY,
        LOGIN_RESULT_MAINTAINED,
        LOGIN_RESULT_OTHERWINDOW,
        LOGIN_RESULT_CAN_NOT_LOGIN,
        LOGIN_RESULT_ALREADY,           // このブラウザは既にログイン済み
        LOGIN_RESULT_TIMEOUT,           // ページの読み込みが時間切れ
        LOGIN_RESULT_OTHER_ERROR        // その他の失敗
    }

    public enum LOGOUT_RESULT
    {
        LOGOUT_USERFORBIDDEN = -1
    }

    public enum E_FXERROR
    {
        S_ERR_SUCCESS = 0
    }

    public enum SELL_BUY_KIND
    {
        SELL_BUY_KIND_SELL,
        SELL_BUY_KIND_BUY
    }

    /// <summary>
    /// This is a struct, so each item read from Fx_PositionList is a copy. A side counts in
    /// GetPositionProfit only when its amount is above 0.
    /// </summary>
    public struct POSITION_INFO
    {
        public string symbol;
        public SELL_BUY_KIND kind;
        /// <summary>
        /// Parsed with double.Parse when profits are computed, so it must hold a plain number.
        /// </summary>
        public string rate;             // 約定価格
        public double buy_amount;       // 買いロット数
        public double sell_amount;      // 売りロット数
        public double swap;
        public string time;
        public string order_number;
        public double realized_rate;
        public string profit;
        public double realized_profit;
    }

    public class ORDER_INFO
    {
        /// <summary>
        /// Index into the site's SITECURRENCY list, kept alongside the pair name in symbol.
        /// </summary>
        public int symbolID;
        public string symbol;
        public SELL_BUY_KIND kind;
        public double lots;
        public double[] dblCurLots = new double[2];   // [0]:売りポジションのロット, [1]:買いポジションのロット (売り決済は[1]を、買い決済は[0]を閉じる)
    }

    /// <summary>
    /// Account figures. The order screen shows balance formatted as whole yen.
    /// </summary>
    public struct SITE_PROPERTY
    {
        public double balance;
        public double equity;
        public double margin_used;
        public double margin_ratio;
        public double allprofit;
        public double leverage;
        public DateTime updatetime;
    }

    public struct T_RATE
    {
        public string sPairName;
        public string sBid;
        public string sAsk;
    }
}
