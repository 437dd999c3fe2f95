/*
 * Pairs an outcome with untyped information; outcomes start at 1, so the default 0 matches no
 * member.
 */
namespace Ixvalia.Pni.Discovery.Command
{
    public enum ResultState
    {
        Success = 1,
        Warning = 2,
        Failure = 3
    }

    public interface ICommandResult
    {
        ResultState ResultState { get; }

        object Information { get; }
    }
}
