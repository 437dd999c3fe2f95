namespace Ixvalia.Pni.Discovery.Packets
{
    /// <summary>
    /// Sub-options of the manufacturer-specific DCP option (DcpOption.ManufacturerSpecific).
    /// </summary>
    public enum DcpManufacturerSpecificSubOption
    {
        AliasNameOpcUa = 1
    }
}
