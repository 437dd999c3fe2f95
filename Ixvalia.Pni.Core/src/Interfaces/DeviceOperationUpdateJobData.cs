/*
 * Job data wrapping a single device operation, with an empty job name and no client context; an
 * empty identifier makes the base class generate a GUID.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public class DeviceOperationUpdateJobData : JobData
    {
        #region Public Fields

        #endregion

        #region Constructor

        public DeviceOperationUpdateJobData(DeviceOperation operation, string identifier = "") : base(string.Empty, null, identifier)
        {
            OperationData = operation;
        }

        #endregion

        #region Public Properties

        public DeviceOperation OperationData { get; }

        #endregion

    }
}
