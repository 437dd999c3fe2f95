/*
 * Immutable message that names the target actor and the command, plus an optional parameter name
 * and value.
 */
using Akka.Actor;

namespace Siemens.Rtls.Configuration
{
    public class RTLSCommand
    {
        /// <summary>
        /// In ExecuteCommand, the first instance points at the device actor and the instance
        /// actually sent points at the Aggregator.
        /// </summary>
        public IActorRef Parent { get; private set; }
        public InternalCommands DeviceCommands { get; private set; }
        public string ParameterName { get; private set; }
        public object Value { get; private set; }

        public RTLSCommand(IActorRef Parent, InternalCommands DeviceCommands, string parameterName = "", object value = null)
        {
            this.Parent = Parent;
            this.DeviceCommands = DeviceCommands;
            this.ParameterName = parameterName;
            this.Value = value;
        }
    }
}
