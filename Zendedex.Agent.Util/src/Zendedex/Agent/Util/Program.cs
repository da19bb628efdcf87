using System;
using System.Windows.Forms;

namespace Zendedex.Agent.Util
{
    static class Program
    {
        /// <summary>
        /// Opens the Agent Utility window; the window sets up the agent environment itself.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new UtilWindow());
        }
    }
}
