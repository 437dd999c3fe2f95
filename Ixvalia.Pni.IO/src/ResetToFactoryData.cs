/*
 * Requests a factory reset through one action parameter named FactoryRestore, implementing
 * IIOActionData directly rather than through a base class. The value defaults to "TRUE", so a
 * fresh instance emits FactoryRestore = "TRUE". Setting it to null or empty sends an empty string
 * instead.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.IO;

public class ResetToFactoryData : IIOActionData
{
    public string FactoryRestore { get; set; }

    public const string FactoryRestoreParameterName = "FactoryRestore";

    public ResetToFactoryData()
    {
        FactoryRestore = "TRUE";
    }

    public IList<ActionParameterData> GetActionParameters()
    {
        return new List<ActionParameterData>
        {
            GetActionParameter(FactoryRestoreParameterName, FactoryRestore),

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

    /// <summary>
    /// Only an entry named exactly FactoryRestore is read, and other names are ignored.
    /// </summary>
    public void LoadActionParameters(IList<ActionParameterData> actionParameters)
    {
        foreach (var actionParameter in actionParameters)
        {
            switch (actionParameter.Name)
            {
                case FactoryRestoreParameterName:
                    FactoryRestore = actionParameter.Value;
                    break;
            }
        }
    }
}
