/*
 * Turns metadata tokens into static request and service lists when the type is first used, then
 * lets startup code register services and MediatR handlers from assemblies loaded out of the
 * metadata directory. The static field initializers fetch the token lists and the directory path,
 * and the static constructor then deserializes them into RequestObjectsList and
 * ServiceObjectsList, keeping the first entry per key. AddDynamicServices loads each service's
 * interface and implementation assemblies and registers the pair with its stated lifetime.
 * AddMediatRToServiceCollection gathers the distinct handler assemblies and passes them to
 * MediatR. Every DLL path is built by combining _metaPath with a name from an entry, and any load
 * failure is rethrown as a plain Exception with the original message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using MediatR;
using Ixvalia.Pni.Utilities;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixvalia.Core.DynamicLoader
{
    public static class RequestsAndServicesExtension
    {
        #region Private Data Members

        /// <summary>
        /// Passed by ref to the metadata reads below, so whatever they leave in it becomes the base
        /// directory for all later assembly loads.
        /// </summary>
        private static string _metaPath = string.Empty;
        /// <summary>
        /// Static field initializers run in declaration order before the static constructor body,
        /// so both token lists already exist when the constructor deserializes them.
        /// </summary>
        private static readonly List<JToken> _requestTokenCollection = DynamicLoaderUtil.GetTheRequestTokensFromMeta(ref _metaPath);
        private static readonly List<JToken> _servicesTokenCollection = DynamicLoaderUtil.GetTheServiceTokensFromMeta(ref _metaPath);

        #endregion


        /// <summary>
        /// This is the constructor to initialize requests and services list metdata
        /// </summary>
        static RequestsAndServicesExtension()
        {
            InitializeRequestObjectList();
            InitializeServiceObjectList();
        }

        #region Public Methods
        /// <summary>
        /// Filled once by the static constructor; because the setters are public, a list assigned
        /// later is what subsequent registration calls read.
        /// </summary>
        public static List<RequestFormat> RequestObjectsList { get; set; }
        public static List<ServicesFormat> ServiceObjectsList { get; set; }

        /// <summary>
        /// This is an extension method to add dynamic services based on dynamic.meta file
        /// </summary>
        /// <param name="services">Service collection</param>
        public static void AddDynamicServices(this IServiceCollection services)
        {
            foreach (var ServiceInstance in ServiceObjectsList)
            {
                try
                {
                    // The implementation object is created only to obtain its runtime type, so
                    // that type needs a constructor Activator can call with no arguments; the
                    // container builds its own instances from the registered type.
                    var ImplementationInstance = Activator.CreateInstance(
                        AssemblyLoadContext.Default
                        .LoadFromAssemblyPath(Path.Combine(_metaPath, ServiceInstance.ImplementationTypeDll))
                        .GetType(ServiceInstance.ImplementationType)
                    );
                    // The service type is resolved by name from a separately loaded assembly, so
                    // the interface and its implementation may live in different DLLs.
                    Assembly assembly = AssemblyLoadContext.Default
                        .LoadFromAssemblyPath(Path.Combine(_metaPath, ServiceInstance.ServiceTypeDll));

                    switch (ServiceInstance.Lifetime)
                    {
                        case ServiceLifeTime.Singleton:
                            services.AddSingleton(assembly.GetType(ServiceInstance.ServiceType), ImplementationInstance!.GetType()!);
                            break;
                        case ServiceLifeTime.Scoped:
                            services.AddScoped(assembly.GetType(ServiceInstance.ServiceType), ImplementationInstance!.GetType()!);
                            break;
                        case ServiceLifeTime.Transient:
                            services.AddTransient(assembly.GetType(ServiceInstance.ServiceType), ImplementationInstance!.GetType()!);
                            break;
                        default:
                            // Thrown inside the try, so it reaches the caller through the catch
                            // below with the same message.
                            throw new Exception("Undefined service lifetime!");
                    }
                }
                catch (Exception ex)
                {
                    // Rethrown as a plain Exception carrying only the message; the first failing
                    // entry ends the loop, and entries before it stay registered.
                    throw new Exception(ex.Message);
                }
            }
        }

        /// <summary>
        /// This is the extension method to Add MediatR handler to service collection
        /// </summary>
        /// <param name="services">Service collection</param>
        public static void AddMediatRToServiceCollection(this IServiceCollection services)
        {
            var handlerAssemblyList = GetRequestHandlerAssemblies();
            // With no request entries, MediatR is not registered at all.
            if (handlerAssemblyList.Count > 0)
            {
                services.AddMediatR(handlerAssemblyList.ToArray());
            }
        }

        /// <summary>
        /// This is a private method to provide a collection of assemblies containing IRequestHandler
        /// </summary>
        private static List<Assembly> GetRequestHandlerAssemblies()
        {
            var assemblies = new List<Assembly>();
            foreach (var Instance in RequestObjectsList)
            {
                try
                {
                    var assembly = AssemblyLoadContext.Default
                        .LoadFromAssemblyPath(Path.Combine(_metaPath, Instance.RequestHandlerDll));

                    // Example: three entries where two name the same handler DLL and resolve to
                    // the same Assembly yield two assemblies, so MediatR scans each one once.
                    if (!assemblies.Contains(assembly))
                    {
                        assemblies.Add(assembly);
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception(ex.Message);
                }
            }
            return assemblies;
        }

        /// <summary>
        /// Used to initialize service object meta data
        /// </summary>
        private static void InitializeServiceObjectList()
        {
            ServiceObjectsList = new List<ServicesFormat>();
            foreach (var ServiceToken in _servicesTokenCollection)
            {
                foreach (ServicesFormat service in JsonConvert.DeserializeObject<List<ServicesFormat>>(ServiceToken.ToString()))
                {
                    // The first entry per ServiceType wins across all tokens, compared
                    // case-sensitively under the current culture; two tokens declaring the same
                    // ServiceType keep only the one read first.
                    if (!ServiceObjectsList.Any(s => s.ServiceType.Equals(service.ServiceType, StringComparison.CurrentCulture)))
                    {
                        ServiceObjectsList.Add(service);
                    }
                }
            }
        }

        /// <summary>
        /// Used to initialize Request or Handler meta data
        /// </summary>
        private static void InitializeRequestObjectList()
        {
            RequestObjectsList = new List<RequestFormat>();
            foreach (var RequestToken in _requestTokenCollection)
            {
                foreach (RequestFormat request in JsonConvert.DeserializeObject<List<RequestFormat>>(RequestToken.ToString()))
                {
                    // Same first-wins rule as the service list, keyed on RequestKey.
                    if (!RequestObjectsList.Any(s => s.RequestKey.Equals(request.RequestKey, StringComparison.CurrentCulture)))
                    {
                        RequestObjectsList.Add(request);
                    }
                }
            }
        }
        #endregion
    }
}
