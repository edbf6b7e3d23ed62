/*
 * A themed message box that shows either a single OK button or a Yes/No pair, and reports the
 * button that closed it through DialogResult.
 */
using MetroFramework.Forms;
using System.Windows.Forms;

namespace SignalMock3
{
    public partial class FrmMsgBox : MetroForm
    {
        public FrmMsgBox(string sText, string sTitle, MessageBoxButtons DlgButtons)
        {
            InitializeComponent();
            this.Text = sTitle;
            lblMessage.Text = sText;
            // OKのみか、はい/いいえ
            bool bYesNo = (DlgButtons == MessageBoxButtons.YesNo);
            // Any value other than YesNo, OKCancel included, falls back to the lone OK button.
            btnOK.Visible = !bYesNo;
            btnYes.Visible = bYesNo;
            btnNo.Visible = bYesNo;
            // Enter and Escape map to Yes and No, or both to OK when only OK is shown.
            this.AcceptButton = bYesNo ? btnYes : btnOK;
            this.CancelButton = bYesNo ? btnNo : btnOK;
        }

        private void btnResult_Click(object sender, System.EventArgs e)
        {
            // モードレスで表示された時もボタンで閉じる
            this.DialogResult = ((Button)sender).DialogResult;
            this.Close();
        }
    }
}
