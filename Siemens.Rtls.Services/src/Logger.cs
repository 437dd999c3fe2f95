/*
 * Hands out one shared Logger and builds logging services from a JSON settings file beside the
 * running assembly. Callers take the instance from GetLogger, then call LoggerConfiguration to get
 * an ILoggerService.
 */
using Microsoft.Extensions.Configuration;
using Ixvalia.Pni.Logger;
using System.IO;
using System.Reflection;

namespace Siemens.Rtls.Services
{
    public sealed class Logger
    {
        private static readonly object _LockObj = new object();
        private Logger() { }

        // Variables
        private static Logger _Logger;

        // Properties
        public IConfigurationSection LoggingLevel { get; private set; }

        public static Logger GetLogger
        {
            get
            {
                // Locking around the null check keeps concurrent first calls from creating two
                // instances.
                lock (_LockObj)
                {
                    if (_Logger == null)
                    {
                        _Logger = new Logger();
                    }

                    return _Logger;
                }
            }
        }

        /// <summary>
        /// This method is used to initialize the logger instance.
        /// </summary>
        public ILoggerService LoggerConfiguration()
        {
            string fileName = string.Empty;
            // Uses the assembly's folder, not the working directory; each call rereads the file
            // and returns a new service.
            string configFilePath = Directory.GetParent(Assembly.GetExecutingAssembly().Location).ToString();
            fileName = Path.Combine(configFilePath, "serilogSettingsProd.json");

            IConfigurationBuilder _builder = new ConfigurationBuilder().AddJsonFile(fileName);
            return new LoggerService(_builder.Build());
        }
    }
}
