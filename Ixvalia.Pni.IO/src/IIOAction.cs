using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// One protocol-specific action for an OS type. It turns action data into an Operation.
    /// </summary>
    public interface IIOAction
    {
        /// <summary>
        /// Gets the protocol type.
        /// </summary>
        IOProtocolType ProtocolType { get; }

        /// <summary>
        /// Gets the OS type.
        /// </summary>
        OSType OSType { get; }

        /// <summary>
        /// Gets the action type.
        /// </summary>
        IOActionType ActionType { get; }

        /// <summary>
        /// Gets the action name.
        /// </summary>
        IOActionName ActionName { get; }

        /// <summary>
        /// Gets the operation.
        /// </summary>
        /// <param name="data">The ioactiondata.</param>
        /// <returns>The operation</returns>
        Operation GetOperationData(IIOActionData data);
    }
}
