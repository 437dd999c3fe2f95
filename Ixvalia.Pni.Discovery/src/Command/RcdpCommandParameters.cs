/*
 * Bundles a control command, its sub-commands, the interface, the protocol version, the operation
 * code and the target device into one read-only object.
 */
using System.Collections.Generic;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;

namespace Ixvalia.Pni.Discovery.Command
{
    public class RcdpCommandParameters
    {
        /// <summary>
        /// The constructor stores each argument unchecked, and null is accepted. The subCommand
        /// parameter is a list stored by reference, so the properties are get-only but the list
        /// they hold can still be changed.
        /// </summary>
        public RcdpCommandParameters(RcdpControlCommand command, List<RcdpControlSubCommand> subCommand,
            IScanInterface scanInterface, RcdpProtocolVersion protocolVersion, RcdpOperationCode operationCode,
            IRcdpDevice rcdpDevice)
        {
            Command = command;
            SubCommands = subCommand;
            ScanInterface = scanInterface;
            OperationCode = operationCode;
            RcdpDevice = rcdpDevice;
            ProtocolVersion = protocolVersion;
        }

        public RcdpControlCommand Command { get; }
        public List<RcdpControlSubCommand> SubCommands { get; }
        public IScanInterface ScanInterface { get; }
        public IRcdpDevice RcdpDevice { get; }
        public RcdpOperationCode OperationCode { get; }
        public RcdpProtocolVersion ProtocolVersion { get; }
    }
}
