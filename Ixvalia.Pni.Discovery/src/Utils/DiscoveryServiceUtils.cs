using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Ixvalia.Pni.Discovery.Command;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace Ixvalia.Pni.Discovery.Utils
{
    internal class DiscoveryServiceUtils
    {
        /// <summary>
        /// The DCP filter takes the PROFINET EtherType, VLAN-tagged frames and UDP port 34964.
        /// </summary>
        public const string DcpFilter = "ether proto 0x8892 or ether proto 0x8100 or udp port 34964";
        /// <summary>
        /// Matches fixed bytes at offsets 14 to 21, right after the Ethernet header.
        /// </summary>
        public const string RcdpFilter = "ether[14] == 0xAA and ether[15] == 0xAA and ether[16] == 0x03 and ether[17] == 0x00 and ether[18] == 0x0A and ether[19] == 0xDC and ether[20] == 0x01 and ether[21] == 0xE6";

        public static bool IsCommandVerified()
        {
            return true;
        }

        public static bool IsDiscoveryCommand(DcpControlCommand command)
        {
            return command == DcpControlCommand.IdentifyAll;
        }

        /// <summary>
        /// Create Discovery and Basic Configuration Protocol (DCP) Packets.
        /// </summary>
        /// <param name="scanInterface"></param>
        /// <param name="command"></param>
        /// <param name="subCommands"></param>
        /// <param name="dcpDevice"></param>
        /// <returns></returns>
        public static IPacketBuilder CreatePacket(IScanInterface scanInterface, DcpControlCommand command, List<DcpControlSubCommand> subCommands, IDcpDevice dcpDevice)
        {
            var dcpCommandRouter = new DcpCommandRouter();
            return dcpCommandRouter.Execute(command, subCommands, scanInterface, dcpDevice);
        }

        /// <summary>
        /// Create RCDP Packets.
        /// </summary>
        /// <param name="scanInterface"></param>
        /// <param name="command"></param>
        /// <param name="subCommands"></param>
        /// <param name="rcdpDevice"></param>
        /// <returns></returns>
        public static IPacketBuilder CreatePacket(IScanInterface scanInterface, RcdpControlCommand command, List<RcdpControlSubCommand> subCommands, IRcdpDevice rcdpDevice)
        {
            var rcdpCommandRouter = new RcdpCommandRouter();
            return rcdpCommandRouter.Execute(command, subCommands, scanInterface, rcdpDevice);
        }

        /// <summary>
        /// Create Discovery and Basic Configuration Protocol (DCP) Packets.
        /// </summary>
        /// <param name="scanInterface"></param>
        /// <param name="command"></param>
        /// <param name="subCommand"></param>
        /// <param name="dcpDevice"></param>
        /// <returns></returns>
        public static IPacketBuilder CreatePacket(IScanInterface scanInterface, DcpControlCommand command, DcpControlSubCommand subCommand, IDcpDevice dcpDevice)
        {
            var dcpCommandRouter = new DcpCommandRouter();
            return dcpCommandRouter.Execute(command, subCommand, scanInterface, dcpDevice);
        }

        /// <summary>
        /// Create I&amp;M Packets.
        /// </summary>
        /// <param name="scanInterface"></param>
        /// <param name="command"></param>
        /// <param name="dcpDevice"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        public static IPacketBuilder CreatePacket(IScanInterface scanInterface, ImControlCommand command, IDcpDevice dcpDevice, params object[] parameters)
        {
            var imCommandRouter = new ImCommandRouter();
            return imCommandRouter.Execute(command, scanInterface, dcpDevice, parameters);
        }

        /// <summary>
        /// Create RCDP Packets.
        /// </summary>
        /// <param name="scanInterface"></param>
        /// <param name="command"></param>
        /// <param name="subCommand"></param>
        /// <param name="rcdpDevice"></param>
        /// <returns></returns>
        public static IPacketBuilder CreatePacket(IScanInterface scanInterface, RcdpControlCommand command, RcdpControlSubCommand subCommand, IRcdpDevice rcdpDevice)
        {
            var rcdpCommandRouter = new RcdpCommandRouter();
            return rcdpCommandRouter.Execute(command, subCommand, scanInterface, rcdpDevice);
        }

        /// <summary>
        /// Send Discovery and Basic Configuration Protocol (DCP) Packets.
        /// </summary>
        /// <param name="scanInterface"></param>
        /// <param name="packet"></param>
        public static void SendPacket(IScanInterface scanInterface, IPacketBuilder packet)
        {
            scanInterface.SendPacket(packet);
        }

        /// <summary>
        /// Send Discovery and Basic Configuration Protocol (DCP) Packets asynchronously.
        /// </summary>
        /// <param name="scanInterface"></param>
        /// <param name="packet"></param>
        /// <returns></returns>
        public static async Task SendPacketAsync(IScanInterface scanInterface, IPacketBuilder packet)
        {
            // Sends on a thread-pool thread so the caller does not block on the capture device.
            await Task.Run(() => scanInterface.SendPacket(packet)).ConfigureAwait(false);
        }

        /// <summary>
        /// Validates the set dcp parameters.
        /// </summary>
        /// <param name="dcpDevice">The DCP device.</param>
        /// <param name="command">The command.</param>
        /// <param name="subCommand">The sub command.</param>
        /// <returns></returns>
        public static bool ValidateDcpSetParameters(IDcpDevice dcpDevice, DcpControlCommand command, DcpControlSubCommand subCommand)
        {
            if (dcpDevice == null)
            {
                return false;
            }
            // Only Set commands are checked; every other command passes once the device is
            // non-null.
            if (command == DcpControlCommand.Set && !ValidateSubCommand(subCommand, dcpDevice))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the network filter.
        /// </summary>
        /// <param name="protocols">The protocols.</param>
        /// <returns></returns>
        public static string BuildNetworkFilter(IxvaliaProtocolType protocols)
        {
            // Yields an empty string, which puts no limit on the capture, when neither flag is
            // set.
            var builder = new StringBuilder();
            var hasMultipleProtocols = false;
            if (protocols.HasFlagFast(IxvaliaProtocolType.Dcp))
            {
                builder.Append(DcpFilter);
                hasMultipleProtocols = true;
            }

            if (protocols.HasFlagFast(IxvaliaProtocolType.Rcdp))
            {
                // The RCDP part is wrapped in parentheses when joined, so its "and" terms stay
                // grouped against the "or" terms of DCP.
                if (hasMultipleProtocols)
                {
                    builder.Append(" or (");
                    builder.Append(RcdpFilter);
                    builder.Append(")");
                }
                else
                {
                    builder.Append(RcdpFilter);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Builds the network filter.
        /// </summary>
        /// <param name="scanProfile"></param>
        /// <param name="existingFilter"></param>
        /// <returns></returns>
        public static string BuildNetworkFilter(IScanProfile scanProfile, string existingFilter)
        {
            var networkFilter = BuildNetworkFilter(scanProfile.ScanParameters.ScanProfileEnum);
            if (string.IsNullOrEmpty(existingFilter))
            {
                return networkFilter;
            }

            var builder = new StringBuilder();
            // Plain substring checks stop the same filter being added twice when a scan is
            // repeated.
            if (networkFilter.Contains(existingFilter))
            {
                return networkFilter;
            }

            if (existingFilter.Contains(networkFilter))
            {
                return existingFilter;
            }

            // Keeps the existing filter and adds the new one as a grouped alternative.
            builder.Append(existingFilter);
            builder.Append(" or (");
            builder.Append(networkFilter);
            builder.Append(")");

            return builder.ToString();
        }

        /// <summary>
        /// Validates the sub command.
        /// </summary>
        /// <param name="subCommand">The sub command.</param>
        /// <param name="dcpDevice">The DCP device.</param>
        /// <returns></returns>
        private static bool ValidateSubCommand(DcpControlSubCommand subCommand, IDcpDevice dcpDevice)
        {
            bool isValid;
            switch (subCommand)
            {
                case DcpControlSubCommand.Permanent:
                    isValid = ValidateIpParameter(dcpDevice);
                    break;
                case DcpControlSubCommand.Alias:
                    isValid = ValidateNameParameter(dcpDevice);
                    break;
                // Subcommands other than Permanent and Alias always pass.
                default:
                    isValid = true;
                    break;
            }
            return isValid;
        }

        /// <summary>
        /// Validates the name parameter.
        /// </summary>
        /// <param name="dcpDevice">The DCP device.</param>
        /// <returns> <c>true</c> if the specified DCP device is valid; otherwise, <c>false</c> .</returns>
        private static bool ValidateNameParameter(IDcpDevice dcpDevice)
        {
            // Rejects station names longer than 240 characters; a null name throws here.
            if (dcpDevice.NameOfStation.Length > 240)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Validates the IP parameter.
        /// </summary>
        /// <param name="dcpDevice">The DCP device.</param>
        /// <returns><c>true</c> if the specified DCP device is valid; otherwise, <c>false</c> .</returns>
        private static bool ValidateIpParameter(IDcpDevice dcpDevice)
        {
            if (Equals(dcpDevice.IpAddress, IPAddress.Any))
            {
                return false;
            }
            if (Equals(dcpDevice.SubnetMask, IPAddress.Any) || Equals(dcpDevice.SubnetMask, IPAddress.None))
            {
                return false;
            }
            return true;
        }
    }
}
