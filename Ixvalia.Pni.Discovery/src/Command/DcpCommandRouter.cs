/*
 * Turns a DCP control command, with one or several sub commands and a loose object array, into a
 * DcpCommandParameters and hands it to PacketBuilder.BuildDcpPacket to get a packet builder. Each
 * Execute overload switches on the command and calls the Identify, Get or Set parser. Those
 * parsers map sub commands to option and sub option pairs and pick the service ID. Every parser
 * first runs ParseParameters, which expects the scan interface at index 0 and an optional device
 * at index 1. Unhandled commands yield null, while bad sub commands or arguments are logged
 * through the shared logger and then thrown.
 */
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;
using Ixvalia.Pni.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using DcpDevicePropertiesSubOption = Ixvalia.Pni.Discovery.Packets.DcpDevicePropsSubOption;

namespace Ixvalia.Pni.Discovery.Command
{
    /// <summary>
    /// Holds no state except the logger taken at construction, so one instance can serve any number
    /// of Execute calls.
    /// </summary>
    internal class DcpCommandRouter
    {
        /// <summary>
        /// Logger object
        /// </summary>
        private ILoggerService _Logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DcpCommandRouter"/> class.
        /// </summary>
        public DcpCommandRouter()
        {
            // The logger is read once here. Every error path uses _Logger?., so a null logger only
            // suppresses logging and the exception is still thrown.
            _Logger = LoggerUtils.Logger;
        }
        /// <summary>
        /// Builds the DCP command packets
        /// </summary>
        /// <param name="command">DCP control command</param>
        /// <param name="subCommand">DCP sub command</param>
        /// <param name="parameters">DCP parameters</param>
        /// <returns>packets corresponding to the given parameters</returns>
        public IPacketBuilder Execute(DcpControlCommand command, DcpControlSubCommand subCommand, params object[] parameters)
        {
            // Only Identify, Get and Set are handled; any other command returns null rather than
            // throwing, so callers must check the result.
            switch (command)
            {
                case DcpControlCommand.Identify:
                    {
                        // Identify accepts only AllSelector or ByName; ByName also requires a
                        // device at parameters[1].
                        var identifyParameters = ParseDcpIdentifyParameters(subCommand, parameters);
                        return PacketBuilder.BuildDcpPacket(identifyParameters);
                    }

                case DcpControlCommand.Get:
                    {
                        // Wraps the single sub command in a one-element list so Get shares the
                        // list-based parser with the other Execute overload.
                        var getParameters = ParseDcpGetParameters(command, new List<DcpControlSubCommand> { subCommand }, parameters);
                        return PacketBuilder.BuildDcpPacket(getParameters);
                    }
                 
                case DcpControlCommand.Set:
                    {
                        // Set needs a device for every sub command, so a missing or non-device
                        // second parameter throws CommandException before the sub command is even
                        // checked.
                        var setSubCommands = ParseDcpSetParameters(command, subCommand, parameters);
                        return PacketBuilder.BuildDcpPacket(setSubCommands);
                    }

                default:
                    return null;
            }
        }

        /// <summary>
        /// Builds the DCP command packets
        /// </summary>
        /// <param name="command">DCP control command</param>
        /// <param name="subCommands">List of DCP sub commands</param>
        /// <param name="parameters">DCP parameters</param>
        /// <returns>packet bytes corresponding to the given parameters</returns> 
        public IPacketBuilder Execute(DcpControlCommand command, List<DcpControlSubCommand> subCommands, params object[] parameters)
        {
            // Only Get is handled here, since its parser is the one that merges several sub
            // commands into one packet: [IpParameter, NameOfStation] yields (Ip, IpParameter) then
            // (DeviceProperties, NameOfStation). Every other command returns null from this
            // overload.
            if (command == DcpControlCommand.Get)
            {
                var getParameters = ParseDcpGetParameters(command, subCommands, parameters);
                return PacketBuilder.BuildDcpPacket(getParameters);
            }

            return null;
        }


