/*
 * Starts the WinForms app: installs exception handlers, builds a generic host whose logging goes
 * to the ETW event log at Information and above, shares that logger with Helper, and runs the
 * AddRemove form until it closes. Caught and unhandled exceptions all end in WriteException, which
 * writes to the console and also to the logger once one exists.
 */
using Elderen.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using System.Windows.Forms;

namespace SyraTec
{
    public class Program
    {
        public static ILogger Logger { get; private set; }

        [STAThread]
        private static void Main()
        {
            Console.WriteLine("Starting.");
            try
            {
                // Handlers are attached before the host is built so that failures during startup
                // are still reported.
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                Console.WriteLine("Added exception handling.");

                var hostBuilder = Host.CreateApplicationBuilder();
                BuildDefaultLogging(hostBuilder);
                var app = hostBuilder.Build();
                Logger = app.Services.GetRequiredService<ILogger<Program>>();
                // Helper's static methods log through this property, so it has to be set before
                // the form can call them.
                Helper.Logger = Logger;

                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Console.WriteLine("Starting UI");

                Application.Run(new AddRemove(Logger));
                Console.WriteLine("Finished Running");

            }
            catch (Exception ex)
            {
                WriteException(ex);
            }
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            WriteException(new Exception($"Unhandled: {e.ExceptionObject}"));
        }

        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            WriteException(e.Exception);
        }

        private static void WriteException(Exception ex)
        {
            try
            {
                Console.WriteLine("Exception: " + ex.ToString());
                // Logger is still null if the failure happened before the host was built, and then
                // only the console line is written.
                Logger?.LogError(ex, "Exception in Desktop Agent Add/Remove Programs");
            }
            catch
            {
                // None we can do here, nothing as good as being able to log it to a place.
            }
        }

        private static void BuildDefaultLogging(HostApplicationBuilder hostBuilder)
        {
            hostBuilder.Logging.ClearProviders().SetMinimumLevel(LogLevel.Information)
            .AddEtwEventLog();
        }
    }
}
