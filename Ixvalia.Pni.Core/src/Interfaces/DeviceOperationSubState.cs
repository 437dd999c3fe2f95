/*
 * Outcome detail for a device operation, defaulting to None, which is 0.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public enum DeviceOperationSubState
    {
        None,
        Success,
        Failed,
        Aborted,
        DeviceError
    }
}
