/*
 * Builds a table once, at construction, from each request key to a request object. Each object's
 * type is loaded by reflection from an assembly file in the same directory as this assembly, and
 * objects are looked up by key afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Core.DynamicLoader;

namespace Ixvalia.Pni.RequestProcessor
{
    public class RequestActionRouter:IRequestActionRouter
    {
        #region Members
        private EventLogger _Log;
        #endregion

        #region Constructors

        public RequestActionRouter(ILoggerService logger)
        {
            _Log = logger?.EventLogger.ForClass<RequestActionRouter>().ForScenario(LogScenario.ServiceStartup);
            ActionRoutes = new Dictionary<string, IRequestBase>();
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            foreach (var requestFormat in RequestsAndServicesExtension.RequestObjectsList)
            {
                try
                {
                    // Each entry names a DLL and a type within it. The type needs a public
                    // parameterless constructor and must implement IRequestBase; otherwise
                    // creation or the cast throws and construction stops.
                    var requestObject = (IRequestBase)Activator.CreateInstance(AssemblyLoadContext.Default
                        .LoadFromAssemblyPath(Path.Combine(path, requestFormat.RequestTypeDll))
                        .GetType(requestFormat.RequestType));
                    ActionRoutes.Add(requestFormat.RequestKey, requestObject);
                    _Log?.VerboseEvent(LogScenarioEvent.LoadingRequestProcessing, "{Assembly}", new object[] { requestFormat.RequestTypeDll });
                }
                catch (Exception e)
                {
                    _Log?.FatalEvent(LogScenarioEvent.LoadingRequestProcessingFailed, "{Assembly}",
                        new object[] {requestFormat.RequestTypeDll});

                    // A duplicate RequestKey also lands here, since Dictionary.Add throws on it.
                    // Only the message of the caught exception is carried on.
                    throw new Exception(e.Message);
                }                
            }
        }
        #endregion

        #region Public Methods and Properties

        public Dictionary<string, IRequestBase> ActionRoutes { get; private set; }

        public IRequestBase GetActionRequest(string requestKey)
        {
            // Throws InvalidOperationException when no route has the key. The dictionary is
            // scanned entry by entry rather than indexed.
            return ActionRoutes.First(x => requestKey.Equals(x.Key)).Value;
        }

        #endregion
    }
}
