/*
 * Opens a ROS firmware image, checks that its header id appears at the start or at offset 1024,
 * and reads the fixed-layout header that follows into a new RosFirmwareFileData. ParseFirmwareFile
 * owns the reader for the length of one call: it runs ValidateFile, then ParseRosFile, on the same
 * stream position. It maps each caught exception to a FirmwareParseStatus and sets HasError. The
 * parsed data reaches the caller only on success.
 */
using System;
using System.IO;
using Ixvalia.Pni.IO.Common;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
    internal class RosFileParser : IRosFileParser, IFirmwareFileParser, IDisposable
    {
        /// <summary>
        /// Opened anew on each ParseFirmwareFile call and released by Dispose on every handled
        /// exit.
        /// </summary>
        private BinaryReader _RosFileHandler;

        private const string RosFileHeader = "RC_FlashHeader";

        /// <summary>
        /// Replaced on each parse and handed to the caller only after both validation and parsing
        /// succeed.
        /// </summary>
        private RosFirmwareFileData _RosFirmwareFileData;

        private readonly ILoggerService _Logger;

        public RosFileParser(ILoggerService logger)
        {
            _Logger = logger;
        }

        public FirmwareParseStatus ParseFirmwareFile(string fullFileName, ref IFirmwareFile rosFirmwareFile)
        {
            try
            {
                // File.OpenRead reports a missing file or directory with exceptions derived from
                // IOException, so those cases return ErrorOccured.
                _RosFileHandler = new BinaryReader(File.OpenRead(fullFileName));
                _RosFirmwareFileData = new RosFirmwareFileData();
            }
            catch (IOException exception)
            {
                _Logger.Error("IO Exception: " + exception.StackTrace);
                rosFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.ErrorOccured;
            }
            catch (UnauthorizedAccessException exception)
            {
                _Logger.Error("Unauthorized Access Exception: " + exception.StackTrace);
                rosFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.AccessDenied;
            }

            try
            {
                // The order is required because ValidateFile leaves the stream just past the
                // 16-character header id, which is where ParseRosFile starts its sequential reads.
                ValidateFile();
                ParseRosFile();
            }
            catch (FormatException exception)
            {
                _Logger.Error("Format Exception: File is Invalid " + exception.StackTrace);
                rosFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.InFileCorrupt;
            }
            catch (IOException exception)
            {
                _Logger.Error("IO Exception: " + exception.StackTrace);
                rosFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.ErrorOccured;
            }
            catch (ArgumentException exception)
            {
                _Logger.Error("Argument Exception: " + exception.StackTrace);
                rosFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.ErrorOccured;
            }

            _RosFileHandler.Close();
            Dispose();

            rosFirmwareFile.FirmwareFileData = _RosFirmwareFileData;
            _Logger.Info(fullFileName + " parsed successfully");
            rosFirmwareFile.HasError = false;
            return FirmwareParseStatus.FileParseSuccess;
        }

        public void ValidateFile()
        {
            _Logger.Info("Validating the file");
            // Start with the base address of the file
            _RosFirmwareFileData.HeaderId = new string(_RosFileHandler.ReadChars(16)).Trim(new char[] { '\0' });
            if (_RosFirmwareFileData.HeaderId != RosFileHeader)
            {
                // If the id is not at offset 0, the method tries a second, fixed position at
                // offset 1024 before rejecting the file.
                _RosFileHandler.BaseStream.Seek(1024, SeekOrigin.Begin);
                _RosFirmwareFileData.HeaderId = new string(_RosFileHandler.ReadChars(16)).Trim(new char[] { '\0' });
                if (_RosFirmwareFileData.HeaderId != RosFileHeader)
                {
                    throw new FormatException();
                }
            }
        }

        public void Dispose()
        {
            Dispose(true); // as a service to those who might inherit from us
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the reader, and through it the file stream, is released here; a false argument
        /// releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_RosFileHandler != null)
                    _RosFileHandler.Dispose();
            }
        }

        private void ParseRosFile()
        {
            _RosFirmwareFileData.HeaderVersion = _RosFileHandler.ReadUInt32();
            _RosFirmwareFileData.FileSize = _RosFileHandler.ReadUInt32();
            _RosFirmwareFileData.FileFlags = _RosFileHandler.ReadUInt32();
            _RosFirmwareFileData.SoftwareDesc = _RosFileHandler.ReadUInt32();

            // Only FileName has its trailing NULs removed; the other fixed-width text fields keep
            // their padding.
            _RosFirmwareFileData.PlatformName = new string(_RosFileHandler.ReadChars(32));
            _RosFirmwareFileData.FileName = new string(_RosFileHandler.ReadChars(32)).TrimEnd(new char[] { '\0' });
            _RosFirmwareFileData.FirmwareVersion = new string(_RosFileHandler.ReadChars(16));
            _RosFirmwareFileData.FileDate = new string(_RosFileHandler.ReadChars(16));
            _RosFirmwareFileData.FileTime = new string(_RosFileHandler.ReadChars(16));
            _RosFirmwareFileData.Copyright = new string(_RosFileHandler.ReadChars(32));
            byte[] ReadBytes = _RosFileHandler.ReadBytes(48);
            _RosFirmwareFileData.Reserved = new string(_RosFileHandler.ReadChars(24));
            _RosFirmwareFileData.AttachSize = _RosFileHandler.ReadUInt32();
            _RosFirmwareFileData.AttachId = _RosFileHandler.ReadUInt16();
            _RosFirmwareFileData.HeaderCrc = _RosFileHandler.ReadUInt16();

            // Each nonzero byte becomes its decimal text. For example, bytes 00 2A 05 add "42" and
            // "5"; zero bytes are skipped and duplicate values are kept.
            foreach (byte ReadByte in ReadBytes)
            {
                if (ReadByte != 0)
                {
                    string MlfbValue = Convert.ToString(ReadByte);
                    _RosFirmwareFileData.BoardIDs.Add(MlfbValue);
                }
            }
        }
    }
}
