namespace SignalMock
{
    partial class SpeedOrder
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblTitle = new System.Windows.Forms.Label();
            this.cmbPair = new System.Windows.Forms.ComboBox();
            this.lblLotsCaption = new System.Windows.Forms.Label();
            this.nudLots = new System.Windows.Forms.NumericUpDown();
            this.lblBid = new System.Windows.Forms.Label();
            this.lblAsk = new System.Windows.Forms.Label();
            this.btnSell = new System.Windows.Forms.Button();
            this.btnBuy = new System.Windows.Forms.Button();
            this.lblSellLots = new System.Windows.Forms.Label();
            this.lblBuyLots = new System.Windows.Forms.Label();
            this.lblSellProfit = new System.Windows.Forms.Label();
            this.lblBuyProfit = new System.Windows.Forms.Label();
            this.btnSettleSell = new System.Windows.Forms.Button();
            this.btnSettleBuy = new System.Windows.Forms.Button();
            this.btnSettleAll = new System.Windows.Forms.Button();
            this.lblMarginRatio = new System.Windows.Forms.Label();
            this.lblBalance = new System.Windows.Forms.Label();
            this.btnRefresh = new System.Windows.Forms.Button();
            this.btnLogout = new System.Windows.Forms.Button();
            this.lblStatus = new System.Windows.Forms.Label();
            this.btnMinimize = new MetroFramework.Controls.MetroButton();
            this.btnClose = new MetroFramework.Controls.MetroButton();
            this.tmrUpdate = new System.Windows.Forms.Timer(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.nudLots)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.BackColor = System.Drawing.Color.Transparent;
            this.lblTitle.Location = new System.Drawing.Point(10, 8);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(225, 15);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "";
            // 
            // cmbPair
            // 
            this.cmbPair.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPair.Location = new System.Drawing.Point(10, 32);
            this.cmbPair.Name = "cmbPair";
            this.cmbPair.Size = new System.Drawing.Size(110, 21);
            this.cmbPair.TabIndex = 1;
            this.cmbPair.SelectedIndexChanged += new System.EventHandler(this.cmbPair_SelectedIndexChanged);
            // 
            // lblLotsCaption
            // 
            this.lblLotsCaption.BackColor = System.Drawing.Color.Transparent;
            this.lblLotsCaption.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblLotsCaption.Location = new System.Drawing.Point(140, 35);
            this.lblLotsCaption.Name = "lblLotsCaption";
            this.lblLotsCaption.Size = new System.Drawing.Size(70, 18);
            this.lblLotsCaption.TabIndex = 2;
            this.lblLotsCaption.Text = "ロット数";
            // 
            // nudLots
            // 
            this.nudLots.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudLots.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
            this.nudLots.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudLots.Location = new System.Drawing.Point(212, 32);
            this.nudLots.Name = "nudLots";
            this.nudLots.Size = new System.Drawing.Size(70, 20);
            this.nudLots.TabIndex = 3;
            // 
            // lblBid
            // 
            this.lblBid.BackColor = System.Drawing.Color.Transparent;
            this.lblBid.Font = new System.Drawing.Font("Verdana", 14F, System.Drawing.FontStyle.Bold);
            this.lblBid.ForeColor = System.Drawing.Color.FromArgb(0, 70, 170);
            this.lblBid.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblBid.Location = new System.Drawing.Point(10, 62);
            this.lblBid.Name = "lblBid";
            this.lblBid.Size = new System.Drawing.Size(130, 26);
            this.lblBid.TabIndex = 4;
            this.lblBid.Text = "0";
            // 
            // lblAsk
            // 
            this.lblAsk.BackColor = System.Drawing.Color.Transparent;
            this.lblAsk.Font = new System.Drawing.Font("Verdana", 14F, System.Drawing.FontStyle.Bold);
            this.lblAsk.ForeColor = System.Drawing.Color.FromArgb(190, 0, 0);
            this.lblAsk.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblAsk.Location = new System.Drawing.Point(152, 62);
            this.lblAsk.Name = "lblAsk";
            this.lblAsk.Size = new System.Drawing.Size(130, 26);
            this.lblAsk.TabIndex = 5;
            this.lblAsk.Text = "0";
            // 
            // btnSell
            // 
            this.btnSell.BackColor = System.Drawing.Color.FromArgb(0, 70, 170);
            this.btnSell.ForeColor = System.Drawing.Color.White;
            this.btnSell.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnSell.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold);
            this.btnSell.Location = new System.Drawing.Point(10, 90);
            this.btnSell.Name = "btnSell";
            this.btnSell.Size = new System.Drawing.Size(130, 34);
            this.btnSell.TabIndex = 6;
            this.btnSell.Text = "売";
            this.btnSell.Click += new System.EventHandler(this.btnSell_Click);
            // 
            // btnBuy
            // 
            this.btnBuy.BackColor = System.Drawing.Color.FromArgb(190, 0, 0);
            this.btnBuy.ForeColor = System.Drawing.Color.White;
            this.btnBuy.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnBuy.Font = new System.Drawing.Font("Meiryo UI", 12F, System.Drawing.FontStyle.Bold);
            this.btnBuy.Location = new System.Drawing.Point(152, 90);
            this.btnBuy.Name = "btnBuy";
            this.btnBuy.Size = new System.Drawing.Size(130, 34);
            this.btnBuy.TabIndex = 7;
            this.btnBuy.Text = "買";
            this.btnBuy.Click += new System.EventHandler(this.btnBuy_Click);
            // 
            // lblSellLots
            // 
            this.lblSellLots.BackColor = System.Drawing.Color.Transparent;
            this.lblSellLots.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblSellLots.Location = new System.Drawing.Point(10, 132);
            this.lblSellLots.Name = "lblSellLots";
            this.lblSellLots.Size = new System.Drawing.Size(130, 18);
            this.lblSellLots.TabIndex = 8;
            this.lblSellLots.Text = "売 0 ロット";
            // 
            // lblBuyLots
            // 
            this.lblBuyLots.BackColor = System.Drawing.Color.Transparent;
            this.lblBuyLots.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblBuyLots.Location = new System.Drawing.Point(152, 132);
            this.lblBuyLots.Name = "lblBuyLots";
            this.lblBuyLots.Size = new System.Drawing.Size(130, 18);
            this.lblBuyLots.TabIndex = 9;
            this.lblBuyLots.Text = "買 0 ロット";
            // 
            // lblSellProfit
            // 
            this.lblSellProfit.BackColor = System.Drawing.Color.Transparent;
            this.lblSellProfit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblSellProfit.Location = new System.Drawing.Point(10, 149);
            this.lblSellProfit.Name = "lblSellProfit";
            this.lblSellProfit.Size = new System.Drawing.Size(130, 18);
            this.lblSellProfit.TabIndex = 10;
            this.lblSellProfit.Text = "損益 0 円";
            // 
            // lblBuyProfit
            // 
            this.lblBuyProfit.BackColor = System.Drawing.Color.Transparent;
            this.lblBuyProfit.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblBuyProfit.Location = new System.Drawing.Point(152, 149);
            this.lblBuyProfit.Name = "lblBuyProfit";
            this.lblBuyProfit.Size = new System.Drawing.Size(130, 18);
            this.lblBuyProfit.TabIndex = 11;
            this.lblBuyProfit.Text = "損益 0 円";
            // 
            // btnSettleSell
            // 
            this.btnSettleSell.UseVisualStyleBackColor = true;
            this.btnSettleSell.Location = new System.Drawing.Point(10, 168);
            this.btnSettleSell.Name = "btnSettleSell";
            this.btnSettleSell.Size = new System.Drawing.Size(130, 26);
            this.btnSettleSell.TabIndex = 12;
            this.btnSettleSell.Text = "売決済";
            this.btnSettleSell.Click += new System.EventHandler(this.btnSettleSell_Click);
            // 
            // btnSettleBuy
            // 
            this.btnSettleBuy.UseVisualStyleBackColor = true;
            this.btnSettleBuy.Location = new System.Drawing.Point(152, 168);
            this.btnSettleBuy.Name = "btnSettleBuy";
            this.btnSettleBuy.Size = new System.Drawing.Size(130, 26);
            this.btnSettleBuy.TabIndex = 13;
            this.btnSettleBuy.Text = "買決済";
            this.btnSettleBuy.Click += new System.EventHandler(this.btnSettleBuy_Click);
            // 
            // btnSettleAll
            // 
            this.btnSettleAll.UseVisualStyleBackColor = true;
            this.btnSettleAll.Location = new System.Drawing.Point(10, 200);
            this.btnSettleAll.Name = "btnSettleAll";
            this.btnSettleAll.Size = new System.Drawing.Size(272, 26);
            this.btnSettleAll.TabIndex = 14;
            this.btnSettleAll.Text = "全決済";
            this.btnSettleAll.Click += new System.EventHandler(this.btnSettleAll_Click);
            // 
            // lblMarginRatio
            // 
            this.lblMarginRatio.BackColor = System.Drawing.Color.Transparent;
            this.lblMarginRatio.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblMarginRatio.Location = new System.Drawing.Point(10, 234);
            this.lblMarginRatio.Name = "lblMarginRatio";
            this.lblMarginRatio.Size = new System.Drawing.Size(130, 18);
            this.lblMarginRatio.TabIndex = 15;
            this.lblMarginRatio.Text = "維持率 0.00 %";
            // 
            // lblBalance
            // 
            this.lblBalance.BackColor = System.Drawing.Color.Transparent;
            this.lblBalance.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblBalance.Location = new System.Drawing.Point(152, 234);
            this.lblBalance.Name = "lblBalance";
            this.lblBalance.Size = new System.Drawing.Size(130, 18);
            this.lblBalance.TabIndex = 16;
            this.lblBalance.Text = "残高 0 円";
            // 
            // btnRefresh
            // 
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Location = new System.Drawing.Point(10, 256);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(80, 26);
            this.btnRefresh.TabIndex = 17;
            this.btnRefresh.Text = "更新";
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // btnLogout
            // 
            this.btnLogout.UseVisualStyleBackColor = true;
            this.btnLogout.Location = new System.Drawing.Point(202, 256);
            this.btnLogout.Name = "btnLogout";
            this.btnLogout.Size = new System.Drawing.Size(80, 26);
            this.btnLogout.TabIndex = 18;
            this.btnLogout.Text = "ログアウト";
            this.btnLogout.Click += new System.EventHandler(this.btnLogout_Click);
            // 
            // lblStatus
            // 
            this.lblStatus.BackColor = System.Drawing.Color.Transparent;
            this.lblStatus.Location = new System.Drawing.Point(10, 290);
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Size = new System.Drawing.Size(272, 35);
            this.lblStatus.TabIndex = 19;
            this.lblStatus.Text = "";
            // 
            // btnMinimize
            // 
            this.btnMinimize.BackColor = System.Drawing.Color.Transparent;
            this.btnMinimize.BackgroundImage = global::SignalMock3.Properties.Resources.order_minimize_default;
            this.btnMinimize.BackImageDefault = global::SignalMock3.Properties.Resources.order_minimize_default;
            this.btnMinimize.BackImageDown = global::SignalMock3.Properties.Resources.order_minimize_down;
            this.btnMinimize.BackImageOver = global::SignalMock3.Properties.Resources.order_minimize_over;
            this.btnMinimize.Location = new System.Drawing.Point(248, 5);
            this.btnMinimize.Name = "btnMinimize";
            this.btnMinimize.Size = new System.Drawing.Size(21, 20);
            this.btnMinimize.TabIndex = 51;
            this.btnMinimize.TabStop = false;
            this.btnMinimize.UseSelectable = true;
            this.btnMinimize.Click += new System.EventHandler(this.btnMinimize_Click);
            // 
            // btnClose
            // 
            this.btnClose.BackColor = System.Drawing.Color.Transparent;
            this.btnClose.BackgroundImage = global::SignalMock3.Properties.Resources.order_close_default;
            this.btnClose.BackImageDefault = global::SignalMock3.Properties.Resources.order_close_default;
            this.btnClose.BackImageDown = global::SignalMock3.Properties.Resources.order_close_down;
            this.btnClose.BackImageOver = global::SignalMock3.Properties.Resources.order_close_over;
            this.btnClose.Location = new System.Drawing.Point(269, 5);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(21, 20);
            this.btnClose.TabIndex = 50;
            this.btnClose.TabStop = false;
            this.btnClose.UseSelectable = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // tmrUpdate
            // 
            this.tmrUpdate.Interval = 500;
            this.tmrUpdate.Tick += new System.EventHandler(this.tmrUpdate_Tick);
            // 
            // SpeedOrder
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 325);
            this.ControlBox = false;
            this.Controls.Add(this.btnMinimize);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.cmbPair);
            this.Controls.Add(this.lblLotsCaption);
            this.Controls.Add(this.nudLots);
            this.Controls.Add(this.lblBid);
            this.Controls.Add(this.lblAsk);
            this.Controls.Add(this.btnSell);
            this.Controls.Add(this.btnBuy);
            this.Controls.Add(this.lblSellLots);
            this.Controls.Add(this.lblBuyLots);
            this.Controls.Add(this.lblSellProfit);
            this.Controls.Add(this.lblBuyProfit);
            this.Controls.Add(this.btnSettleSell);
            this.Controls.Add(this.btnSettleBuy);
            this.Controls.Add(this.btnSettleAll);
            this.Controls.Add(this.lblMarginRatio);
            this.Controls.Add(this.lblBalance);
            this.Controls.Add(this.btnRefresh);
            this.Controls.Add(this.btnLogout);
            this.Controls.Add(this.lblStatus);
            this.DisplayHeader = false;
            this.GradientBackground = true;
            this.GradientFirst = System.Drawing.Color.White;
            this.GradientSecond = System.Drawing.Color.Silver;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpeedOrder";
            this.Padding = new System.Windows.Forms.Padding(20, 30, 20, 20);
            this.ShadowType = MetroFramework.Forms.MetroFormShadowType.AeroShadow;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Style = MetroFramework.MetroColorStyle.Green;
            this.Text = "スピード注文";
            this.Theme = MetroFramework.MetroThemeStyle.Dark;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SpeedOrder_FormClosed);
            this.Load += new System.EventHandler(this.SpeedOrder_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudLots)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        public System.Windows.Forms.Label lblTitle;
        public System.Windows.Forms.ComboBox cmbPair;
        public System.Windows.Forms.Label lblLotsCaption;
        public System.Windows.Forms.NumericUpDown nudLots;
        public System.Windows.Forms.Label lblBid;
        public System.Windows.Forms.Label lblAsk;
        public System.Windows.Forms.Button btnSell;
        public System.Windows.Forms.Button btnBuy;
        public System.Windows.Forms.Label lblSellLots;
        public System.Windows.Forms.Label lblBuyLots;
        public System.Windows.Forms.Label lblSellProfit;
        public System.Windows.Forms.Label lblBuyProfit;
        public System.Windows.Forms.Button btnSettleSell;
        public System.Windows.Forms.Button btnSettleBuy;
        public System.Windows.Forms.Button btnSettleAll;
        public System.Windows.Forms.Label lblMarginRatio;
        public System.Windows.Forms.Label lblBalance;
        public System.Windows.Forms.Button btnRefresh;
        public System.Windows.Forms.Button btnLogout;
        public System.Windows.Forms.Label lblStatus;
        public MetroFramework.Controls.MetroButton btnMinimize;
        public MetroFramework.Controls.MetroButton btnClose;
        private System.Windows.Forms.Timer tmrUpdate;
    }
}
