/*
 * Carries one free-text description as a single action parameter named "Description" and reads it
 * back. GetActionParameters sends a null or empty description as an empty string.
 * LoadActionParameters copies the value of any entry with that exact name, so a round trip turns
 * null into "".
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.IO;

public class ConfigurationStatusData : IOActionData
{
    public string Description { get; set; }

    public const string DescriptionParameterName = "Description";



    public override IList<ActionParameterData> GetActionParameters()
    {
        return new List<ActionParameterData>
        {
            GetActionParameter(DescriptionParameterName, Description)
        };
    }
        
    private ActionParameterData GetActionParameter(string parameterName, string parameterValue)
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

    public override void LoadActionParameters(IList<ActionParameterData> actionParameters)
    {
        foreach (var actionParameter in actionParameters)
        {
            switch (actionParameter.Name)
            {
                case DescriptionParameterName:
                    // Names other than "Description" are ignored, and if the name appears more
                    // than once the last value wins.
                    Description = actionParameter.Value;
                    break;
            }
        }
    }
}
