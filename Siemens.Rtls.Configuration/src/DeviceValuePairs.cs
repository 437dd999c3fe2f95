using System;
using System.Collections.Generic;
using System.Text;

namespace Siemens.Rtls.Configuration
{
    public struct DeviceValuePairs
    {
        private List<string> _parameters;
        private List<object> _value;
        public List<string> Parameters
        {
            get { return _parameters; }
            private set { _parameters = value; }
        }
        public List<object> Values
        {
            get { return _value; }
            private set { _value = value; }
        }

        public Dictionary<string, object> ParamAndValues;

        public void Add(string paramater, string value)
        {
            Parameters.Add(paramater);
            Values.Add(value);
            ParamAndValues.Add(paramater, value);
        }

        public override string ToString()
        {
            string returnString = "";

            if (Parameters == null || Values == null)
            {
                return "Empty params and values list";
            }

            if (Parameters.Count != Values.Count || Parameters.Count == 0)
            {
                return "parameter count and value cout does not match";
            }
            for (int i = 0; i < Parameters.Count; i++)
            {
                string value = null;
                if (Values[i] is byte[])
                {
                    value = Encoding.ASCII.GetString((byte[])Values[i]);
                }
                else
                {
                    value = Values[i]?.ToString();
                }
                returnString += $"{{parameter: \"{Parameters[i]}\", value: {value}}}; ";
            }
            return returnString;
        }

        public DeviceValuePairs(List<string> parameters, List<object> values)
        {
            ParamAndValues = new Dictionary<string, object>();
            if (parameters.Count != values.Count)
            {
                Parameters = null;
                Values = null;
                return;
            }

            for (int i = 0; i < parameters.Count; i++)
            {
                string value = null;
                if (values[i] == null)
                {
                    value = null;
                }
                else if (values[i] is byte[])
                {
                    value = Encoding.ASCII.GetString((byte[])values[i]);
                }
                else
                {
                    value = values[i].ToString();
                }
                ParamAndValues.Add(parameters[i], value);
            }

            Parameters = parameters;
            Values = values;
        }
    }
}
