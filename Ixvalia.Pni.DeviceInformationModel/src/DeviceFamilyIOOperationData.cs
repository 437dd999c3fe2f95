/*
 * Holds the device family for a family-query IO action and converts it to and from the action's
 * string parameters. GetActionParameters turns the DeviceFamily value into one "DeviceFamily"
 * parameter, and LoadActionParameters reads a returned parameter list back into the property. The
 * two private switch methods are inverse tables over the string constants below. The round trip is
 * not symmetric for unmapped values: None is written as an empty string, and reading that empty
 * string gives CouldNotDetermine.
 */
using System.Collections.Generic;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.IO;

namespace Ixvalia.Pni.DeviceInformationModel
{
    /// <summary>
    ///  Custom IO actions data class for this module
    /// </summary>
    public class DeviceFamilyIOOperationData : IOActionData
    {
        #region constants

        /// <summary>
        /// Parameter name that both GetActionParameters writes and LoadActionParameters matches, so
        /// renaming it changes the data in both directions.
        /// </summary>
        public const string DeviceFamilyParameterName = "DeviceFamily";

        /// <summary>
        /// Wire strings for each family. The string switch matches them exactly and
        /// case-sensitively, so "msps" does not map to ScalanceMsps.
        /// </summary>
        public const string ScalanceMspsFamily = "MSPS";
        public const string ScalanceMspsWFamily = "MSPS W";
        public const string ScalanceVxWorks300400Family = "VxWorks 300400";
        public const string ScalanceVxWorks200Family = "VxWorks 200";
        public const string ScalanceVxWorks200WFamily = "VxWorks 200W";
        public const string NornedexRosFamily = "ROS";
        public const string NornedexRox2Family = "ROX2";

        #endregion

        /// <summary>
        /// Task actors pass None here, so an outgoing request carries an empty family string.
        /// </summary>
        public DeviceFamilyIOOperationData(DeviceFamily deviceFamily = DeviceFamily.None)
        {
            DeviceFamily = deviceFamily;
        }

        public DeviceFamily DeviceFamily { get; private set; }

        /// <summary>
        /// Always returns exactly one parameter. For example, ScalanceVxWorks200W is sent as
        /// "VxWorks 200W".
        /// </summary>
        public override IList<ActionParameterData> GetActionParameters()
        {
            return new List<ActionParameterData>
            { 
                GetActionParameter(DeviceFamilyParameterName,
                    GetDeviceFamilyString(DeviceFamily))
            };
        }

        /// <summary>
        /// Parameters with other names are ignored. If "DeviceFamily" appears more than once, the
        /// last one wins. If it never appears, the property keeps its previous value.
        /// </summary>
        public override void LoadActionParameters(IList<ActionParameterData> actionParameters)
        {
            foreach (var actionParameter in actionParameters)
            {
                switch (actionParameter.Name)
                {
                    case DeviceFamilyParameterName:
                        DeviceFamily = GetDeviceFamily(actionParameter.Value);
                        break;
                }
            }
        }


        #region Private Member Functions

        /// <summary>
        /// Any string not in the table, including empty or null, falls through to
        /// CouldNotDetermine.
        /// </summary>
        private DeviceFamily GetDeviceFamily(string familyString)
        {
            switch (familyString)
            {
                case ScalanceMspsFamily:
                    return DeviceFamily.ScalanceMsps;
                case ScalanceVxWorks300400Family:
                    return DeviceFamily.ScalanceVxWorks300400;
                case ScalanceVxWorks200Family:
                    return DeviceFamily.ScalanceVxWorks200;
                case ScalanceVxWorks200WFamily:
                    return DeviceFamily.ScalanceVxWorks200W;
                case ScalanceMspsWFamily:
                    return DeviceFamily.ScalanceMspsW;
                case NornedexRosFamily:
                    return DeviceFamily.NornedexROS;
                case NornedexRox2Family:
                    return DeviceFamily.NornedexROX2;
            }

            return DeviceFamily.CouldNotDetermine;
        }

        /// <summary>
        /// None, CouldNotDetermine and any other unlisted enum value all map to string.Empty.
        /// </summary>
        private string GetDeviceFamilyString(DeviceFamily family)
        {
            switch (family)
            {
                case DeviceFamily.ScalanceMsps:
                    return ScalanceMspsFamily;
                case DeviceFamily.ScalanceVxWorks300400:
                    return ScalanceVxWorks300400Family;
                case DeviceFamily.ScalanceVxWorks200:
                    return ScalanceVxWorks200Family;
                case DeviceFamily.ScalanceVxWorks200W:
                    return ScalanceVxWorks200WFamily;
                case DeviceFamily.ScalanceMspsW:
                    return ScalanceMspsWFamily;
                case DeviceFamily.NornedexROS:
                    return NornedexRosFamily;
                case DeviceFamily.NornedexROX2:
                    return NornedexRox2Family;
            }

            return string.Empty;
        }
        #endregion
    }
}
