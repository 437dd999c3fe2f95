/*
 * Immutable descriptor that links an operating system, device family, operation type and operation
 * name to the Type of the class that implements the operation; nothing here creates instances of
 * that type.
 */
using System;

namespace Ixvalia.Pni.Core.Interfaces
{
    public class DeviceOperationMetaInfo
    {
        #region Constructor

        /// <summary>
        /// Stores every argument as given; a null class type is accepted.
        /// </summary>
        public DeviceOperationMetaInfo(DeviceOperatingSystem operatingSystem, DeviceFamily family,
            DeviceOperationType operationType, DeviceOperationName operationName, Type operationClassType)
        {
            OperatingSystem = operatingSystem;
            Family = family;
            OperationType = operationType;
            OperationName = operationName;
            OperationClassType = operationClassType;
        }

        #endregion

        #region Public Properties

        public DeviceOperatingSystem OperatingSystem { get; }
        public DeviceFamily Family { get; }
        public DeviceOperationType OperationType { get; }
        public DeviceOperationName OperationName { get; }
        public Type OperationClassType { get; }
        #endregion
    }
}
