/*
 * Holds the Profibus bus settings that a device reports, in name/byte form, and checks them
 * against a set of timing rules. One constructor copies them from a decoded DCP block, and the
 * other builds them from raw bytes. Both constructors finish by calling ValidatePbusParameters.
 * That call ORs a flag into ValidationResults for each rule that is broken, so a caller reads
 * IsInitialized and ValidationResults after construction. A block whose SyntaxId is 0 leaves every
 * property at its default value and records no validation flags.
 */
using System;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.Discovery.Interfaces.Enums;
using Ixvalia.Pni.Discovery.Packets;

namespace Ixvalia.Pni.Discovery
{
    /// <summary>
    /// Profibus parameters as per PNIO_Continuous_Control_DP_01_V201.pdf
    /// Page 178
    /// </summary>
    public class PbusParameters : IPbusParameters
    {
        public PbusParameters(PnDcpBlockProfibusParameters blockProfibusParameters)
        {
            // A SyntaxId of 0 marks the block as carrying no Profibus data, so the constructor
            // returns before any property is copied or validated.
            if(blockProfibusParameters.SyntaxId == 0)
            {
                IsInitialized = false;
                return;
            }
            IsInitialized = true;
            // based on bus type
            BusProfile = new ValueTuple<string, byte>(blockProfibusParameters.BusProfile.ToString(), (byte) blockProfibusParameters.BusProfile);
            NumberMasterCl2Allowed = blockProfibusParameters.NumberMasterCl2Allowed;
            Address = blockProfibusParameters.Address;
            // ToTuple gives the same name/byte pair shape as BusProfile.
            TransmissionRate = blockProfibusParameters.TransmissionRate.ToTuple();
            Tsl = blockProfibusParameters.Tsl;
            TsdrMin = blockProfibusParameters.TsdrMin;
            TsdrMax = blockProfibusParameters.TsdrMax;
            Tqui = blockProfibusParameters.Tqui;
            Tset = blockProfibusParameters.Tset;
            Ttr = blockProfibusParameters.Ttr;
            GapFactor = blockProfibusParameters.GapFactor;
            HighestAddress = blockProfibusParameters.HighestAddress;
            RetryLimit = blockProfibusParameters.RetryLimit;

            ValidatePbusParameters();
        }

        public PbusParameters(byte busProfile,
                              byte address,
                              byte transmissionRate,
                              ushort tsl,
                              ushort tsdrMin,
                              ushort tsdrMax,
                              byte tqui,
                              byte tset,
                              uint ttr,
                              byte gapFactor,
                              byte highestAddress,
                              byte retryLimit)
        {
            IsInitialized = true;
            // Casting an unknown byte to the enum does not fail: for a value with no named member,
            // ToString returns the number as text, so byte 200 gives ("200", 200).
            BusProfile = new ValueTuple<string, byte>(((ProfinetBusProfile)busProfile).ToString(), busProfile);
            NumberMasterCl2Allowed = NumberMasterCl2Allowed;
            Address = address;
            // As with BusProfile, the raw byte is cast to the baud rate enum and turned into a
            // name/byte pair.
            TransmissionRate = ((ProfibusBaudrate)transmissionRate).ToTuple();
            Tsl = tsl;
            TsdrMin = tsdrMin;
            TsdrMax = tsdrMax;
            Tqui = tqui;
            Tset = tset;
            Ttr = ttr;
            GapFactor = gapFactor;
            HighestAddress = highestAddress;
            RetryLimit = retryLimit;

            ValidatePbusParameters();
        }

        /// <summary>
        /// Validation function for profibus parameters as per PNIO_Continuous_Control_DP_01_V201.pdf
        /// Page 180, Chapter 10.2.2.5 Profibus DP
        /// </summary>
        private void ValidatePbusParameters()
        {
            // The Tqui rule is only checked when TsdrMin is below 31. For example, TsdrMin 11 and
            // Tqui 12 raise HiggerTqui, while TsdrMin 40 skips the check.
            if(TsdrMin < 31)
            {
                if(Tqui > TsdrMin)
                {
                    ValidationResults |= PbusValidations.HiggerTqui;
                }
            }

            // Tsl must lie between 15 + TsdrMax and 16383. For example, with TsdrMax 100, a Tsl of
            // 100 is flagged and 115 passes.
            if(Tsl < 15 + TsdrMax || Tsl > 16383)
            {
                ValidationResults |= PbusValidations.SlotTimeSlong;
            }

            // The upper bound for TsdrMin is 34 + 2·Tset + Tqui, capped first at 255 and then at
            // TsdrMax − 1. For example, Tset 1 and Tqui 0 give 36; with TsdrMax 30 the bound drops
            // to 29, so a TsdrMin of 30 is flagged LowerTsdrm.
            long newTsdrMin = 34 + 2 * Tset + Tqui;

            if(newTsdrMin > 255)
            {
                newTsdrMin = 255;
            }

            // TsdrMax − 1 is worked out in int, so a TsdrMax of 0 gives a bound of −1, and any
            // TsdrMin above −1 is then flagged.
            if(newTsdrMin > TsdrMax - 1)
            {
                newTsdrMin = TsdrMax - 1;
            }

            if(TsdrMin > newTsdrMin)
            {
                ValidationResults |= PbusValidations.LowerTsdrm;
            }

            // TsdrMax must reach at least 35 + 2·Tset + Tqui. For example, Tset 1 and Tqui 0 need
            // TsdrMax ≥ 37, and 36 raises HigherTsdrm.
            newTsdrMin = 35 + 2 * Tset + Tqui;

            if(TsdrMax < newTsdrMin)
            {
                ValidationResults |= PbusValidations.HigherTsdrm;
            }
        }

        public bool IsInitialized { get; }

        #region profibus_parameters

        /// <summary>
        /// Profibus parameters as per PNIO_Continuous_Control_DP_01_V201.pdf Page 178
        /// </summary>
        public ValueTuple<string, byte> BusProfile { get; }

        public byte NumberMasterCl2Allowed { get; }

        public byte Address { get; }

        public ValueTuple<string, byte> TransmissionRate { get; }

        public ushort Tsl { get; }

        public ushort TsdrMin { get; }

        public ushort TsdrMax { get; }

        public byte Tqui { get; }

        public byte Tset { get; }

        public uint Ttr { get; }

        public byte GapFactor { get; }

        public byte HighestAddress { get; }

        public byte RetryLimit { get; }

        /// <summary>
        /// Starts at the enum's zero value, and every rule broken in ValidatePbusParameters adds
        /// its own flag. Several rules can therefore be flagged at once.
        /// </summary>
        public PbusValidations ValidationResults { get; private set; }

        #endregion
    }
}
