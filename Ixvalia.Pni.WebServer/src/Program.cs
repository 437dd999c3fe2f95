/*
 * Runs the web host. It first reads an optional port from the first argument and hooks
 * process-wide exception events so they are logged through the shared logger facade. It then
 * builds a Kestrel host that listens on localhost only, over HTTPS, with a certificate read from
 * an assembly resource. After the build and before Run blocks, it copies the logger and
 * configuration-status service out of the container into static holders.
 */
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Security.Cryptography.X509Certificates;

namespace Ixvalia.Pni.WebServer
{
    public class Program
    {
        #region Property

        /// <summary>
        /// This is the default port when the first argument is absent or not numeric. Startup reads
        /// ApplicationPort to build its CORS origin, so ParseArgs must run before the host is
        /// built.
        /// </summary>
        static int _ApplicationPort = 54321;
        /// <summary>
        /// Gets or sets the application port.
        /// </summary>
        /// <value>The application port.</value>
        public static int ApplicationPort { get { return _ApplicationPort; } set {  _ApplicationPort = value; } }
        #endregion

        #region Public-Functions

        /// <summary>
        /// Defines the entry point of the application.
        /// </summary>
        /// <param name="args">The arguments.</param>
        public static void Main(string[] args)
        {
            // This must come first so the port is set before Kestrel and Startup read it.
            ParseArgs(args);
            AppDomain.CurrentDomain.UnhandledException += ServerDomain_UnhandledException;
            // First-chance events fire for every thrown exception, including caught ones, so they
            // are logged only at verbose level.
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceException;

            var webHost = new WebHostBuilder()
                 .UseKestrel((options) => 
                 {
                     options.ListenLocalhost(_ApplicationPort, listenOptions =>
                     {
                         // Kestrel calls this when it sets up the endpoint, so a missing or
                         // unreadable resource fails host startup here.
                         var certificate = LoadCertificate();
                         listenOptions.UseHttps(certificate);
                     });
                     // Idle connections stay open for a year: TimeSpan.MaxValue overflows Kestrel's
                     // HTTP/2 timeout, which then drops new connections at the next heartbeat.
                     options.Limits.KeepAliveTimeout = TimeSpan.FromDays(365);
                 })
                 .UseContentRoot(Directory.GetCurrentDirectory())
                 .UseStartup<Startup>()
                 .Build();

            // The handlers above log through the facade, so it is filled before the host runs.
            ServicesFacade.LoggerService = webHost.Services.GetService(typeof(ILoggerService)) as ILoggerService;
            // The static holder is filled from the container, so code that reads it gets the same
            // singleton that DI hands out.
            ServiceUtilities.ConfigurationsStatusService = webHost.Services.GetService(typeof(IDeviceConfigruationsStatusService)) as IDeviceConfigruationsStatusService;
            webHost.Run();
        }

        private static X509Certificate2 LoadCertificate()
        {
            Assembly assembly = typeof(Startup).GetTypeInfo().Assembly;
            // The resource lookup is scoped to the assembly holding Startup, with the given base
            // namespace under which "ssl/server.pfx" is resolved.
            var embeddedProvider = new Microsoft.Extensions.FileProviders.EmbeddedFileProvider(assembly, "Ixvalia.Pni.WebServer");
            var fileInfo = embeddedProvider.GetFileInfo("ssl/server.pfx");

            using (var stream = fileInfo.CreateReadStream())
            {
                byte[] buffer;
                // The resource stream is buffered into memory because this X509Certificate2
                // constructor takes a byte array.
                using (MemoryStream ms = new MemoryStream())
                {
                    stream.CopyTo(ms);
                    buffer = ms.ToArray();
                }

                return new X509Certificate2(buffer, string.Empty);
            }
        }

        #endregion

        #region Private-Functions

        /// <summary>
        /// Parses the arguments.
        /// </summary>
        /// <param name="args">The arguments.</param>
        private static void ParseArgs(string[] args)
        {
            // Null or empty arguments leave the default port unchanged.
            if (args == null || args.Length == 0) return;
            // A non-numeric first argument keeps the default port.
            if (int.TryParse(args[0], out var port)) _ApplicationPort = port;
        }
        #endregion

        #region Event-Handler
        private static void CurrentDomain_FirstChanceException(object sender, FirstChanceExceptionEventArgs e)
        {
            // Each null-conditional step lets this run before the facade is set or without a
            // logger, in which case nothing is logged.
            var event_Log = ServicesFacade.LoggerService?.EventLogger?.ForScenario(LogScenario.Server);
            event_Log?.VerboseEvent(LogScenarioEvent.Server, "Internal Exception occurred : {Exception}", e?.Exception);
        }
        private static void ServerDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var event_Log = ServicesFacade.LoggerService?.EventLogger?.ForScenario(LogScenario.Server);
            event_Log?.FatalEvent(LogScenarioEvent.Server, "Application crashed with exception : {Exception}", e?.ExceptionObject);
        }
        #endregion
    }
}
