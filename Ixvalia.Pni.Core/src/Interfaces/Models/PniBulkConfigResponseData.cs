/*
 * Response for a bulk configuration on one device, keyed by MAC address. Each tuple pairs an
 * operation with its status and a text, alongside the updated scan data and a flag for
 * intermediate responses.
 */
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Model;
using System;
using System.Collections.Generic;

namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class PniBulkConfigResponseData : BaseModel
    {
        #region Public Properties

        public string DeviceMacAddress { get; set; }

        public List<Tuple<Operations, OperationStatus, string>> ConfigurationResponseList { get; set; }

        public DeviceScanData UpdatedDeviceData { get; set; }

        public bool IsIntermediateResponse { get; set; }

        #endregion
    }
}
