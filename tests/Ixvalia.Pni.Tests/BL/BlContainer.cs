using System;
using System.Collections.Generic;
using System.Linq;
using Ixvalia.Pni.BL.RequestHandlers;
using Ixvalia.Pni.BL.Services;
using Ixvalia.Pni.BL.Services.PunycodeConversionServices;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Persistence;
using Ixvalia.Pni.Rtls.Interfaces;
using Ixvalia.Pni.Rtls.Service;
using MediatR;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Ixvalia.Pni.Tests.BL
{
    /// <summary>
    /// The program's registration (030 ServiceCollectionExtension over 026 ServicesContainer: every service a
    /// singleton, IClientContext scoped, AddMediatR over the handler assembly) for the services the BL
    /// handlers use, until 026 joins the test build; then ServicesContainer.GetApplicationServices() replaces
    /// the list below.
    /// </summary>
    public static class BlContainer
    {
        public static ServiceProvider Build()
        {
            var services = new ServiceCollection();
            var serviceTypes = new List<(Type, Type)>
            {
                (typeof(IAppPersistence), typeof(ApplicationPersistence)),
                (typeof(IProjectPersistence), typeof(ProjectPersistence)),
                (typeof(IUserManagement), typeof(UserManagementService)),
                (typeof(IAppSettingManagement), typeof(AppSettingManagementService)),
                (typeof(ILoggerService), typeof(LoggerService)),
                (typeof(IApplicationPreRequisitesService), typeof(ApplicationPreRequisitesService)),
                (typeof(IPunycodeConvertService), typeof(PunycodeConversionService)),
                (typeof(IDeviceCredentialService), typeof(DeviceCredentialService)),
                (typeof(IIOService), typeof(IOService)),
                (typeof(INetworkDiscovery), typeof(Ixvalia.Pni.Discovery.NetworkDiscovery)),
                (typeof(IRtlsConfigService), typeof(RtlsConfigService)),
            };
            foreach (var (service, implementation) in serviceTypes)
                services.AddSingleton(service, implementation);
            services.AddSingleton<IConfiguration>(new ConfigurationBuilder().Build());
            services.AddScoped<IClientContext, RecordingClientContext>();
            services.AddMediatR(typeof(GetSystemLanguageRequest).Assembly);
            return services.BuildServiceProvider();
        }

        /// <summary>Sends the job's request as RequestProcessor does and returns what the client got.</summary>
        public static List<(JToken Data, bool HasStatus)> Send<T>(this IServiceProvider provider, object data = null,
            string userName = "admin") where T : ApiBaseRequest, new()
        {
            using var scope = provider.CreateScope();
            var context = (RecordingClientContext)scope.ServiceProvider.GetRequiredService<IClientContext>();
            context.UserData = new PniUser { UserName = userName };
            var request = new T { ClientContext = context, Data = new TransferData { Value = JsonConvert.SerializeObject(data) } };
            scope.ServiceProvider.GetRequiredService<IMediator>().Send((IRequest<Unit>)request).GetAwaiter().GetResult();
            return context.Sent.Select(s => (JToken.Parse(s.Data), s.HasStatus)).ToList();
        }

        public static string Code(this JToken status) => (string)status["Messages"][0]["Code"];
    }

    public class RecordingClientContext : IClientContext
    {
        public List<(string Data, bool HasStatus)> Sent { get; } = new List<(string, bool)>();
        public string OperationsIdentifier => "test";
        public IList<string> Meta { get; } = new List<string>();
        public PniUser UserData { get; set; }
        public void Initialize(string connectionIdentifier, RequestTransferObject request, PniUser userData = null) => UserData = userData;
        public void NotifyData(string data, int progress = 100, bool hasStatus = false) => Sent.Add((data, hasStatus));
        public void Dispose() { }
    }
}
