/*
 * The values are implicit and follow declaration order, so Success is 9 and Failure 10, and the
 * read states come after them, from 11 to 15.
 */
namespace Ixvalia.Pni.Discovery
{
    public enum ImDataStatus
    {
        NotStarted,
        Identifying,
        EPM1Sent,
        EPM2Sent,
        ConnectSent,
        WriteIM1Sent,
        WriteIM2Sent,
        WriteIM3Sent,
        ReleaseSent,
        Success,
        Failure,
        Im0ReadSent,
        Im1ReadSent,
        Im2ReadSent,
        Im3ReadSent,
        Im0FilterDataReadSent
    }
}
