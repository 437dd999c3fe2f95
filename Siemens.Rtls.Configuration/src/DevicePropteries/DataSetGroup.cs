/*
 * Loads a device's parameter description from an XML file embedded in the assembly and turns it
 * into an object tree. Dataset reads the root element's version attributes. It then builds one
 * Properties object from the description child and one DataSetGroup per dataset_group child. Each
 * DataSetGroup reads its own access attributes and builds Parameter objects from its param
 * children, passing itself to each one. The lookup members on Dataset then walk the groups in
 * document order, and the parameters inside each group in their order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using System.IO;
using Siemens.Rtls.Configuration.Protocols;

namespace Siemens.Rtls.Configuration.DevicePropteries
{
    public class Dataset
    {
        public Properties Description;
        public List<DataSetGroup> DataSetGroups;
        public int MainVersion;
        public int Subversion;
        public int Revision;

        public Dataset(string FileName)
        {
            // The resource name is built from a fixed prefix and suffix, so FileName "X" resolves
            // to "Siemens.Rtls.Configuration.XML.X_subset.xml"; when no resource has that name the
            // call returns null, which the next check turns into an exception.
            Stream src = Assembly.GetExecutingAssembly().GetManifestResourceStream("Siemens.Rtls.Configuration.XML." + FileName + "_subset.xml");

            if (src == null)
                throw new Exception("XML resource was mot found. Check for latest firmware libraries.");

            StreamReader reader = new StreamReader(src);
            var doc = new XmlDocument();
            // The whole stream is read into one string before parsing, and malformed XML makes
            // LoadXml throw an XmlException.
            doc.LoadXml(reader.ReadToEnd());
            DataSetGroups = new List<DataSetGroup>();

            //Höhere Ebene
            foreach (XmlAttribute attr in doc.DocumentElement.Attributes)
            {
                switch (attr.Name)
                {
                    case "mainversion":
                        // Convert.ToInt32 throws a FormatException for non-numeric text, and a
                        // version attribute that is absent leaves its field at 0.
                        MainVersion = Convert.ToInt32(attr.Value);
                        break;

                    case "subversion":
                        Subversion = Convert.ToInt32(attr.Value);
                        break;

                    case "revision":
                        Revision = Convert.ToInt32(attr.Value);
                        break;

                    // Any other root attribute is only logged to the console and otherwise
                    // ignored.
                    default:
                        Console.WriteLine("Unknown Attribute in dataset found");
                        break;
                }
            }

            // Enumerating an XmlNode yields only its direct children. LoadXml drops whitespace by
            // default, but an XML comment under the root has the name "#comment", so it reaches
            // the else branch and throws.
            foreach (XmlNode node in doc.DocumentElement)
            {
                if (node.Name == "description")
                {
                    // If several description children appear, the last one replaces the earlier
                    // ones.
                    Description = new Properties(node);
                }
                else if (node.Name == "dataset_group")
                {
                    DataSetGroup dataSet = new DataSetGroup(node, this);
                    DataSetGroups.Add(dataSet);
                }
                else
                {
                    throw new Exception("Unknown DataSetGroup");
                }
            }
        }

        /// <summary>
        /// Recomputed on every read by summing the Parameters count of each group, so parameters
        /// that DataSetGroup discarded for ID -1 are not counted.
        /// </summary>
        public int ParameterCount
        {
            get
            {
                int count = 0;
                foreach (DataSetGroup group in DataSetGroups)
                    count += group.Parameters.Count;

                return count;
            }
        }

        /// <summary>
        /// Builds a new list on every read, in group order and then parameter order; duplicate and
        /// null Varname values are kept as they are.
        /// </summary>
        public List<string> AllVarNames
        {
            get
            {
                List<string> varnames = new List<string>();

                foreach (DataSetGroup group in DataSetGroups)
                {
                    foreach (Parameter p in group.Parameters)
                    {
                        varnames.Add(p.Varname);
                    }
                }

                return varnames;
            }
        }

        /// <summary>
        /// Linear search that returns the first parameter whose Varname equals varName by ordinal
        /// comparison, so with duplicate names the earlier group wins; it returns null when nothing
        /// matches or when the public DataSetGroups field has been set to null.
        /// </summary>
        public Parameter GetParamaterByVarName(string varName)
        {
            if (DataSetGroups == null)
                return null;

            foreach (DataSetGroup group in DataSetGroups)
            {
                foreach (Parameter p in group.Parameters)
                {
                    if (p.Varname == varName)
                        return p;
                }
            }

            return null;
        }
    }
    public class DataSetGroup
    {
        public string Name { get; private set; }
        public List<Parameter> Parameters;
        public int Read { get; private set; }
        public int Write { get; private set; }
        public int Execute { get; private set; }

        public int BapkRead { get; private set; }
        public int BapkWrite { get; private set; }

        public Sort Sorting;
        private Dataset Parent;

        /// <summary>
        /// Numeric properties start at -1 and Name at "", and those values remain for any attribute
        /// the XML does not supply; a present attribute that is not numeric makes Convert.ToInt32
        /// throw.
        /// </summary>
        public DataSetGroup(XmlNode node, Dataset parent)
        {
            Name = "";
            Read = -1;
            Write = -1;
            Execute = -1;
            BapkRead = -1;
            BapkWrite = -1;
            Parameters = new List<Parameter>();
            Parent = parent;

            foreach (XmlAttribute attrib in node.Attributes)
            {
                switch (attrib.Name)
                {
                    case "name":
                        Name = attrib.Value;
                        break;
                    case "read":
                        Read = Convert.ToInt32(attrib.Value);
                        break;
                    case "write":
                        Write = Convert.ToInt32(attrib.Value);
                        break;
                    case "execute":
                        Execute = Convert.ToInt32(attrib.Value);
                        break;
                    case "bapkread":
                        BapkRead = Convert.ToInt32(attrib.Value);
                        break;
                    case "bapkwrite":
                        BapkWrite = Convert.ToInt32(attrib.Value);
                        break;
                    default:
                        Console.WriteLine("Unknown Attribute in DataSetGroup found");
                        break;
                }
            }

            // Unlike Dataset, unknown child elements are skipped silently here, and a later sort
            // child replaces an earlier one.
            foreach (XmlNode child in node)
            {
                switch (child.Name)
                {
                    case "sort":
                        Sorting = new Sort(child);
                        break;
                    case "param":
                        Parameter p = new Parameter(child, this);
                        // Parameters whose parsed ID is -1 are dropped, so they never show up in
                        // ParameterCount, AllVarNames or GetParamaterByVarName.
                        if (p.ID != -1)
                        {
                            Parameters.Add(p);
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
