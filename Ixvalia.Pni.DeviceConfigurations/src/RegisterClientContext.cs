using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.DeviceConfigurations
{
    /// <summary>
    /// Message to register client context.
    /// </summary>
    internal class RegisterClientContext : BaseMessage
    {
        /// <summary>
        /// Constructs instance of the class <see cref="RegisterClientContext"/>.
        /// </summary>
        /// <param name="operationsIdentifier">Operation identifier one of Set, Get etc.</param>
        /// <param name="clientContext">Client context.</param>
        /// <param name="totalConfigurations">Total number of configurations.</param>
        /// <param name="additionalIdentifier">Additional identifier to client current operation, for ex : ClientId + OperationIdentifier + additionalIdentifier.</param>
        public RegisterClientContext(string operationsIdentifier, IClientContext clientContext, int totalConfigurations, string additionalIdentifier)
        {
            // These values are set only here, since the properties are get-only, so the message
            // cannot change after it is created.
            OperationIdentifier = operationsIdentifier;
            ClientContext = clientContext;
            TotalNumberOfConfigurations = totalConfigurations;
            // The additional identifier separates runs of the same operation for one client, as in
            // ClientId + OperationIdentifier + additionalIdentifier.
            AdditionalIdentifier = additionalIdentifier;
        }

        /// <summary>
        /// Gets operation identifier set at the time of construction of the instance.
        /// </summary>
        public string OperationIdentifier { get; }

        /// <summary>
        /// Gets additional operation identifier.
        /// </summary>
        public string AdditionalIdentifier { get; }

        /// <summary>
        /// Gets context set at the time of construction of the instance.
        /// </summary>
        public IClientContext ClientContext { get; }

        /// <summary>
        /// Gets number of configurations.
        /// </summary>
        public int TotalNumberOfConfigurations { get; }
    }
}
