/*
 * A settings dialog that shows two CGlobalVar flags as check boxes and writes them back as 1 or 0
 * only when OK is pressed, so Cancel leaves them as they were.
 */
using MetroFramework.Forms;
using System;
using System.Windows.Forms;

namespace SignalMock3
{
    public partial class FrmSetting : MetroForm
    {
        public FrmSetting()
        {
            InitializeComponent();
        }

        private void FrmSetting_Load(object sender, EventArgs e)
        {
            // Any stored value other than 1 shows as unchecked.
            chkAppendSpeedOrder.Checked = (CGlobalVar.m_nAppendSpeedOrder == 1);
            chkShowBrowser.Checked = (CGlobalVar.m_nShowBrowser == 1);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            CGlobalVar.m_nAppendSpeedOrder = chkAppendSpeedOrder.Checked ? 1 : 0;
            CGlobalVar.m_nShowBrowser = chkShowBrowser.Checked ? 1 : 0;
            this.DialogResult = DialogResult.OK;
        }
    }
}
