/*
 * Loads the licence configuration before any window exists; if loading throws, an error box is
 * shown and Main returns without opening the main form.
 */
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace Licensing
{
    internal static class Startup
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            // Both settings must come before the first window, so they precede the error box and
            // the main form.
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                LicenseClient.LoadConfig();
            }
            catch (Exception)
            {
                MessageBox.Show(Resources.StringTable.GetString0(), Resources.StringTable.GetString1(), 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Application.Run(new PrivaVio.MainForm());
        }
    }
}
