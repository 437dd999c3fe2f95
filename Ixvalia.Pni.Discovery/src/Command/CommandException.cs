using System;
using System.Runtime.Serialization;

namespace Ixvalia.Pni.Discovery.Command
{
    /// <summary>
    /// Command Exception.
    /// </summary>
    [Serializable]
    public class CommandException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandException"/> class.
        /// </summary>
        public CommandException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public CommandException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="innerException">The inner exception.</param>
        public CommandException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandException"/> class.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        /// <exception cref="ArgumentNullException"><paramref name="info" /> is <see langword="null" />
        ///
        /// </exception><exception cref="SerializationException">The class name is <see langword="null" /> or
        /// <see cref="P:System.Exception.HResult" /> is zero (0).</exception>
        protected CommandException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
