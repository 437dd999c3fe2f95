using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Siemens.Rtls.Configuration.Communication;
using Siemens.Rtls.Configuration.Protocols;

namespace Siemens.Rtls.Configuration.DevicePropteries
{
    /// <summary>
    /// The dataset's description element: project, subproject and version.
    /// </summary>
    public class Properties
    {
        public string Projectname { get; private set; }
        public string SubProjectname { get; private set; }
        public string MainVersion { get; private set; }
        public string Subversion { get; private set; }

        public Properties(XmlNode node)
        {
            foreach (XmlAttribute attrib in node.Attributes)
            {
                switch (attrib.Name)
                {
                    case "projectname":
                        Projectname = attrib.Value;
                        break;
                    case "subprojectname":
                        SubProjectname = attrib.Value;
                        break;
                    case "mainversion":
                        MainVersion = attrib.Value;
                        break;
                    case "subversion":
                        Subversion = attrib.Value;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The sort element of a dataset group: the name of the field its parameters are ordered by.
    /// </summary>
    public class Sort
    {
        public string By { get; private set; }

        public Sort(XmlNode node)
        {
            By = node.Attributes?["by"]?.Value;
        }
    }

    /// <summary>
    /// One named device value. It is read with one call of its group's read APK, whose answer data
    /// is the value, and written with calls of the group's write APK: Parameter1 is the ID,
    /// Parameter2 the offset and Parameter3 the next four bytes of the value, big-endian.
    /// </summary>
    public class Parameter
    {
        public string Varname { get; private set; }
        public int ID { get; private set; }
        private DataSetGroup Group;

        public Parameter(XmlNode node, DataSetGroup group)
        {
            ID = -1;
            Group = group;

            foreach (XmlAttribute attrib in node.Attributes)
            {
                switch (attrib.Name)
                {
                    case "varname":
                        Varname = attrib.Value;
                        break;
                    case "id":
                        ID = Convert.ToInt32(attrib.Value);
                        break;
                }
            }
        }

        public IEnumerable<Command> Commands()
        {
            yield return new Command(SMGR.ServiceTypes.DIAG, SMGR.Commands.CALL_SAPK, (byte)Group.Read, (short)ID);
        }

        public IEnumerable<Command> SetValueCommands(byte[] values)
        {
            for (int offset = 0; offset < values.Length; offset += 4)
            {
                uint part = 0;
                for (int i = 0; i < 4; i++)
                    part = (part << 8) | (offset + i < values.Length ? values[offset + i] : 0u);

                yield return new Command(SMGR.ServiceTypes.DIAG, SMGR.Commands.CALL_SAPK, (byte)Group.Write, (short)ID, (short)offset, part);
            }
        }

        public KeyValuePair<string, byte[]> GetValue(List<Message> messages)
        {
            var value = messages.Distinct().Where(m => m.IncomingMessage != null).SelectMany(m => m.IncomingMessage.ParsedData.PayLoad);
            return new KeyValuePair<string, byte[]>(Varname, value.ToArray());
        }
    }
}
