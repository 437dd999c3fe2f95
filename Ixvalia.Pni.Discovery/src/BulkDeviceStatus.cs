/*
 * Its values are numbered from 0 in declaration order, so NotStarted is the default.
 */
namespace Ixvalia.Pni.Discovery
{
    public enum BulkDeviceStatus
    {
        NotStarted,
        Identifying,
        Setting,
        Validating,
        Success,
        NotSupportedOperation
    }
}
