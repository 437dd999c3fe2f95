/*
 * One operation to run on a device. Its type, name, configuration payload and identifier are fixed
 * at construction, while its state can change and also timestamps the run.
 */
using System;

namespace Ixvalia.Pni.Core.Interfaces
{
    public class DeviceOperation
    {
        #region Constructor

        public DeviceOperation(IDevice device, DeviceOperationType operationType, DeviceOperationName operationName,
            DeviceConfiguration configurationData, string operationIdentifier)
        {
            OperationType = operationType;
            OperationName = operationName;
            Device = device;
            Data = configurationData;
            _State = DeviceOperationState.NotStarted;
            Status = DeviceOperationSubState.None;
            OperationIdentifier = operationIdentifier;
        }

        #endregion

        #region Private Fields

        private DeviceOperationState _State;
        #endregion

        #region Public Properties

        public string OperationIdentifier { get; }

        public IDevice Device { get; }

        public DeviceOperationName OperationName { get; }

        public DeviceOperationType OperationType { get; }

        public DeviceOperationState State
        {
            get => _State;
            // Setting InProgress records StartTime and setting Completed records EndTime, both in
            // local time. Other states only change the stored value, and setting InProgress again
            // restarts the clock.
            set
            {
                if (value.Equals(DeviceOperationState.InProgress))
                {
                    StartTime = DateTime.Now;
                }
                else if (value.Equals(DeviceOperationState.Completed))
                {
                    EndTime = DateTime.Now;
                }

                _State = value;
            }
        }

        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }

        /// <summary>
        /// Meaningful only after the state has passed through InProgress and then Completed; before
        /// that, one or both times hold DateTime's default value.
        /// </summary>
        public TimeSpan TotalExecutionTime => EndTime - StartTime;

        public DeviceOperationSubState Status { get; set; }

        public DeviceConfiguration Data { get; }

        #endregion
    }
}
