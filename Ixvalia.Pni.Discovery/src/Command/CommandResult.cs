namespace Ixvalia.Pni.Discovery.Command
{
    /// <summary>
    /// Command result.
    /// </summary>
    internal class CommandResult : ICommandResult
    {
        /// <inheritdoc />
        public ResultState ResultState { get; }

        /// <inheritdoc />
        public object Information { get; }


        /// <summary>
        /// Initializes a new instance of the <see cref="CommandResult"/> class.
        /// </summary>
        public CommandResult()
        {
        }
    }
}
