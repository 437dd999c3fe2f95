/*
 * Declares a command that reports readiness and runs with untyped parameters.
 */
namespace Ixvalia.Pni.Discovery.Command
{
    public interface ICommand
    {
        bool CanExecute { get; }
        ICommandResult Execute(ICommand command, params object[] parameters);
    }
}
