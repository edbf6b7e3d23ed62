/*
 * Sets up WinForms rendering and runs the message loop with FrmLogin as the main form, so closing
 * that form ends the application.
 */
using System;
using System.Windows.Forms;

namespace SignalMock3
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmLogin());
        }
    }
}
