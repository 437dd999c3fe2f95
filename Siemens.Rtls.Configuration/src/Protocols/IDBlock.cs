/*
 * Parses an identification record whose layout depends on its first byte. For versions 2 and 3
 * that byte may be the raw number or its ASCII digit. Fields are cut as fixed-width slices, in
 * order, from the record decoded as a string, with dataIndex advancing past each slice. The
 * constructor runs the parse and throws on failure, so an instance always holds a successfully
 * parsed record, which is then read through the getters and AWTFileName.
 */
using System;

namespace Siemens.Rtls.Configuration.Protocols
{
    public class IDBlock
    {
        #region Blockversions

        public class BlockVersion
        {
            public const int V1 = 1;
            public const int V2 = 2;
            public const int V3 = 3;
        }
        #endregion

        /// <summary>
        /// The length check accepts any of these three lengths for any version byte, because the
        /// version is decided only by data[0].
        /// </summary>
        const int Length_IDBlock_V1 = 65; //0 at end
        const int Length_IDBlock_V2 = 82;
        const int Length_IDBlock_V3 = 71;
        /// <summary>
        /// Bit 0 gives Secure and bit 1 gives BrownOut; for example, 0x03 sets both and 0x02 sets
        /// only BrownOut. This byte is read only for version 2, so both flags are false for
        /// versions 1 and 3.
        /// </summary>
        byte _secBrownout ;
        int _Version;

        public int Version {
             get{ return _Version;}
        }

        public string ProjectName{
            get { return _projectName;}
        }

        public string SubSystem{
			get { return _subSystem; }
		}
        public string ProjectNumber {
            get { return _projectNumber; }
        }
        public string SerialNumber{
			get { return _serialNumber; }
		}
        public string SoftwareVersion {
			 get { return _softwareVersion; }
	    }
        public string DataVersion {
            get { return _dataVersion; }
        }
        public string ArticleNumber
        {
            get { return _artNo; }
        }
        public bool BrownOut
        {
            get { return Convert.ToBoolean(this._secBrownout & 2); }
        }
        public bool Secure
        {
            get { return Convert.ToBoolean(this._secBrownout & 1); }
        }
        public string Date {
            get { return _date; }
        }
        public string Time
        {
            get { return _time; }
        }
        public string ProjectNameCPU1
        {
            get { return _projectNameCPU1; }
        }
        public string SubSystemCPU1
        {
            get { return _subSystemCPU1; }
        }
        public string SoftwareVersionCPU1
        {
            get { return _softwareVersionCPU1; }
        }
        public string ProjectNameCPU2
        {
            get { return _projectNameCPU2; }
        }
        public string SubSystemCPU2
        {
            get { return _subSystemCPU2; }
        }
        public string SoftwareVersionCPU2
        {
            get { return _softwareVersionCPU2; }
        }
        public string ProjectNameCPU3
        {
            get { return _projectNameCPU3; }
        }
        public string SubSystemCPU3
        {
            get { return _subSystemCPU3; }
        }
        public string SoftwareVersionCPU3
        {
            get { return _softwareVersionCPU3; }
        }
        public string HardwareID
        {
            get { return _hwID; }
        }

        string _projectName = "";
        string _subSystem = "";
        string _projectNumber = "";
        string _serialNumber = "";
        string _artNo = "";
        string _hwID = "";

        string _date ="";
        string _time ="";
        string _softwareVersion ="";
        string _dataVersion = "";
        string _revision = "";

        string _projectNameCPU1 = "";
        string _subSystemCPU1 = "";
        string _softwareVersionCPU1 = "";

        string _projectNameCPU2 = "";
        string _subSystemCPU2 = "";
        string _softwareVersionCPU2 = "";

        string _projectNameCPU3 = "";
        string _subSystemCPU3 = "";
        string _softwareVersionCPU3 = "";

        /// <summary>
        /// Any record that ParseIDBlock rejects, whether by length or by version byte, ends in an
        /// exception, so a caller never gets a half-filled block.
        /// </summary>
        public IDBlock(byte[] data)
        {
            if(!this.ParseIDBlock(data))
            {
                throw new Exception("IDBlock not parsable");
            }
        }
        public string AWTFileName
        {
            get{
                // Only the dots are removed from DataVersion, and its other padding is kept. A
                // version 1 block leaves all three strings empty, which gives "__.awt".
                return ProjectName.Trim()+"_" +SubSystem.Trim()+"_"
                    +DataVersion.Replace(".","")+".awt";

            }
        }
        #region Public API

