/// <summary>
/// SNMPv3 authentication choices for a password: none, MD5 or SHA.
/// </summary>
public enum AuthenticationPasswordOption
{
    None,
    MD5,
    SHA
}
