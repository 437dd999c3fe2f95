/*
 * Configuration outcome; the default value 0 is Success, and ok and Failure are aliases.
 */
namespace Siemens.Rtls.Interfaces
{
    public enum ConfigurationResult
    {
        Success,
        Failed,
        ok = Success,
        Failure = Failed
    }
}
