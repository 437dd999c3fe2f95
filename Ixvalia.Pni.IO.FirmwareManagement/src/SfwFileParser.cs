using System;
using System.IO;
using System.Text;
using Ixvalia.Pni.IO.Common;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
    /// <summary>
    /// On an attempt to open a SFW flie, File handler is prepared for reading.
    /// File is validated as a .sfw file and is parsed for firmware version 
    /// and Supported devices mlfb info.Any error, wihich might occur during 
    /// these operations are handled and reported to the firmwar manager
    /// </summary>
    internal class SfwFileParser : IScalanceFileParser, IFirmwareFileParser, IDisposable
    {
        /// <summary>
        /// Magic String which comes at the start of the Firmware file
        /// </summary>
        private const string SfwMagicString = "SIMATIC NET FIRMWARE UPDATE";

        /// <summary>
        /// SFW file handler 
        /// </summary>
        private BinaryReader _SfwFileHandler = null;

        /// <summary>
        /// A new instance is created for each parse. It is handed to the caller only when both a
        /// version and at least one article number were found.
        /// </summary>
        private SfwFirmwareFileData _SfwFirmwareFileData;

        /// <summary>
        /// Code Identifying the type of a sfw block
        /// </summary>
        private ushort _BlockCode = 0x0;

        /// <summary>
        /// Type of data/field following Block code
        /// </summary>
        private byte _Type = 0x0;

        /// <summary>
        /// Length of the data following TYPE
        /// </summary>
        private byte _Length = 0x0;

        private readonly ILoggerService _Logger;

        public SfwFileParser(ILoggerService logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// Prepares file for parsing operation and parses firmware version and supported MLFB info
        /// from the .sfw file and stores them in IFirmwareFile
        /// </summary>
        /// <param name="fullFileName">fully qualified filename</param>
        /// <param name="sfwFirmwareFile">Firmware file to store the firmware info and supported device IDs 
        /// if the file parses successfully</param>
        /// <returns>enum of Firmware parse return values,</returns>
        public FirmwareParseStatus ParseFirmwareFile(string fullFileName, ref IFirmwareFile sfwFirmwareFile)
        {
            try
            {
                // Read, ReadChars and PeekChar all decode through ISO-8859-1, so each byte maps to
                // exactly one character for block codes, types and lengths.
                _SfwFileHandler = new BinaryReader(File.OpenRead(fullFileName), Encoding.GetEncoding(28591));
                _SfwFirmwareFileData = new SfwFirmwareFileData();
            }
            catch (IOException exception)
            {
                _Logger.Error("IO Exception: " + exception.StackTrace);
                sfwFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.ErrorOccured;
            }
            catch (UnauthorizedAccessException exception)
            {
                _Logger.Error("Unauthorized Access Exception: " + exception.StackTrace);
                sfwFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.AccessDenied;
            }

            // A FormatException (wrong magic string, or no version or no article number) maps to
            // InFileCorrupt.
            try
            {
                ValidateFile();
                ParseSfwFile();
            }
            catch (FormatException exception)
            {
                _Logger.Error("Format Exception: " + fullFileName + " File is Invalid " + exception.StackTrace);
                sfwFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.InFileCorrupt;
            }
            catch (IOException exception)
            {
                _Logger.Error("IO Exception: " + exception.StackTrace);
                sfwFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.ErrorOccured;
            }
            catch (ArgumentException exception)
            {
                _Logger.Error("Argument Exception: " + exception.StackTrace);
                sfwFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.ErrorOccured;
            }

            _SfwFileHandler.Close();
            Dispose();

            sfwFirmwareFile.FirmwareFileData = _SfwFirmwareFileData;
            _Logger.Info(fullFileName + " file parsed successfully.");
            sfwFirmwareFile.HasError = false;
            return FirmwareParseStatus.FileParseSuccess;
        }

        /// <summary>
        /// Validates the SFW file 
        /// </summary>
        public void ValidateFile()
        {
            _Logger.Info("Validating the firmware file");
            // Start with the base address of the file
            string magicString = new string(_SfwFileHandler.ReadChars(27));
            // One more byte follows the 27-character magic string, so the first block starts at
            // offset 28, a multiple of 4.
            _SfwFileHandler.BaseStream.Seek(1, SeekOrigin.Current);
            if (SfwMagicString.CompareTo(magicString) != 0)
            {
                throw new FormatException();
            }
        }

        /// <summary>
        /// Parses firmware version number from the .sfw file
        /// </summary>
        public void ParseFirmwareVersion()
        {
            _Logger.Info("Parsing firmware version");
            // Follows one fixed path of nested blocks: 0x8100, then 0x000b (skipped), 0x8120,
            // 0x0001 (skipped), and 0x0006, which holds the version. Reading only a container's
            // type and length steps into it, and SkipNBytes passes over a block's data. Any other
            // code ends the walk with FirmwareVersion still null.
            GetSubTypeNLength();
            GetBlockCode();
            if (_BlockCode == 0x000b)
            {
                GetSubTypeNLength();
                SkipNBytes();
                GetBlockCode();
                if (_BlockCode == 0x8120)
                {
                    GetSubTypeNLength();
                    GetBlockCode();
                    if (_BlockCode == 0x0001)
                    {
                        GetSubTypeNLength();
                        SkipNBytes();
                        GetBlockCode();
                        if (_BlockCode == 0x0006)
                        {
                            GetSubTypeNLength();
                            // Reads _Length characters, plus one when padding follows, then seeks
                            // past the rest of the padding so the total rounds up to a multiple of 4.
                            // For _Length 6, it reads 7 characters, the padding is 2 and the seek
                            // skips 1, making 8 in all.
                            int PaddingCount = _Length % 4;
                            if (PaddingCount > 0)
                                PaddingCount = 4 - PaddingCount;
                            _SfwFirmwareFileData.FirmwareVersion = new string(_SfwFileHandler.ReadChars(PaddingCount != 0 ? _Length + 1 : _Length));

                            if (PaddingCount != 0)
                            {
                                _SfwFileHandler.BaseStream.Seek(PaddingCount - 1, SeekOrigin.Current);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parses supperted device mlfb info from the given stream object
        /// </summary>
        public void ParseArticleNumbers()
        {
            _Logger.Info("Parsing supported device MLFB's");
            string ArticleNumber;
            char charPadding = '\0';
            // PeekChar returns -1 at end of stream. That is the only exit from both loops, so
            // every block up to the end is scanned.
            while (_SfwFileHandler.PeekChar() != -1)
            {
                GetBlockCode();
                if (_BlockCode == 0x8180)
                {
                    GetSubTypeNLength();
                    // Once inside 0x8180, this loop runs to end of stream, so every later block is
                    // read as a child of 0x8180.
                    while (_SfwFileHandler.PeekChar() != -1)
                    {
                        GetBlockCode();

                        // If found device model block 
                        if (_BlockCode == 0x8181)
                        {
                            GetSubTypeNLength();
                            GetBlockCode();
                            //If found MLFB number
                            if (_BlockCode == 0x0004)
                            {
                                GetSubTypeNLength();
                                // Trailing nulls are trimmed before the number is stored. Padding
                                // is consumed as for the version: for _Length 18, it reads 19
                                // characters and skips 1, making 20 in all.
                                int paddingCount = _Length % 4;
                                if (paddingCount > 0)
                                    paddingCount = 4 - paddingCount;
                                ArticleNumber = new string(_SfwFileHandler.ReadChars(paddingCount != 0 ? _Length + 1 : _Length));
                                _SfwFirmwareFileData.ArticleNumbers.Add(ArticleNumber.TrimEnd(charPadding));

                                if (paddingCount != 0)
                                {
                                    _SfwFileHandler.BaseStream.Seek(paddingCount - 1, SeekOrigin.Current);
                                }
                                _Length += (byte)paddingCount;
                            }
                            else
                            {
                                GetSubTypeNLength();
                                SkipNBytes();
                            }
                        }
                        else
                        {
                            GetSubTypeNLength();
                            SkipNBytes();
                        }
                    }
                }
                else
                {
                    GetSubTypeNLength();
                    SkipNBytes();
                }
            }
        }

        /// <summary>
        /// Disposing unmanaged objects
        /// </summary>
        public void Dispose()
        {
            Dispose(true); // as a service to those who might inherit from us
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Method for defining the lifetime of objects
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_SfwFileHandler != null)
                    _SfwFileHandler.Dispose();
            }
        }

        /// <summary>
        /// Actual parsing operation of the .sfw file
        /// </summary>
        private void ParseSfwFile()
        {
            // The body must open with block 0x8100. Otherwise nothing is parsed and the check
            // below throws.
            GetBlockCode();
            if (_BlockCode == 0x8100)
            {
                ParseFirmwareVersion();
                ParseArticleNumbers();
            }
            // A file with no version or with no article number counts as corrupt.
            if ((_SfwFirmwareFileData.FirmwareVersion == null) | (_SfwFirmwareFileData.ArticleNumbers.Count == 0))
            {
                throw new FormatException();
            }
        }

        /// <summary>
        /// Reads the stream object by 2 bytes, which is block code and stores it in _BlockCode.
        /// </summary>
        private void GetBlockCode()
        {
            // Two characters form a big-endian code: 0x81 followed by 0x80 gives 0x8180. At end of
            // stream, Read returns -1 instead of throwing, which yields 0xFEFF, so a truncated
            // file produces an unknown code rather than an EndOfStreamException.
            _BlockCode = (ushort)_SfwFileHandler.Read();
            _BlockCode <<= 8;
            _BlockCode += (ushort)_SfwFileHandler.Read();
        }

        /// <summary>
        /// Reads the stream object by two bytes at a time starting from the
        /// present location, which represent Type and Length of data respectively
        /// </summary>
        private void GetSubTypeNLength()
        {
            // This must run right after GetBlockCode, because SkipNBytes and the string reads use
            // the _Length set here. At end of stream, both fields become 0xFF.
            _Type = (byte)_SfwFileHandler.Read();
            _Length = (byte)_SfwFileHandler.Read();
        }

        /// <summary>
        /// Fields inside a SIMATIC NET block are discrete and 4 byte aligned.
        /// Align and skip the number of bytes.
        /// </summary>
        private void SkipNBytes()
        {
            // Rounds _Length up to a multiple of 4 and seeks past that many bytes: 5 becomes 8, 8
            // stays 8, and 0 skips nothing.
            int paddingCount = _Length % 4;

            if (paddingCount > 0)
                paddingCount = 4 - paddingCount;

            _Length += (byte)paddingCount;
            _SfwFileHandler.BaseStream.Seek(_Length, SeekOrigin.Current);
        }
    }
}
