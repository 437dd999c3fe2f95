/*
 * Carries a device's name, contact and location as three named action parameters.
 * GetActionParameters always returns the three entries in that order, sending null as an empty
 * string. LoadActionParameters copies values back by exact name match and ignores unknown names.
 */
using System.Collections.Generic;

namespace Ixvalia.Pni.IO;

public class DeviceSystemData : IOActionData
{
    public string DeviceName { get; set; }
    public string DeviceContact { get; set; }
    public string DeviceLocation { get; set; }

    public const string DeviceNameParameterName = "Device name";
    public const string DeviceContactParameterName = "Device contact";
    public const string DeviceLocationParameterName = "Device location";

    public override IList<ActionParameterData> GetActionParameters()
    {
        return new List<ActionParameterData>
        {
            GetActionParameter(DeviceNameParameterName, DeviceName),
            GetActionParameter(DeviceContactParameterName, DeviceContact),
            GetActionParameter(DeviceLocationParameterName, DeviceLocation),
        };
    }
        
    /// <summary>
    /// Turns null into "", so loading the result back yields empty strings where nulls were set.
    /// </summary>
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
    /// Properties not named in the list keep their previous values. With duplicate names, the last
    /// one wins.
    /// </summary>
    public override void LoadActionParameters(IList<ActionParameterData> actionParameters)
    {
        foreach (var actionParameter in actionParameters)
        {
            switch (actionParameter.Name)
            {
                case DeviceNameParameterName:
                    DeviceName = actionParameter.Value;
                    break;

                case DeviceContactParameterName:
                    DeviceContact = actionParameter.Value;
                    break;

                case DeviceLocationParameterName:
                    DeviceLocation = actionParameter.Value;
                    break;
            }
        }
    }
}
