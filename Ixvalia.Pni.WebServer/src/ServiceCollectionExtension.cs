/*
 * Registers each service and implementation pair from ServicesContainer as a singleton. Then it
 * registers IClientContext as scoped, so each scope gets its own ClientContext and its own
 * connection binding.
 */
using Microsoft.Extensions.DependencyInjection;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.RequestProcessor;

namespace Ixvalia.Pni.WebServer
{
    public static class ServiceCollectionExtension
    {
        public static void AddServerServices(this IServiceCollection services)
        {
            var serviceTypes = ServicesContainer.GetApplicationServices();
            foreach (var infoType in serviceTypes)
            {
                services.AddSingleton(infoType.Item1, infoType.Item2);
            }
            
            services.AddScoped(typeof(IClientContext), typeof(ClientContext));
        }
    }
}
