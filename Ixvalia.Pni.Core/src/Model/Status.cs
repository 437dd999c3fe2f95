/*
 * Five status values run from Error (0) to Completed (4); the remaining names are aliases, so
 * Failed, Fail and NotOk equal Error.
 */
namespace Ixvalia.Pni.Core.Model
{
    /// <summary>
    /// Represnts the type of status
    /// </summary>
    public enum Status
    {
        Error,
        Warning,
        Info,
        Success,
        Completed,
        Successfull = Success,
        Exception = Error,
        Failed = Error,
        Fail = Error,
        NotOk = Error,
        Ok = Success,
        ScanStarted = Info
    }
}
