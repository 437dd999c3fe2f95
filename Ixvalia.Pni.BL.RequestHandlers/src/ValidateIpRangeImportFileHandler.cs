/*
 * Validates a file of IP ranges chosen by the client for a Layer 3 scan. The file path comes from
 * the request payload. When the path is present, IPRangeValidatorUtility checks the file and
 * returns validation data. The result is logged and then sent back, with the third argument false
 * in every case.
 */
using MediatR;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Utilities;
using System.Runtime;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    public class ValidateIpRangeImportFileHandler : RequestHandler<ValidateIpRangeImportFileRequest>
    {
        private EventLogger _Log;

        public ValidateIpRangeImportFileHandler(ILoggerService loggerService)
        {
            _Log = loggerService?.EventLogger?.ForClass<ValidateIpRangeImportFileHandler>()
                .ForScenario(LogScenario.Web)
                .ForSession(string.Empty);
        }

        protected override void Handle(ValidateIpRangeImportFileRequest request)
        {
            var appSettingIpRangeFilePath = request.Data.ToModel<AppSettingIpRangeFilePath>();

            AppSettingIpRangeValidationData ipRangeValidationData = null;
            // A missing payload or empty path skips validation and leaves ipRangeValidationData
            // null; the null result is still logged and sent.
            if (appSettingIpRangeFilePath != null && !string.IsNullOrEmpty(appSettingIpRangeFilePath.FilePath))
            {
                ipRangeValidationData = IPRangeValidatorUtility.ValidateIpRange(appSettingIpRangeFilePath.FilePath);
            }

            LogIpRangesValidationFileResult(ipRangeValidationData, appSettingIpRangeFilePath);

            // On the skipped path ipRangeValidationData reaches ToTransferObjectData as null.
            request.ClientContext.NotifyData(ipRangeValidationData.ToTransferObjectData(), 100, false);
        }

        /// <summary>
        /// A null result produces one warning. Otherwise up to three separate entries are written,
        /// since the checks are independent: data read, invalid file, and valid ranges.
        /// </summary>
        private void LogIpRangesValidationFileResult(AppSettingIpRangeValidationData ipRangeValidationData, AppSettingIpRangeFilePath appSettingIpRangeFilePath)
        {
            if (ipRangeValidationData == null)
            {
                _Log?
                    .WarningEvent(LogScenarioEvent.IPv4ListImportFile, "No or invalid IP Range specified for Layer3 Scan");
            }
            else
            {
                if (ipRangeValidationData.FileHasData)
                {
                    _Log?
                        .InfoEvent(LogScenarioEvent.IPv4ListImportFile,"Read data from Specified File {FileName}",
                            appSettingIpRangeFilePath?.FilePath);
                }
                if (!ipRangeValidationData.IsValidFile)
                {
                    _Log?
                        .WarningEvent(LogScenarioEvent.IPv4ListImportFile,"Invalid file for Layer3 Scan");
                }
                if (ipRangeValidationData.IsValid)
                {
                    _Log?
                        .InfoEvent(LogScenarioEvent.IPv4ListImportFile, "validated successfully for Layer3 Scan");
                }
            }
        }
    }
}
