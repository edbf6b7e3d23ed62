namespace SignalMock3
{
    partial class FrmSetting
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
            this.chkAppendSpeedOrder = new MetroFramework.Controls.MetroCheckBox();
            this.chkShowBrowser = new MetroFramework.Controls.MetroCheckBox();
            this.btnOK = new MetroFramework.Controls.MetroButton();
            this.btnCancel = new MetroFramework.Controls.MetroButton();
            this.SuspendLayout();
            // 
            // chkAppendSpeedOrder
            // 
            this.chkAppendSpeedOrder.AutoSize = true;
            this.chkAppendSpeedOrder.BackColor = System.Drawing.Color.Transparent;
            this.chkAppendSpeedOrder.FontSize = MetroFramework.MetroCheckBoxSize.Medium;
            this.chkAppendSpeedOrder.Location = new System.Drawing.Point(30, 65);
            this.chkAppendSpeedOrder.Name = "chkAppendSpeedOrder";
            this.chkAppendSpeedOrder.Size = new System.Drawing.Size(230, 19);
            this.chkAppendSpeedOrder.TabIndex = 0;
            this.chkAppendSpeedOrder.Text = "通貨ペア毎に注文画面を追加する";
            this.chkAppendSpeedOrder.UseCustomBackColor = true;
            this.chkAppendSpeedOrder.UseSelectable = true;
            // 
            // chkShowBrowser
            // 
            this.chkShowBrowser.AutoSize = true;
            this.chkShowBrowser.BackColor = System.Drawing.Color.Transparent;
            this.chkShowBrowser.FontSize = MetroFramework.MetroCheckBoxSize.Medium;
            this.chkShowBrowser.Location = new System.Drawing.Point(30, 95);
            this.chkShowBrowser.Name = "chkShowBrowser";
            this.chkShowBrowser.Size = new System.Drawing.Size(180, 19);
            this.chkShowBrowser.TabIndex = 1;
            this.chkShowBrowser.Text = "ブラウザ画面を表示する";
            this.chkShowBrowser.UseCustomBackColor = true;
            this.chkShowBrowser.UseSelectable = true;
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(80, 135);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(80, 25);
            this.btnOK.Style = MetroFramework.MetroColorStyle.Green;
            this.btnOK.TabIndex = 2;
            this.btnOK.Text = "OK";
            this.btnOK.UseSelectable = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(180, 135);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 25);
            this.btnCancel.Style = MetroFramework.MetroColorStyle.Green;
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "キャンセル";
            this.btnCancel.UseSelectable = true;
            // 
            // FrmSetting
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(340, 180);
            this.Controls.Add(this.chkAppendSpeedOrder);
            this.Controls.Add(this.chkShowBrowser);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.GradientBackground = true;
            this.GradientFirst = System.Drawing.Color.White;
            this.GradientSecond = System.Drawing.Color.Silver;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmSetting";
            this.ShadowType = MetroFramework.Forms.MetroFormShadowType.Flat;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Style = MetroFramework.MetroColorStyle.Green;
            this.Text = "設定";
            this.Load += new System.EventHandler(this.FrmSetting_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private MetroFramework.Controls.MetroCheckBox chkAppendSpeedOrder;
        private MetroFramework.Controls.MetroCheckBox chkShowBrowser;
        private MetroFramework.Controls.MetroButton btnOK;
        private MetroFramework.Controls.MetroButton btnCancel;
    }
}
