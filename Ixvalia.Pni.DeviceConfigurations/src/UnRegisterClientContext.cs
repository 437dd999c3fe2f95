using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.DeviceConfigurations
{
    /// <summary>
    /// Message to UnRegister client context.
    /// </summary>
    public class UnRegisterClientContext : BaseMessage
    {
        /// <summary>
        /// Constructs instance of the class <see cref="UnRegisterClientContext"/>.
        /// </summary>
        /// <param name="operationIdentifier">Operation identifier.</param>
        public UnRegisterClientContext(string operationIdentifier)
        {
            // The identifier should match the one given when the client context was registered so
            // the right context is removed.
            OperationIdentifier = operationIdentifier;
        }

        /// <summary>
        /// Gets operation identifier set at the time of construction of the instance.
        /// </summary>
        public string OperationIdentifier { get; }
    }
}
