using System;
using System.Windows.Forms;

// The tests drive internal request classes (CBTRequest, CMQTTRequest, ...).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("PRIRIRO.Tests")]

namespace PRIRIRO
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            // The menu reads FULL_VERSION and ADVANCED_MODE once when it is built, so the licence
            // is checked before the main window exists.
            CVersion.checkFullVersion();

            CIPC ipc = new CIPC();
            CWorker worker = new CWorker(ipc);
            worker.Start();
            Application.Run(new Form1(worker));

            worker.Stop();
            while (!worker.Stopped())
            {
                Module1.Sleep(10u);
            }
        }
    }
}