        /// <summary>
        /// Builds the command parameters for the DCP get command
        /// </summary>
        /// <param name="parsedParameters">parsed parameters for the command with packet interface, target device and control command</param>
        /// <param name="serviceId">ID of the service</param>
        /// <returns>command parameters for the dcp get command</returns>
        private static DcpCommandParameters GetDcpCommandParameters((IScanInterface networkInterface, IDcpDevice target) parsedParameters, DcpServiceId serviceId)
        {
            // The option pair is always (Dhcp, ClientIdentifier) and only the service ID comes
            // from the caller; the one caller in this file passes Set.
            var subOption = DcpDhcpSubOption.ClientIdentifier;
            return new DcpCommandParameters(parsedParameters.networkInterface, serviceId, DcpServiceType.Request,
                                                        parsedParameters.target, (DcpOption.Dhcp, (byte)subOption));
        }

        /// <summary>
        /// Parses the parameters passed in to the packet builder for a dcp identify command
        /// </summary>
        /// <param name="subCommand">Sub command for the packet</param>
        /// <param name="parameters">parameters passed in to the packet builder</param>
        /// <returns>parsed parameters</returns>
        /// <exception cref="CommandException"/>
        /// <exception cref="ArgumentException"/>
        private DcpCommandParameters ParseDcpIdentifyParameters(DcpControlSubCommand subCommand, object[] parameters)
        {
            DcpCommandParameters dcpCommandParameters;
            (IScanInterface networkInterface, IDcpDevice target) parsedParameters = ParseParameters(parameters);
            switch (subCommand)
            {
                // AllSelector and ByName build identical parameters. ByName rejects a null target,
                // while AllSelector passes the target through even when it is null.
                case DcpControlSubCommand.AllSelector:
                    {
                        dcpCommandParameters = new DcpCommandParameters(parsedParameters.networkInterface, DcpServiceId.Identify,
                                                    DcpServiceType.Request, parsedParameters.target);
                        break;
                    }

                case DcpControlSubCommand.ByName:
                    {
                        if (parsedParameters.target == null)
                        {
                            _Logger?.Error("Device is null");
                            throw new CommandException("Device is null");
                        }
                        dcpCommandParameters = new DcpCommandParameters(parsedParameters.networkInterface, DcpServiceId.Identify,
                                                    DcpServiceType.Request, parsedParameters.target);
                        break;
                    }

                // Any other sub command, including ones the Get or Set parsers accept, is rejected
                // for Identify.
                default:
                    {
                        _Logger?.Error($"{subCommand} sub Command is not valid for this command");
                        throw new ArgumentException($"{subCommand} sub Command is not valid for this command");
                    }
            }

            return dcpCommandParameters;
        }

