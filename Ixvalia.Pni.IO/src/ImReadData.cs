/*
 * Maps article number, firmware version and serial number to properties through the
 * reflection-based base class, so the three values are emitted and loaded by their parameter
 * names.
 */
namespace Ixvalia.Pni.IO
{
    public class ImReadData : IOActionDataGeneric<ImReadData>
    {
        private const string ArticleNumberParameterName = "Article number";
        private const string FirmwareVersionParameterName = "Firmware version";
        private const string SerialNumberParameterName = "Serial number";
        
        public ImReadData()
        {
            PropertyMap.Add(ArticleNumberParameterName, "ArticleNumber");
            PropertyMap.Add(FirmwareVersionParameterName, "FirmwareVersion");
            PropertyMap.Add(SerialNumberParameterName, "SerialNumber");
        }
        public string ArticleNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public string SerialNumber { get; set; }
    }
}
