namespace Ixvalia.Pni.Discovery.Command
{
    public interface ICommandParameters { }

    /// <summary>
    /// Parameters that can be used to control the background process.
    /// </summary>
    public class CommandParameters : ICommandParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandParameters"/> class.
        /// </summary>
        public CommandParameters()
        {
        }
    }
}
