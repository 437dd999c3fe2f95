/*
 * Reflection-driven action data. A subclass fills PropertyMap in its constructor with pairs of
 * parameter name and property name, and both directions walk that map instead of hand-written
 * switches. Properties are looked up on T, so T must be the subclass itself.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Ixvalia.Pni.IO
{
    public abstract class IOActionDataGeneric<T> : IIOActionData
    {
        protected IDictionary<string, string> PropertyMap { get; } = new Dictionary<string, string>();

        public virtual IList<ActionParameterData> GetActionParameters()
        {
            var resultList = new List<ActionParameterData>();

            foreach (var keyValuePair in PropertyMap)
            {
                // A mapped name with no public property on T is skipped without error.
                var propertyInfo = typeof(T).GetProperty(keyValuePair.Value);
                if (propertyInfo != null)
                {
                    // Convert.ToString returns an empty string for a null property value.
                    var paramValue = Convert.ToString(propertyInfo.GetValue(this));
                    var actionParameterData = GetActionParameter(keyValuePair.Key, paramValue);
                    resultList.Add(actionParameterData);
                }
            }

            return resultList;
        }

        public virtual void LoadActionParameters(IList<ActionParameterData> actionParameters)
        {
            foreach (var actionParameter in actionParameters)
            {
                foreach (var keyValuePair in PropertyMap)
                {
                    var propertyInfo = typeof(T).GetProperty(keyValuePair.Value);

                    // The comparison is ordinal and case-sensitive, and a null Name throws here.
                    // Unmatched names are ignored, and duplicate input names let the last value
                    // win.
                    if (propertyInfo != null && actionParameter.Name.Equals(keyValuePair.Key))
                    {
                        propertyInfo.SetValue(this, actionParameter.Value);
                        break;
                    }
                }
            }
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

    }
}
