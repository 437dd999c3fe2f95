/*
 * Picks a parser for one firmware file and records the outcome on the IFirmwareFile it is given.
 * The path's extension, read as a FirmwareFileType, selects the parser, and the OS-aware overload
 * first lets the device operating system route or override that choice. Each public overload turns
 * the exceptions raised during parser selection into a FirmwareParseStatus. It then stamps the
 * path and status onto the file object and returns it, so these cases reach the caller as a result
 * rather than an exception.
 */
using System;
using System.IO;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
    /// <summary>
    /// This class implements logic to parse given firmware file based on it's extension using file parser object.
    /// </summary>
    internal class FirmwareFileParserFactory
    {
        private ILoggerService _Logger;

        public FirmwareFileParserFactory(ILoggerService logger)
        {
            _Logger = logger;
        }

        /// <summary>
        ///  Method to parse given firmware file based on it's file extension by creating appropriate
        ///  file parser and retrieves firmware file parsing status.
        /// </summary>
        public IFirmwareFile ParseFirmwareFile(DeviceOperatingSystem operatingSystem, string fullFileName, IFirmwareFile firmwareFile)
        {
            // Starts as Successful but is replaced on every path that reaches the end: by the
            // parser's own status, by InvalidDeviceOS when no parser is chosen, or by a catch
            // block.
            FirmwareParseStatus status = FirmwareParseStatus.Successful;
            try
            {
                _Logger.Info("Creating file parser object based on file type.");
                IFirmwareFileParser parser = CreateFileParserUsingProtocol(operatingSystem, fullFileName, ref firmwareFile);
                _Logger.Info("Parsing the file");
                if (parser != null)
                {
                    status = parser.ParseFirmwareFile(fullFileName, ref firmwareFile);
                }
                else
                {
                    // A null parser here means the operating system matched no branch, or the
                    // extension's type has no case, and both are reported as InvalidDeviceOS.
                    firmwareFile.HasError = true;
                    status = FirmwareParseStatus.InvalidDeviceOS;
                }
            }
            catch (ArgumentException ex)
            {
                // Enum.Parse throws ArgumentException when the extension names no
                // FirmwareFileType, e.g. "notes.txt" gives "txt".
                _Logger.Error($"Argument Exception: Invalid File Extension {ex.StackTrace}");
                firmwareFile.HasError = true;
                status = FirmwareParseStatus.InvalidFile;
            }
            catch (NullReferenceException ex)
            {
                _Logger.Error($"Argument Null Exception: Invalid Device Os{ex.StackTrace}");
                firmwareFile.HasError = true;
                status = FirmwareParseStatus.InvalidDeviceOS;
            }
            catch (FormatException ex)
            {
                // CreateFileParser throws FormatException deliberately for the rox and tarbz2
                // types, which are reported as Unsupported with HasError false rather than as
                // errors.
                _Logger.Error($"Format Exception: Lad/Bz2 {ex.StackTrace}");
                firmwareFile.HasError = false;
                status = FirmwareParseStatus.Unsupported;
            }
            // Runs after every handled outcome, so the returned object carries the input path and
            // final status; a parser may have replaced firmwareFile through ref, and that
            // replacement is what is returned.
            firmwareFile.FirmwareFilePath = fullFileName;
            firmwareFile.FirmwareFileParseResult = status;
            return firmwareFile;
        }

        /// <summary>
        ///  Method to parse given firmware file based on it's file extension by creating appropriate
        ///  file parser and retrieves firmware file parsing status.
        /// </summary>
        public IFirmwareFile ParseFirmwareFile(string fullFileName, IFirmwareFile firmwareFile)
        {
            FirmwareParseStatus status;
            try
            {
                _Logger.Info("Creating file parser object based on file type.");
                IFirmwareFileParser parser = CreateFileParser(fullFileName, ref firmwareFile);
                _Logger.Info("Parsing the file");
                if (parser != null)
                {
                    status = parser.ParseFirmwareFile(fullFileName, ref firmwareFile);
                }
                else
                {
                    // With no operating system involved, a null parser can only come from an
                    // unmatched type, so it is reported as InvalidFile.
                    firmwareFile.HasError = true;
                    status = FirmwareParseStatus.InvalidFile;
                }
            }
            catch (ArgumentException ex)
            {
                _Logger.Error($"Argument Exception: Invalid File Extension {ex.StackTrace}");
                firmwareFile.HasError = true;
                status = FirmwareParseStatus.InvalidFile;
            }
            catch (FormatException ex)
            {
                _Logger.Error($"Format Exception: Lad/Bz2 {ex.StackTrace}");
                firmwareFile.HasError = false;
                status = FirmwareParseStatus.Unsupported;
            }
            firmwareFile.FirmwareFilePath = fullFileName;
            firmwareFile.FirmwareFileParseResult = status;
            return firmwareFile;
        }

        private FirmwareFileType ParseFileExtension(string fullFileName)
        {
            _Logger.Info("Parsing Firmware file extension from file path");
            string fileExtension = string.Empty;
            // GetExtension returns only the last segment with its dot, so "image.tar.bz2" yields
            // "bz2", and a dotless name such as "Release" yields an empty string.
            fileExtension = Path.GetExtension(fullFileName).Trim('.');

            FirmwareFileType firmwareFileType;
            if (fileExtension == string.Empty)
            {
                firmwareFileType = FirmwareFileType.Release;
            }
            else
            {
                // Parsing ignores case, so "SFW" maps to sfw; an unknown extension throws
                // ArgumentException, which the public methods turn into InvalidFile.
                firmwareFileType = (FirmwareFileType)Enum.Parse(typeof(FirmwareFileType), fileExtension, true);
            }

            return firmwareFileType;
        }

        private IFirmwareFileParser CreateFileParser(string fullFileName, ref IFirmwareFile firmwareFile)
        {
            FirmwareFileType firmwareFileType = ParseFileExtension(fullFileName);
            // Written before the switch, so the type is recorded even when it is then rejected
            // with a FormatException.
            firmwareFile.FirmwareFileType = firmwareFileType;
            IFirmwareFileParser parser = null;

            // Several types share RosFileParser, and the extensionless Release type goes to
            // RoxFileParser; a type without a case leaves parser null.
            switch (firmwareFileType)
            {
                case FirmwareFileType.sfw:
                    parser = new SfwFileParser(_Logger);
                    break;
                case FirmwareFileType.rox:
                    throw new FormatException();
                case FirmwareFileType.fwl:
                    parser = new FwlFileParser(_Logger);
                    break;
                case FirmwareFileType.fw:
                    parser = new RosFileParser(_Logger);
                    break;
                case FirmwareFileType.Release:
                    parser = new RoxFileParser(_Logger);
                    break;
                case FirmwareFileType.fwpk:
                    parser = new RosFileParser(_Logger);
                    break;
                case FirmwareFileType.bz2:
                    parser = new RosFileParser(_Logger);
                    break;
                case FirmwareFileType.tarbz2:
                    throw new FormatException();
            }

            return parser;
        }

        private IFirmwareFileParser CreateFileParserUsingProtocol(DeviceOperatingSystem operatingSystem, string filePath, ref IFirmwareFile firmwareFile)
        {
            IFirmwareFileParser parser = null;

            // WindowsEmbedded, CP1604 and Rox defer to the extension. Linux uses RosFileParser
            // whatever the extension and never sets FirmwareFileType. Any other operating system
            // returns null.
            if( operatingSystem.Equals(DeviceOperatingSystem.WindowsEmbedded) || operatingSystem.Equals(DeviceOperatingSystem.CP1604))
            {
                parser = CreateFileParser(filePath, ref firmwareFile);
            }
            else if(operatingSystem.Equals(DeviceOperatingSystem.Linux))
            {
                parser = new RosFileParser(_Logger);
            }
            else if (operatingSystem.Equals(DeviceOperatingSystem.Rox))
            {
                parser = CreateFileParser(filePath, ref firmwareFile);
            }

            return parser;
        }
    }
}
