using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    /// <summary>
    /// Converts action data to and from a named parameter list, which makes round-trip storage
    /// possible.
    /// </summary>
    public interface IIOActionData
    {
        /// <summary>
        /// Gets the action parameters.
        /// </summary>
        /// <returns>The action parameters.</returns>
        IList<ActionParameterData> GetActionParameters();

        /// <summary>
        /// Loads the action parameters.
        /// </summary>
        /// <param name="actionParameters">The action parameters.</param>
        void LoadActionParameters(IList<ActionParameterData> actionParameters);
    }
}
