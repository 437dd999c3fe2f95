/*
 * Adds recording and replay to network discovery: live packets can be written to a capture file,
 * and a scan interface can be built from such a file. CaptureToFile sets the path, hooks the
 * packet handler and opens the writer. The overridden handler then writes each packet before
 * passing it to base discovery. The writer must be open before that handler runs.
 */
using System.IO;
using System.Threading;
using Ixvalia.Pni.Discovery.Interfaces;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.Logger;
using Ixvalia.Pni.Rtls.Interfaces;
using SharpPcap;
using SharpPcap.LibPcap;

namespace Ixvalia.Pni.Discovery
{
    public class NetworkDiscoveryVirtual : NetworkDiscovery, INetworkDiscoveryVirtual
    {
        #region Members

        CaptureFileWriterDevice _CaptureFileWriter;
        string _LogFile = null;

        #endregion

        #region

        public NetworkDiscoveryVirtual(
            IIOService ioService, 
            IRtlsConfigService rtlsConfigService, 
            ILoggerService logger)
            : base(ioService, rtlsConfigService, logger)
        {}

        public void CaptureToFile(IScanInterface scanInterface, string fileToSave)
        {
            _LogFile = fileToSave;
            // Creates an empty file when none exists, then opens the writer over it.
            if (!File.Exists(_LogFile))
            {
                FileStream fileStream = File.Create(_LogFile);
                Thread.Sleep(200);
                fileStream.Close();
            }

            scanInterface.CaptureDevice.OnPacketArrival += CaptureDeviceOnOnPacketArrival;
            _CaptureFileWriter = new CaptureFileWriterDevice(_LogFile, FileMode.OpenOrCreate);
            _CaptureFileWriter.Open(scanInterface.CaptureDevice as LibPcapLiveDevice);
        }

        public IScanInterface GetScanInterfaceFromFile(string file)
        {
            // Builds the scan interface from a file reader instead of a live device.
            return ScanInterface.InitializeScanInterfaceFromFile(new CaptureFileReaderDevice(file));
        }

        protected override void CaptureDeviceOnOnPacketArrival(object sender, PacketCapture e)
        {
            RawCapture rawPacket = e.GetPacket();
            _CaptureFileWriter.Write(rawPacket);
            // Recording adds to normal processing, so discovery still sees every packet.
            base.CaptureDeviceOnOnPacketArrival(sender, e);
        }
        #endregion
    }
}
