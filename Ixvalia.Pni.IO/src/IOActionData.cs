/*
 * Base for data classes that convert their fields to and from named action parameters. Subclasses
 * implement both directions, and the protected helper turns null into an empty string so each
 * entry has a non-null Value.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    public abstract class IOActionData : IIOActionData
    {
        public abstract IList<ActionParameterData> GetActionParameters();
        public abstract void LoadActionParameters(IList<ActionParameterData> actionParameters);

        protected ActionParameterData GetActionParameter(string parameterName, string parameterValue)
        {
            if (string.IsNullOrEmpty(parameterValue))
            {
                parameterValue = string.Empty;
            }

            return new ActionParameterData
            {
                Name = parameterName,
                Value = parameterValue
            };
        }
    }
}
