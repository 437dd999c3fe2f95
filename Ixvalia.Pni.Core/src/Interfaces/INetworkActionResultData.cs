/*
 * Result of a network action for one device within an operations run, with error text available on
 * request.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public interface INetworkActionResultData
    {
        string OperationsIdentifier { get; }

        string DeviceIdentifier { get; }

        NetworkActionStatus Status { get; }

        string GetErrorInformation();
    }
}
