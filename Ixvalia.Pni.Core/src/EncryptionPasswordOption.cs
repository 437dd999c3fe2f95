/// <summary>
/// SNMPv3 privacy choices: no encryption or DES.
/// </summary>
public enum EncryptionPasswordOption
{
    None,
    DES
}
