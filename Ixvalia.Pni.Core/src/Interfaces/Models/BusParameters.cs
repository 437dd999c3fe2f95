/*
 * Mutable set of bus parameters: an initialization flag, a profile, a transmission rate from the
 * Profibus enum, and timing and address values. Their byte, ushort and uint types set their
 * ranges, for example 0 to 255 for each byte.
 */
namespace Ixvalia.Pni.Core.Interfaces.Models
{
    public class BusParameters
    {
        #region Public Fields

        public bool IsInitialized { get; set; }
        public BusProfile BusProfile { get; set; }

        public byte NumberMasterCl2Allowed { get; set; }

        public byte Address { get; set; }

        public Enums.ProfibusTransmissionRate TransmissionRate { get; set; }

        public ushort Tsl { get; set; }

        public ushort TsdrMin { get; set; }

        public ushort TsdrMax { get; set; }

        public byte Tqui { get; set; }

        public byte Tset { get; set; }

        public uint Ttr { get; set; }

        public byte GapFactor { get; set; }

        public byte HighestAddress { get; set; }

        public byte RetryLimit { get; set; }
        #endregion
    }
}
