/*
 * An about dialog that, once the designer layout is built, fills its version label from the
 * application's product version when it loads.
 */
using MetroFramework.Forms;
using System;
using System.Windows.Forms;

namespace SignalMock3
{
    public partial class FrmAboutUs : MetroForm
    {
        public FrmAboutUs()
        {
            InitializeComponent();
        }

        private void FrmAboutUs_Load(object sender, EventArgs e)
        {
            lblVersion.Text = "バージョン " + Application.ProductVersion;
        }
    }
}
