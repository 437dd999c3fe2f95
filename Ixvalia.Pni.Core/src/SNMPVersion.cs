/// <summary>
/// SNMP protocol versions, numbered 1, 2 and 3 for V1, V2c and V3.
/// </summary>
public enum SNMPVersion
{
    V1 = 1,
    V2c =2,
    V3 = 3
}
