/*
 * Job data for a device configuration run. It is named after a fixed actor string and carries the
 * client context and the list of operations to run for each device.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.Core.Interfaces
{
    public class DeviceConfigurationsJobData : JobData
    {
        #region Public Fields

        public const string JobActor = "DeviceConfigurationsJobActor";


        #endregion

        #region Constructor

        public DeviceConfigurationsJobData(IClientContext clientContext,
            IDictionary<IDevice, IList<DeviceOperation>> deviceOperations) : base(JobActor, clientContext)
        {
            DeviceOperationsData = deviceOperations;
        }

        #endregion

        #region Public Properties

        public IDictionary<IDevice, IList<DeviceOperation>> DeviceOperationsData { get; }

        #endregion


    }
}
