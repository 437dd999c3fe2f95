/*
 * Turns an RCDP command, one or more subcommands and a loose object array into an IPacketBuilder.
 * Each Execute overload switches on the command and builds an RcdpCommandParameters through a
 * Parse method, which picks the operation code. It then hands that to
 * PacketBuilder.BuildRcdpPacket. All Parse methods share ParseParameters, which takes the scan
 * interface from the first array element and an optional IRcdpDevice from the second. Commands a
 * given overload does not handle return null instead of throwing.
 */
using System.Collections.Generic;
using Ixvalia.Pni.Discovery;
using Ixvalia.Pni.Discovery.Command;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.Discovery
{
    public class RcdpCommandRouter
    {
        /// <summary>
        /// Re-read from LoggerUtils.Logger at the start of the single-subcommand Execute. The list
        /// overload neither refreshes nor uses it, and every use is null-conditional.
        /// </summary>
        private ILoggerService _Logger;

        /// <summary>
        /// Handles Identify, Get and Set for one subcommand and logs each. A CommandException from
        /// ParseParameters propagates to the caller.
        /// </summary>
        public IPacketBuilder Execute(RcdpControlCommand command, RcdpControlSubCommand subCommand, params object[] parameters)
        {
            _Logger = LoggerUtils.Logger;
            switch (command)
            {
                case RcdpControlCommand.Identify:
                    _Logger?.Info("RCDP identify in progress");
                    RcdpCommandParameters rcdpIdentifyArguments = ParseRcdpIdentifyParameters(command, subCommand, parameters);
                    _Logger?.Debug("Arguments for RCDP identify packet is {@arguments}", new object[] { rcdpIdentifyArguments });

                    IPacketBuilder rcdpPacketBuilder = PacketBuilder.BuildRcdpPacket(rcdpIdentifyArguments);

                    return rcdpPacketBuilder;
                case RcdpControlCommand.Get:
                    _Logger?.Info("RCDP get in progress");
                    // The single subcommand is wrapped in a list because the Get parser is shared
                    // with the list overload.
                    RcdpCommandParameters rcdpGetArguments = ParseRcdpGetParameters(command, new List<RcdpControlSubCommand> { subCommand }, parameters);
                    _Logger?.Debug("Arguments for RCDP get packet is {@arguments}", new object[] { rcdpGetArguments });

                    IPacketBuilder rcdpGetRequestPacketBuilder = PacketBuilder.BuildRcdpPacket(rcdpGetArguments);

                    return rcdpGetRequestPacketBuilder;
                case RcdpControlCommand.Set:
                    _Logger?.Info("RCDP set in progress");
                    // For any subcommand other than IPParameter this parser yields null, and that
                    // null is what reaches BuildRcdpPacket.
                    RcdpCommandParameters rcdpSetArguments = ParseRcdpSetParameters(command, subCommand, parameters);
                    _Logger?.Debug("Arguments for RCDP set packet is {@arguments}", new object[] { rcdpSetArguments });

                    IPacketBuilder rcdpSetRequestPacketBuilder = PacketBuilder.BuildRcdpPacket(rcdpSetArguments);

                    return rcdpSetRequestPacketBuilder;
            }

            return null;
        }

        /// <summary>
        /// Sends several subcommands in one packet. Only Get and Set are handled, so Identify
        /// returns null here, and nothing is logged.
        /// </summary>
        public IPacketBuilder Execute(RcdpControlCommand command,
            List<RcdpControlSubCommand> subCommands, params object[] parameters)
        {
                switch (command)
                {
                    case RcdpControlCommand.Get:
                        IPacketBuilder rcdpGetPacketBuilder = PacketBuilder.BuildRcdpPacket(ParseRcdpGetParameters(command, subCommands, parameters));
                        return rcdpGetPacketBuilder;
                    case RcdpControlCommand.Set:
                        IPacketBuilder rcdpSetRequestPacketBuilder = PacketBuilder.BuildRcdpPacket(ParseRcdpSetParameters(command, subCommands, parameters));
                        return rcdpSetRequestPacketBuilder;
                }

                return null;
        }

        private RcdpCommandParameters ParseRcdpSetParameters(RcdpControlCommand command, RcdpControlSubCommand subCommand,
            params object[] parameters)
        {
            var devices = ParseParameters(parameters);
            RcdpCommandParameters rcdpCommandParameters = null;
            if (subCommand == RcdpControlSubCommand.IPParameter)
                rcdpCommandParameters = new RcdpCommandParameters(command, new List<RcdpControlSubCommand>() { subCommand }, devices.Item1, RcdpProtocolVersion.V1, RcdpOperationCode.Set, devices.Item2);
            return rcdpCommandParameters;
        }


        /// <summary>
        /// Unlike the single-subcommand version, this accepts any subcommands and always builds Set
        /// parameters.
        /// </summary>
        private RcdpCommandParameters ParseRcdpSetParameters(RcdpControlCommand command, List<RcdpControlSubCommand> subCommands, params object[] parameters)
        {
            var devices = ParseParameters(parameters);
            return new RcdpCommandParameters(command, subCommands, devices.Item1, RcdpProtocolVersion.V1, RcdpOperationCode.Set, devices.Item2);
        }

        /// <summary>
        /// Builds the arguments of a scan (RcdpOperationCode.Discovery) or of an SNMP get.
        /// </summary>
        private RcdpCommandParameters ParseRcdpGetParameters(RcdpControlCommand command, List<RcdpControlSubCommand> subCommands, params object[] parameters)
        {
            // For example, [Scan] gives Discovery and [IPParameter] gives Get. Scan anywhere in
            // the list switches the whole request to Discovery.
            var devices = ParseParameters(parameters);
            return new RcdpCommandParameters(command, subCommands, devices.Item1, RcdpProtocolVersion.V1,
                subCommands.Contains(RcdpControlSubCommand.Scan) ? RcdpOperationCode.Discovery : RcdpOperationCode.Get, devices.Item2);
        }

        private RcdpCommandParameters ParseRcdpIdentifyParameters(
            RcdpControlCommand command, RcdpControlSubCommand subCommand, params object[] parameters)
        {
            var devices = ParseParameters(parameters);
            RcdpCommandParameters rcdpCommandParameters = null;
            // Maps Identify to Get, Help to Set and Identify6 to RcdpIdentify6. Any other
            // subcommand leaves the result null.
            switch (subCommand)
            {
                case RcdpControlSubCommand.Identify:
                    rcdpCommandParameters = new RcdpCommandParameters(command, new List<RcdpControlSubCommand>() { subCommand },
                        devices.Item1, RcdpProtocolVersion.V1, RcdpOperationCode.Get, devices.Item2);
                    break;
                case RcdpControlSubCommand.Help:
                    rcdpCommandParameters = new RcdpCommandParameters(command, new List<RcdpControlSubCommand>() { subCommand },
                        devices.Item1, RcdpProtocolVersion.V1, RcdpOperationCode.Set, devices.Item2);
                    break;
                case RcdpControlSubCommand.Identify6:
                    rcdpCommandParameters = new RcdpCommandParameters(command, new List<RcdpControlSubCommand>() { subCommand },
                        devices.Item1, RcdpProtocolVersion.V1, RcdpOperationCode.RcdpIdentify6, devices.Item2);
                    break;

            }

            return rcdpCommandParameters;
        }

        private (IScanInterface, IRcdpDevice) ParseParameters(object[] parameters)
        {
            //parameters[0] to be always Network inrterface
            IScanInterface scanInterface = parameters[0] as IScanInterface;
            // An empty array fails on the index with IndexOutOfRangeException before this check. A
            // first element that is not an IScanInterface throws CommandException.
            if (scanInterface == null)
            {
                throw new CommandException("parameters not parsed");
            }

            IRcdpDevice rcdpDevice = null;
            // The device is optional: a missing or wrongly typed second element gives null, and
            // elements after the second are ignored.
            if (parameters.Length > 1)
            {
                //parameters[1] is rcdpDevice
                rcdpDevice = parameters[1] as IRcdpDevice;
            }

            // Returned as a tuple, read by callers as Item1 (interface) and Item2 (device).
            return (scanInterface, rcdpDevice);
        }
    }
}