        /// <summary>
        /// Parses the parameters passed in to the packet builder for a dcp get command
        /// </summary>
        /// <param name="command">value of command passed</param>
        /// <param name="subCommands">value of subcommand passed</param>
        /// <param name="parameters">parameters passed in to the packet builder</param>
        /// <returns>parsed parameters</returns>
        /// <exception cref="ArgumentException"/>
        private DcpCommandParameters ParseDcpGetParameters(DcpControlCommand command, List<DcpControlSubCommand> subCommands, object[] parameters)
        {
            // Get never requires a device, so target may be null here.
            var parsedParameters = ParseParameters(parameters);
            var serviceId = DcpServiceId.Get;
            var optionsSuboptions = new List<(DcpOption option, byte subOption)>();
            // Pairs are appended in the order of subCommands and duplicates are kept. An empty
            // list gives parameters with no options rather than an error.
            foreach (var subCommand in subCommands)
            {
                switch (subCommand)
                {
                    // One sub command that expands to two pairs: [IpParameterAndDhcp, Dhcp] yields
                    // three pairs, with the DHCP client identifier pair appearing twice.
                    case DcpControlSubCommand.IpParameterAndDhcp:
                    {
                        optionsSuboptions.Add((DcpOption.Ip, (byte)DcpIpSubOption.IpParameter));
                        optionsSuboptions.Add((DcpOption.Dhcp, (byte)DcpDhcpSubOption.ClientIdentifier));
                        break;
                    }
                    case DcpControlSubCommand.IpParameter:
                    {
                        optionsSuboptions.Add((DcpOption.Ip, (byte)DcpIpSubOption.IpParameter));
                        break;
                    }
                    case DcpControlSubCommand.Dhcp:
                        {
                            optionsSuboptions.Add((DcpOption.Dhcp, (byte)DcpDhcpSubOption.ClientIdentifier));
                            break;
                        }
                    case DcpControlSubCommand.MacAddress:
                        {
                            optionsSuboptions.Add((DcpOption.Ip, (byte)DcpIpSubOption.MacAddress));
                            break;
                        }
                    case DcpControlSubCommand.NameOfStation:
                        {
                            optionsSuboptions.Add((DcpOption.DeviceProperties, (byte)DcpDevicePropertiesSubOption.NameOfStation));
                            break;
                        }
                    case DcpControlSubCommand.DeviceInstance:
                        {
                            optionsSuboptions.Add((DcpOption.DeviceProperties, (byte)DcpDevicePropertiesSubOption.DeviceInstance));
                            break;
                        }
                    case DcpControlSubCommand.TypeOfStation:
                        {
                            optionsSuboptions.Add((DcpOption.DeviceProperties, (byte)DcpDevicePropertiesSubOption.TypeOfStation));
                            break;
                        }
                    case DcpControlSubCommand.DeviceId:
                        {
                            optionsSuboptions.Add((DcpOption.DeviceProperties, (byte)DcpDevicePropertiesSubOption.DeviceId));
                            break;
                        }
                    case DcpControlSubCommand.DeviceRole:
                        {
                            optionsSuboptions.Add((DcpOption.DeviceProperties, (byte)DcpDevicePropertiesSubOption.DeviceRole));
                            break;
                        }
                    case DcpControlSubCommand.AliasName:
                        {
                            optionsSuboptions.Add((DcpOption.DeviceProperties, (byte)DcpDevicePropertiesSubOption.AliasName));
                            break;
                        }
                    case DcpControlSubCommand.DeviceOptions:
                        {
                            optionsSuboptions.Add((DcpOption.DeviceProperties, (byte)DcpDevicePropertiesSubOption.DeviceOptions));
                            break;
                        }
                    case DcpControlSubCommand.AliasNameOpcUa:
                        {
                            optionsSuboptions.Add((DcpOption.ManufacturerSpecific, (byte)DcpManufacturerSpecificSubOption.AliasNameOpcUa));
                            break;
                        }
                    case DcpControlSubCommand.DhcpClientIdentifier:
                        {
                            optionsSuboptions.Add((DcpOption.Dhcp, (byte)DcpDhcpSubOption.ClientIdentifier));
                            break;
                        }
                    case DcpControlSubCommand.ManufacturerSpecificString:
                        {
                            optionsSuboptions.Add((DcpOption.ManufacturerSpecific, (byte)DcpManufacturerSpecificSubOption.AliasNameOpcUa));
                            break;
                        }
                    // The first unsupported sub command aborts the whole call, and the pairs
                    // already collected are discarded.
                    default:
                    {
                        _Logger?.Error($"{subCommand} sub Command is not valid for this {command} command");
                        throw new ArgumentException($"{subCommand} sub Command is not valid for this {command} command");
                    }
                }
            }

            // The collected list is turned back into an array because the DcpCommandParameters
            // constructor takes its options as a params array.
            return new DcpCommandParameters(parsedParameters.networkInterface, serviceId,
                                            DcpServiceType.Request, parsedParameters.target, optionsSuboptions.ToArray());
        }

