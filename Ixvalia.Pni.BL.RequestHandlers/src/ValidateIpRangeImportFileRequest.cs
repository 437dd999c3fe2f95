using System;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;

namespace Ixvalia.Pni.BL.RequestHandlers
{
    /// <summary>
    ///     Validates Ip Range Import File
    /// </summary>
    public class ValidateIpRangeImportFileRequest : ApiBaseRequest
    {
        /// <summary>
        /// </summary>
        public ValidateIpRangeImportFileRequest(){}
    }

    /// <summary>
    ///     ApplicationSettingIP Range FilePath
    /// </summary>
    public class AppSettingIpRangeFilePath : BaseModel
    {
        /// <summary>
        /// </summary>
        public string FilePath { get; set; }
    }
}
