/*
 * Builds firmware images byte by byte in a per-test temporary folder, writes them to disk and runs
 * them through FirmwareFileParsingService, checking the parsed fields of each supported format and
 * the status reported for broken, mistyped or missing input. Two further tests check the action
 * parameters a firmware update produces and the folder and file names FileTransferUtility picks
 * for downloads. Write, Ascii and Block only produce paths and bytes. Parse is the shared check
 * for a successful parse. Dispose removes the folder with everything written into it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Core.Interfaces.Models;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.IO;
using Ixvalia.Pni.IO.FileTransferManagement;
using Ixvalia.Pni.IO.FirmwareManagement;
using Ixvalia.Pni.Logger;
using Microsoft.Extensions.Configuration;
using Xunit;

namespace Ixvalia.Pni.Tests.Firmware
{
    /// <summary>req-parse-firmware-file's parsing and the firmware and download rules behind req-firmware-upload and req-file-download.</summary>
    public class FirmwareFileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test writes into its own temporary
        /// folder, which Dispose deletes recursively.
        /// </summary>
        private readonly string _Dir = Directory.CreateTempSubdirectory("pni-fw").FullName;
        /// <summary>
        /// The logger is built from an empty configuration, so it reads no settings.
        /// </summary>
        private readonly FirmwareFileParsingService _Parser = new(new LoggerService(new ConfigurationBuilder().Build()));

        public void Dispose() => Directory.Delete(_Dir, true);

        private string Write(string name, byte[] content)
        {
            var path = Path.Combine(_Dir, name);
            // The parent folders are created first, so nested names such as rox/dists/rox2/Release
            // can be written in one call.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
            return path;
        }

        private static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);

        /// <summary>
        /// The cast keeps only the low byte of the length, which defaults to data.Length. Padding
        /// is added only when there is data: Block(0x0006, "V1.2.3") is 4 + 6 = 10 bytes, padded
        /// with two zeros to 12, while Block(0x8100, length: 0) stays at its 4 header bytes.
        /// </summary>
        private static byte[] Block(int code, string data = "", int length = -1)
        {
            // Block code (2 bytes, big endian), type, length, then the data padded to a multiple of 4.
            var bytes = new List<byte> { (byte)(code >> 8), (byte)code, 0, (byte)(length < 0 ? data.Length : length) };
            bytes.AddRange(Ascii(data));
            while (data.Length > 0 && bytes.Count % 4 != 0) bytes.Add(0);
            return bytes.ToArray();
        }

        /// <summary>
        /// Only the first entry parsed for the path is checked. The method asserts its status and
        /// that HasError is false, then returns the data for the caller to cast to the format's
        /// concrete type.
        /// </summary>
        private IFirmwareFileData Parse(string path, DeviceOperatingSystem os, FirmwareParseStatus expected)
        {
            var file = _Parser.ParseFirmwareFiles(path, os).First();
            Assert.Equal(expected, file.FirmwareFileParseResult);
            Assert.False(file.HasError);
            return file.FirmwareFileData;
        }

        [Fact]
        public void EachFirmwareFileKindIsReadBackIntoItsData()
        {
            // A full SFW image: the text header with its trailing NUL, then the blocks in
            // sequence. The blocks given length 0 add only their 4 header bytes, and only the
            // version and article number text are asserted.
            var sfw = Ascii("SIMATIC NET FIRMWARE UPDATE\0").Concat(Block(0x8100, length: 0)).Concat(Block(0x000b, "abcd"))
                .Concat(Block(0x8120, length: 0)).Concat(Block(0x0001, length: 0)).Concat(Block(0x0006, "V1.2.3"))
                .Concat(Block(0x8180, length: 0)).Concat(Block(0x8181, length: 0)).Concat(Block(0x0004, "6GK5204-2BB10-2AA3")).ToArray();
            var data = (SfwFirmwareFileData)Parse(Write("a.sfw", sfw), DeviceOperatingSystem.SCALANCE, FirmwareParseStatus.FileParseSuccess);
            // TrimEnd drops NUL bytes, so the comparison holds whether or not the parsed version
            // keeps the block's zero padding.
            Assert.Equal("V1.2.3", data.FirmwareVersion.TrimEnd('\0'));
            Assert.Equal(new[] { "6GK5204-2BB10-2AA3" }, data.ArticleNumbers);
            // A length byte of 43 ('+') and a version whose length is a multiple of 4 (no padding).
            sfw = Ascii("SIMATIC NET FIRMWARE UPDATE\0").Concat(Block(0x8100, length: 0)).Concat(Block(0x000b, new string('a', 43)))
                .Concat(Block(0x8120, length: 0)).Concat(Block(0x0001, length: 0)).Concat(Block(0x0006, "V1.2.3.4"))
                .Concat(Block(0x8180, length: 0)).Concat(Block(0x8181, length: 0)).Concat(Block(0x0004, "6GK5204-2BB10-2AA3")).ToArray();
            // Here the 43-character block is 4 + 43 = 47 bytes, padded to 48. The 8-character
            // version needs no padding (4 + 8 = 12).
            data = (SfwFirmwareFileData)Parse(Write("aligned.sfw", sfw), DeviceOperatingSystem.SCALANCE, FirmwareParseStatus.FileParseSuccess);
            Assert.Equal("V1.2.3.4", data.FirmwareVersion.TrimEnd('\0'));
            Assert.Equal(new[] { "6GK5204-2BB10-2AA3" }, data.ArticleNumbers);

            // The byte 21 equals the length of "SIMATIC-NET FW-Loader". The final 38 equals the
            // length of the two article numbers joined by CRLF (18 + 2 + 18), which the test
            // expects to be split at the line break.
            var fwl = new byte[] { 1, 0, 0x2C, 0x01, 21 }.Concat(Ascii("SIMATIC-NET FW-Loader")).Concat(new byte[] { 1, 9, 0, 0, 0, 0, 0, 38 })
                .Concat(Ascii("6GK5204-2BB10-2AA3\r\n6GK5208-0BA00-2AA3")).ToArray();
            // FWL parsing is expected to report ParsingDone rather than FileParseSuccess.
            var fwlData = (FwlFirmwareFileData)Parse(Write("b.fwl", fwl), DeviceOperatingSystem.SCALANCE, FirmwareParseStatus.ParsingDone);
            Assert.Equal("300", fwlData.FirmwareVersion);
            Assert.Equal(new[] { "6GK5204-2BB10-2AA3", "6GK5208-0BA00-2AA3" }, fwlData.ArticleNumbers);

            // Pads a text field with NULs to a fixed width. The eight fields below come to
            // 16+16+32+32+16+16+16+32 = 176 bytes.
            static byte[] Field(string text, int size) => Ascii(text.PadRight(size, '\0'));
            // After the fields come the bytes 42, 0, 57 and then 77 zeros, 256 bytes in all. The
            // expected board IDs are only "42" and "57", so the zero between them must not become
            // an ID.
            var ros = Field("RC_FlashHeader", 16).Concat(new byte[16]).Concat(Field("RSG2100", 32)).Concat(Field("ROS-CF52_Main_v5.5.0.bin", 32))
                .Concat(Field("v5.5.0", 16)).Concat(Field("Jan 10 2024", 16)).Concat(Field("12:00:00", 16)).Concat(Field("(c)", 32))
                .Concat(new byte[] { 42, 0, 57 }).Concat(new byte[45 + 24 + 8]).ToArray();
            var rosData = (RosFirmwareFileData)Parse(Write("c.fw", ros), DeviceOperatingSystem.ROS, FirmwareParseStatus.FileParseSuccess);
            Assert.Equal("ROS-CF52_Main_v5.5.0.bin", rosData.FileName);
            Assert.Equal("v5.5.0", rosData.FirmwareVersion.TrimEnd('\0'));
            Assert.Equal(new[] { "42", "57" }, rosData.BoardIDs);

            // A ROX image folder: the Release file below "dists" is found and read.
            Write("rox/dists/rox2/Release", Ascii("Origin: RX\nLabel: ROX II\nSuite: rox2\nCodename: v2.16\nDate: Mon, 01 Jan 2024\n" +
                "Architectures: powerpc\nComponents: main\nDescription: ROX 2.16.0\nMD5Sum:\n 0123 456 main/Packages\n"));
            // The path given is the image folder, not the Release file. Assert.Single on the next
            // line checks that the folder yields exactly one parsed entry.
            var roxData = (RoxFirmwareFileData)Parse(Path.Combine(_Dir, "rox"), DeviceOperatingSystem.ROX2, FirmwareParseStatus.FileParseSuccess);
            Assert.Single(_Parser.ParseFirmwareFiles(Path.Combine(_Dir, "rox"), DeviceOperatingSystem.ROX2));
            // Each Release line's value after the colon is expected in the property of the same
            // name. The Date line and the MD5Sum list are not asserted.
            Assert.Equal(("RX", "ROX II", "rox2", "v2.16", "powerpc", "main", "ROX 2.16.0"),
                (roxData.Origin, roxData.Label, roxData.Suite, roxData.Codename, roxData.Architectures, roxData.Components, roxData.Description));
        }

        [Fact]
        public void InvalidFirmwareFilesAreReportedAsErrors()
        {
            (string Path, DeviceOperatingSystem Os, FirmwareParseStatus Status)[] cases =
            {
                (Write("bad.sfw", Ascii("SIMATIC NET FIRMWARE UPDATX\0\0\0\0\0")), DeviceOperatingSystem.SCALANCE, FirmwareParseStatus.InFileCorrupt),
                (Write("bad.fwl", new byte[] { 1, 0, 0x2C, 0x01, 3, 65, 66, 67 }), DeviceOperatingSystem.SCALANCE, FirmwareParseStatus.FirmwareFileInvalid),
                (Write("bad.fw", new byte[64]), DeviceOperatingSystem.ROS, FirmwareParseStatus.InFileCorrupt),
                (Write("x/dists/Release", Ascii("MD5Sum:\n 0123 456 main\n")), DeviceOperatingSystem.ROX2, FirmwareParseStatus.InFileCorrupt),
                (Write("a.txt", Ascii("text")), DeviceOperatingSystem.SCALANCE, FirmwareParseStatus.InvalidFile),
                (Write("a.sfw2", Ascii("text")), DeviceOperatingSystem.RFID, FirmwareParseStatus.InvalidDeviceOS),
                (Path.Combine(_Dir, "missing.sfw"), DeviceOperatingSystem.SCALANCE, FirmwareParseStatus.InvalidPath),
            };
            foreach (var (path, os, status) in cases)
            {
                var file = _Parser.ParseFirmwareFiles(path, os).First();
                // The path is the assertion message, so a failure names the case.
                Assert.True(file.HasError, path);
                Assert.Equal(status, file.FirmwareFileParseResult);
            }
        }

        [Fact]
        public void FirmwareFileNameCarriesTheTargetVersionOnlyForRox2OverHttp()
        {
            // Builds an update for no devices with one file, target version 2.16.0 and
            // TransferTimeout 300, then reads back the file name and timeout parameters. Single
            // fails if either parameter is missing or repeated.
            string FileName(PniFileTransferProtocol protocol, bool isRoxVersionGreater, out string timeout)
            {
                var update = new PniFirmwareUpdate(new List<IDevice>(), "127.0.0.1", "69", new List<string> { "MMP.bin" }, protocol,
                    targetVersion: "2.16.0", isRoxVersionGreater: isRoxVersionGreater) { TransferTimeout = "300" };
                var parameters = new FirmwareUpdateIOOperationData(update).GetActionParameters();
                timeout = parameters.Single(p => p.Name == FirmwareUpdateIOOperationData.TransferTimeoutParameterName).Value;
                return parameters.Single(p => p.Name == FirmwareUpdateIOOperationData.FileNameParameterName).Value;
            }

            Assert.Equal("MMP.bin", FileName(PniFileTransferProtocol.Tftp, false, out var timeout));
            Assert.Equal("300", timeout);
            // Over HTTP without isRoxVersionGreater, the target version is appended after " | ".
            // The timeout also becomes 2100 instead of the 300 set on the update.
            Assert.Equal("MMP.bin | 2.16.0", FileName(PniFileTransferProtocol.Http, false, out timeout));
            Assert.Equal("2100", timeout);
            // With isRoxVersionGreater set, HTTP keeps the plain file name.
            Assert.Equal("MMP.bin", FileName(PniFileTransferProtocol.Http, true, out _));
        }

        [Fact]
        public void DownloadedFilesAreNamedAfterTheDeviceInTheChosenFolder()
        {
            // The third argument, plc-1, is the name the PortName choice yields below. DeviceName
            // "sw/1" holds a slash that must not reach a file name.
            var device = new DeviceScanData("DCP", "x", "plc-1", IPAddress.Parse("192.168.0.10"), IPAddress.Parse("255.255.255.0"),
                IPAddress.Any, PhysicalAddress.Parse("00-11-22-33-44-55"), null, null)
            { DeviceFamily = DeviceFamily.ScalanceMsps, DeviceName = "sw/1" };
            // Every download asks for Configuration only; the file type passed to GenerateFilePath
            // is what decides each name.
            PniFileDownload Download(bool subFolder, bool date, ExtendFileNameWith with) =>
                new(device, new List<FilesToTransfer> { FilesToTransfer.Configuration }, _Dir, subFolder, date, with);

            // A sub folder named after the device (a number is added when it exists); inside it the file is named by type.
            FileTransferResult result = null;
            var download = Download(true, false, ExtendFileNameWith.IPAddress);
            // The first call creates the folder named by the IP address and sets result to
            // successful. The second call finds that folder existing and returns the _(1) variant.
            var folder = FileTransferUtility.GenerateFolderPath(download, ref result);
            Assert.Equal(Path.Combine(_Dir, "192.168.0.10"), folder);
            Assert.True(Directory.Exists(folder) && result.IsSuccessFul);
            Assert.Equal(Path.Combine(_Dir, "192.168.0.10_(1)"), FileTransferUtility.GenerateFolderPath(download, ref result));
            var file = FileTransferUtility.GenerateFilePath(download, FilesToTransfer.Configuration, folder);
            Assert.Equal(Path.Combine(folder, "Configuration.conf"), file);
            // Creating the file makes the next call return Configuration_(1).conf, the same
            // numbering used for folders.
            File.WriteAllText(file, "");
            Assert.Equal(Path.Combine(folder, "Configuration_(1).conf"), FileTransferUtility.GenerateFilePath(download, FilesToTransfer.Configuration, folder));

            // Without a sub folder the name starts with the chosen device value (invalid characters dropped), then the date.
            var logs = FileTransferUtility.GenerateFilePath(Download(false, true, ExtendFileNameWith.DeviceName), FilesToTransfer.Logs, _Dir);
            // The date part is read from FileTransferUtility.TestDateTime, so the expected name
            // matches the generated one.
            Assert.Equal(Path.Combine(_Dir, $"sw1_{FileTransferUtility.TestDateTime}_Logs.csv"), logs);
            Assert.Equal(Path.Combine(_Dir, "plc-1_Lldp.txt"), FileTransferUtility.GenerateFilePath(Download(false, false, ExtendFileNameWith.PortName), FilesToTransfer.Lldp, _Dir));
            // The MAC address appears as twelve hex digits with its dashes removed.
            Assert.Equal(Path.Combine(_Dir, "001122334455_Images.bin"), FileTransferUtility.GenerateFilePath(Download(false, false, ExtendFileNameWith.MACAddress), FilesToTransfer.Images, _Dir));

            // VxWorks devices have their own extensions; a file type they do not have gets no path.
            device.DeviceFamily = DeviceFamily.ScalanceVxWorks300400;
            // With an external server the whole path is cut to the device's 32 characters.
            Assert.Equal(Path.Combine(_Dir, "plc-1_Configuration".Substring(0, 32 - _Dir.Length - 5) + ".cfg"),
                FileTransferUtility.GenerateExternalFilePath(Download(false, false, ExtendFileNameWith.PortName), FilesToTransfer.Configuration));
            // Images has no VxWorks extension, so the path is empty. In the external case above,
            // the cut keeps 32 − _Dir.Length − 5 characters, so that the separator (1) and ".cfg"
            // (4) bring the whole path to exactly 32.
            Assert.Equal(string.Empty, FileTransferUtility.GenerateFilePath(Download(false, false, ExtendFileNameWith.IPAddress), FilesToTransfer.Images, _Dir));
        }
    }
}
