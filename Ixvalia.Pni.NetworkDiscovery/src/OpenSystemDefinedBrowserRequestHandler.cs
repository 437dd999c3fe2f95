/*
 * Opens one web management page per changed device in the system's default browser. Each URL is
 * built from the stored protocol and port settings, and falls back to https and 443 when a setting
 * is null.
 */
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Interfaces.Services;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Converters;
using MediatR;

namespace Ixvalia.Pni.NetworkDiscovery
{
    public class OpenSystemDefinedBrowserRequestHandler : RequestHandler<OpenSystemDefinedBrowserRequest>
    {
        private const string _defaultWbmProtocol = "https";
        private const int _defaultWbmPort = 443;

        /// <summary>
        /// Source of the stored protocol and port, read once per request.
        /// </summary>
        private readonly IAppSettingManagement _SettingManagement;

        private ILoggerService _Logger;

        public OpenSystemDefinedBrowserRequestHandler(IAppSettingManagement appSetting, ILoggerService logger)
        {
            _SettingManagement = appSetting;
            _Logger = logger;
        }

        // Handle the request and return an empty message
        protected override void Handle(OpenSystemDefinedBrowserRequest request)
        {
            _Logger.Info($"Inside the open system defined browser request handler");
            PniDeviceConfigurationData deviceConfigurationData = ModelConverter.ToModel<PniDeviceConfigurationData>(request.Data);
            
            PniAppSetting appSetting = new PniAppSetting();
            // Settings are looked up under the key "admin" and written into the instance passed by
            // reference, so a fresh object is created first.
            _SettingManagement.GetAppSettings("admin", ref appSetting);

            var selectedProtocol = appSetting.WbmProtocol ?? _defaultWbmProtocol;
            var selectedPort = appSetting.WbmPort ?? _defaultWbmPort;
            foreach (DeviceScanData deviceInfo in deviceConfigurationData.ChangedDeviceList)
            {
                var url = $"{selectedProtocol}://{deviceInfo.IpAddress}:{selectedPort}";
                _Logger.Debug("The URL is {@url}", new object[] { url });
                SystemUtility.OpenDocumentWithSystemDefault(url);
            }


        }
    }
}
