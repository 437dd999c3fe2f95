namespace Ixvalia.Pni.Core.Interfaces
{
    /// <summary>
    ///     This interface provides the Request Handler time
    /// </summary>
    public interface IPniRequestHandler
    {
        /// <summary>
        ///     Handler that perform long running operations such as (Discovery)
        ///     on backround on its own thread.
        /// </summary>
        bool IsBackgroundHandler { get; }

        /// <summary>
        /// Stops the work of this handler.
        /// </summary>
        void Cancel();
    }
}
