/*
 * Checks the helpers that need no host: station name encoding and decoding, reading IP ranges from
 * a file, the salted password hash, and the round trip of a scanned device through transfer data.
 * Each test uses fixed inputs and deletes any temp file it writes.
 */
using System;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using Ixvalia.Pni.Converters;
using Ixvalia.Pni.Core.Interfaces.Enums;
using Ixvalia.Pni.Core.Model;
using Ixvalia.Pni.Utilities;
using Ixvalia.Pni.Utilities.Converters;
using Xunit;

namespace Ixvalia.Pni.Tests.Core
{
    public class CoreRulesTests
    {
        [Fact]
        public void StationNameEncodingKeepsValidNamesAndEncodesOthers()
        {
            Assert.Equal(ProfinetNameConversionStatus.Success, StationNameConverter.EncodeStationName("PLC-1", out var plain));
            // The valid name comes back lowercased.
            Assert.Equal("plc-1", plain);
            // The service's success case must be the converter's success.
            Assert.Equal(ProfinetNameConversionStatus.UnchangedValidName, ProfinetNameConversionStatus.Success);

            // An underscore is not allowed in a PROFINET station name, so the name is encoded, and
            // decoding must give back the original.
            Assert.Equal(ProfinetNameConversionStatus.Success, StationNameConverter.EncodeStationName("presse_1", out var escaped));
            Assert.StartsWith("presse", escaped);
            Assert.NotEqual("presse_1", escaped);
            Assert.Equal(ProfinetNameConversionStatus.Success, StationNameConverter.DecodePnNameOfStation(escaped, out var decoded));
            Assert.Equal("presse_1", decoded);
            // A name read from a buffer padded with NULs.
            Assert.Equal(ProfinetNameConversionStatus.Success, StationNameConverter.DecodePnNameOfStation(escaped + "\0\0\0", out decoded));
            Assert.Equal("presse_1", decoded);

            // 300 characters exceed the length limit after encoding; on that failure the out value
            // is null.
            Assert.Equal(ProfinetNameConversionStatus.ProfinetNameLengthAfterConversionIsExceeded,
                StationNameConverter.EncodeStationName(new string('a', 300), out var tooLong));
            Assert.Null(tooLong);
        }

        [Fact]
        public void IpRangeFileKeepsOnlyValidRanges()
        {
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            File.WriteAllLines(file, new[] { "192.168.0.1-192.168.0.9", "not an address", "10.0.0.0/8;172.16.0.1" });
            try
            {
                var result = IPRangeValidatorUtility.ValidateIpRange(file);
                Assert.True(result.IsValidFile && result.FileHasData && result.IsValid);
                // Entries split at semicolons, the invalid line is dropped and the rest are joined
                // by commas in file order.
                Assert.Equal("192.168.0.1-192.168.0.9,10.0.0.0/8,172.16.0.1", result.IpRange);
            }
            finally
            {
                File.Delete(file);
            }

            // A missing file gives neither a valid file nor a valid range, rather than an
            // exception.
            var missing = IPRangeValidatorUtility.ValidateIpRange("/nonexistent/ranges.csv");
            Assert.False(missing.IsValidFile || missing.IsValid);
            Assert.False(IPRangeValidatorUtility.ValidateIpRange(string.Empty).IsValid);
        }

        [Fact]
        public void PasswordHashIsSaltedSha256WithSaltAppended()
        {
            var hash = PersisenceUtils.CalculateHash("admin", "salt");
            var bytes = Convert.FromBase64String(hash);
            // SHA-256 gives 32 bytes, and the 4 UTF-8 bytes of the salt follow them.
            Assert.Equal(32 + 4, bytes.Length);
            Assert.Equal("salt", System.Text.Encoding.UTF8.GetString(bytes, 32, 4));
            Assert.Equal(hash, PersisenceUtils.CalculateHash("admin", "salt"));
            // Both salt and password change the hash, and the password is case sensitive.
            Assert.NotEqual(hash, PersisenceUtils.CalculateHash("admin", "pepper"));
            Assert.NotEqual(hash, PersisenceUtils.CalculateHash("Admin", "salt"));
        }

        [Fact]
        public void TransferDataRoundTripKeepsAddresses()
        {
            var device = new DeviceScanData("Dcp", "Siemens", "plc-1", IPAddress.Parse("192.168.0.10"),
                IPAddress.Parse("255.255.255.0"), IPAddress.Parse("192.168.0.1"),
                PhysicalAddress.Parse("00-1B-1B-01-02-03"), null, null);

            // Converts to a transfer object and back to the model; the addresses must come out
            // equal.
            var copy = new TransferData { Value = device.ToTransferObjectData() }.ToModel<DeviceScanData>();

            Assert.Equal("plc-1", copy.NameOfStation);
            Assert.Equal(device.IpAddress, copy.IpAddress);
            Assert.Equal(device.Gateway, copy.Gateway);
            Assert.Equal(device.MacAddress, copy.MacAddress);
        }
    }
}