        /// <summary>
        /// Parses the parameters passed in to the packet builder for a dcp set command
        /// </summary>
        /// <param name="command">value of command passed</param>
        /// <param name="subCommand">value of subcommand passed</param>
        /// <param name="parameters">parameters passed in to the packet builder</param>
        /// <returns>parsed parameters</returns>
        /// <exception cref="ArgumentException"/>
        private DcpCommandParameters ParseDcpSetParameters(DcpControlCommand command, DcpControlSubCommand subCommand, object[] parameters)
        {
            DcpCommandParameters dcpCommandParameters;
            const DcpServiceId serviceId = DcpServiceId.Set;
            var parsedParameters = ParseParameters(parameters);
            // This check runs before the switch, so a missing device is reported even when the sub
            // command itself would also be rejected.
            if (parsedParameters.target == null)
            {
                _Logger?.Error($"device is null, set operation cannot be performed");
                throw new CommandException("device is null, set operation cannot be performed");
            }
            // Each supported sub command maps to exactly one option pair. For example, Signal
            // becomes (Control, Signal) and NameOfStation becomes (DeviceProperties,
            // NameOfStation).
            switch (subCommand)
            {
                case DcpControlSubCommand.IpParameter:
                dcpCommandParameters = new DcpCommandParameters(parsedParameters.networkInterface, serviceId,
                    DcpServiceType.Request, parsedParameters.target, (DcpOption.Ip, (byte)DcpIpSubOption.IpParameter));
                    break;

                case DcpControlSubCommand.NameOfStation:
                        dcpCommandParameters = new DcpCommandParameters(parsedParameters.networkInterface, serviceId,
                                                        DcpServiceType.Request, parsedParameters.target, (DcpOption.DeviceProperties, (byte)DcpDevicePropertiesSubOption.NameOfStation));
                    break;

                case DcpControlSubCommand.ResetToFactory:
                    dcpCommandParameters = new DcpCommandParameters(parsedParameters.networkInterface, serviceId,
                        DcpServiceType.Request, parsedParameters.target, (DcpOption.Control, (byte)DcpControlSubOption.ResetToFactory));
                    break;

                case DcpControlSubCommand.FactoryReset:
                    dcpCommandParameters = new DcpCommandParameters(parsedParameters.networkInterface, serviceId,
                        DcpServiceType.Request, parsedParameters.target, (DcpOption.Control, (byte)DcpControlSubOption.FactoryReset));
                    break;

                case DcpControlSubCommand.Signal:
                    dcpCommandParameters = new DcpCommandParameters(parsedParameters.networkInterface, serviceId,
                        DcpServiceType.Request, parsedParameters.target, (DcpOption.Control, (byte)DcpControlSubOption.Signal));
                    break;

                case DcpControlSubCommand.AliasNameOpcUa:
                    dcpCommandParameters = new DcpCommandParameters(parsedParameters.networkInterface, serviceId,
                        DcpServiceType.Request, parsedParameters.target, (DcpOption.ManufacturerSpecific, (byte)DcpManufacturerSpecificSubOption.AliasNameOpcUa));
                    break;
                // Dhcp goes through the shared helper, which supplies the DHCP client identifier
                // pair with the Set service ID.
                case DcpControlSubCommand.Dhcp:
                    dcpCommandParameters = GetDcpCommandParameters(parsedParameters, serviceId);
                    break;
                // Sub commands that Get accepts but Set does not, such as MacAddress or DeviceId,
                // end here with ArgumentException.
                default:
                    {
                        _Logger?.Error($"{subCommand} sub Command is not valid for this {command} command");
                        throw new ArgumentException($"{subCommand} sub Command is not valid for this {command} command");
                    }
            }

            return dcpCommandParameters;
        }

        /// <summary>
        /// Parses the parameters passed in to the packet builder
        /// </summary>
        /// <param name="parameters">Parameters passed in to the packet builder</param>
        /// <returns>parsed parameters</returns>
        /// <exception cref="CommandException"/>
        private (IScanInterface networkInterface, IDcpDevice target) ParseParameters(object[] parameters)
        {
            // An empty array cannot hold the required scan interface, so it is rejected before any
            // element is read.
            if (parameters.Length == 0)
            {
                _Logger?.Error("No Parameters");
                throw new CommandException("No Parameters");
            }

            // The first element must implement IScanInterface; any other type, or null, fails with
            // CommandException.
            if (!(parameters[0] is IScanInterface networkInterface))
            {
                _Logger?.Error("parameters not parsed");
                throw new CommandException("parameters not parsed");
            }

            // A missing second element and one that is not an IDcpDevice both leave target null,
            // so callers that need a device test for null themselves. Elements after index 1 are
            // ignored.
            IDcpDevice target = null;
            if (parameters.Length > 1)
            {
                target = parameters[1] as IDcpDevice;
            }

            return (networkInterface, target);
        }
    }
}
