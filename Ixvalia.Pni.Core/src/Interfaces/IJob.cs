/*
 * A unit of work with an identifier and JobData that can be run or cancelled.
 */
namespace Ixvalia.Pni.Core.Interfaces
{
    public interface IJob
    {
        string Identifier { get; }

        JobData Data { get; }

        void Execute();

        void Cancel();
    }
}
