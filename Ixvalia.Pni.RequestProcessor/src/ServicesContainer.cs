/*
 * Lists the application's services as (interface, class) pairs, one pair per service and 25 in
 * all, built as a new list on each call.
 */
using System;
using System.Collections.Generic;
using Ixvalia.Pni.BL.Services;
using Ixvalia.Pni.BL.Services.PunycodeConversionServices;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.DeviceConfigurations;
using Ixvalia.Pni.DeviceInformationModel;
using Ixvalia.Pni.Discovery;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.HttpServer;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.FirmwareManagement;
using Ixvalia.Pni.JobExecutionSystem;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Persistence;
using Ixvalia.Pni.Rtls.Interfaces;
using Ixvalia.Pni.Rtls.Service;
using Ixvalia.Pni.TftpServer;

namespace Ixvalia.Pni.RequestProcessor
{
    public static class ServicesContainer
    {
        public static IList<(Type, Type)> GetApplicationServices()
        {
            // The first element of each pair is the interface and the second a class for it; for
            // example, ITokenManager maps to JwtTokenManager. Each constructor parameter of the
            // types in this project (ILicenseManager, ILoggerService, IGateKeeper and
            // IRequestActionRouter) appears here as a first element. Removing one of those pairs
            // leaves a class here with a constructor argument that no pair supplies.
            var serviceTypeList = new List<(Type, Type)>
            {
                (typeof(IRequestProcessor), typeof(RequestProcessor)),
                (typeof(IRequestHandlersManager), typeof(RequestHandlersManager)),
                (typeof(IRequestActionRouter), typeof(RequestActionRouter)),
                (typeof(ITokenManager), typeof(JwtTokenManager)),
                (typeof(IClientAuthorizer), typeof(ClientAuthorizer)),
                (typeof(ILicenseManager), typeof(LicenseManager)),
                (typeof(IDeviceCredentialService), typeof(DeviceCredentialService)),
                (typeof(IIOService), typeof(IOService)),
                (typeof(IGateKeeper), typeof(PniGateKeeper)),
                (typeof(INetworkDiscovery), typeof(Discovery.NetworkDiscovery)),
                (typeof(IAppPersistence), typeof(ApplicationPersistence)),
                (typeof(IProjectPersistence), typeof(ProjectPersistence)),
                (typeof(IUserManagement), typeof(UserManagementService)),
                (typeof(IAppSettingManagement), typeof(AppSettingManagementService)),
                (typeof(ILoggerService), typeof(LoggerService)),
                (typeof(IApplicationPreRequisitesService), typeof(ApplicationPreRequisitesService)),
                (typeof(IPunycodeConvertService), typeof(PunycodeConversionService)),
                (typeof(IFirmwareParsingManagement), typeof(FirmwareFileParsingService)),
                (typeof(IJobExecutionSystem), typeof(JobExecutionSystem.JobExecutionSystem)),
                (typeof(IDeviceInformationModelService), typeof(DeviceInformationModelService)),
                (typeof(IDeviceConfigruationsStatusService), typeof(DeviceConfigruationsStatusService)),
                (typeof(IActorSystemManager), typeof(ActorSystemManager)),
                (typeof(IListenServer), typeof(ListenServer)),
                (typeof(IRtlsConfigService), typeof(RtlsConfigService)),
                (typeof(IRunServer), typeof(RunServer))
            };
            // Each call returns a separate list, so a caller can add or remove pairs without
            // affecting other callers.
            return serviceTypeList;
        }
    }
}