        /// <summary>
        /// Writes only the version, project name and software version, the same three fields that
        /// ToString returns.
        /// </summary>
        public void Print()
        {
            Console.WriteLine("\nIDBlock");

            Console.WriteLine("Version: " +Version.ToString());
            Console.WriteLine("Projectname: " +ProjectName);
            Console.WriteLine("Sotwareversion: " +SoftwareVersion);


        }
        public override string ToString()
        {
           return "Project: "+this._projectName +"\nVersion: " +Version.ToString()  +"\nSotwareversion: " +SoftwareVersion;
        }

	    public bool ParseIDBlock(byte[] data)
	    {
		    //Test if the length fits
		    if( data.Length != Length_IDBlock_V1 && data.Length != Length_IDBlock_V2 && data.Length != Length_IDBlock_V3 )
			    return false;

		    // Offset 0 holds the version byte, so fields start at offset 1. Substring offsets are
		    // used as byte offsets, so this layout assumes each byte decodes to one character.
		    var dataIndex = 1;
		    var length=0;

		    var blockString = System.Text.Encoding.Default.GetString(data);

            if (data[0] == 1) // V1
            {
                // Only the version is set here; every string field keeps its empty default.
                this._Version = 1;
            }
            else if (data[0] == 2 || data[0] == '2') // V2
            {
                this._Version = 2;
                // The version 2 layout is 1 + 8 + 4 + 6 + 10 + 8 + 5 + 6 + 11 + 11 + 11 = 81
                // bytes. The flag byte at index 81 is the last byte of the 82-byte block.
                length = 8;
                // In version 2 the project name and article number have all spaces removed, while
                // the other strings keep their padding.
                this._projectName = blockString.Substring(dataIndex, length).Replace(" ", "");
                dataIndex += length;
                length = 4;
                this._subSystem = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 6;
                this._revision = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 10;
                this._date = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 8;
                this._time = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 5;
                this._projectNumber = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 6;
                this._serialNumber = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 11;
                this._softwareVersion = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 11;
                this._dataVersion = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 11;
                this._artNo = blockString.Substring(dataIndex, length).Replace(" ", "");
                dataIndex += length;
                // This length is not used; the flag byte is taken from the array's last index
                // instead of from dataIndex.
                length = 1;
                this._secBrownout = data[data.Length - 1];
            }
            else if (data[0] == 3 || data[0] == '3') // V3
            {
                this._Version = 3;
                // The version 3 layout is 1 + 8 + 4 + three times (8 + 4 + 3) + 6 + 7 = 71 bytes,
                // which matches Length_IDBlock_V3. Only the top-level project name has its spaces
                // removed.
                length = 8;
                this._projectName = blockString.Substring(dataIndex, length).Replace(" ", "");
                dataIndex += length;
                length = 4;
                this._subSystem = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 8;
                this._projectNameCPU1 = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 4;
                this._subSystemCPU1 = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 3;
                // The three version bytes are printed in decimal, so the bytes 2, 10, 5 give
                // "2.10.5".
                this._softwareVersionCPU1 = data[dataIndex].ToString() + "." + data[dataIndex+1].ToString() + "." + data[dataIndex+2].ToString();
                dataIndex += length;
                length = 8;
                this._projectNameCPU2 = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 4;
                this._subSystemCPU2 = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 3;
                this._softwareVersionCPU2 = data[dataIndex].ToString() + "." + data[dataIndex + 1].ToString() + "." + data[dataIndex + 2].ToString();
                dataIndex += length;
                length = 8;
                this._projectNameCPU3 = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 4;
                this._subSystemCPU3 = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 3;
                this._softwareVersionCPU3 = data[dataIndex].ToString() + "." + data[dataIndex + 1].ToString() + "." + data[dataIndex + 2].ToString();
                dataIndex += length;
                length = 6;
                this._serialNumber = blockString.Substring(dataIndex, length);
                dataIndex += length;
                length = 7;
                this._artNo = blockString.Substring(dataIndex, length);
            }
            else
            {
                return false;
            }
		    return true;
	    }
        #endregion
    }
}
