/*
 * Reads a length-prefixed binary firmware file into an FwlFirmwareFileData and reports the outcome
 * as a FirmwareParseStatus. ParseFirmwareFile opens the reader and drives the whole sequence: skip
 * two bytes, read the version, check the identifier string, skip six length-prefixed fields, then
 * read the article-number block. _Length is shared state: each GetLengthOfNextParameter call sets
 * it, and the next read or skip uses it, so the calls must stay in this order. Every exception it
 * catches is turned into a status, and the reader is disposed on every return path.
 */
using System;
using System.IO;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
    internal class FwlFileParser : IScalanceFileParser, IFirmwareFileParser, IDisposable
    {
        #region Private properties

        private const string FwlMagicString = "SIMATIC-NET FW-Loader";

        /// <summary>
        /// Created anew by each ParseFirmwareFile call. The public parse methods dereference it
        /// without a check, so calling them first throws NullReferenceException.
        /// </summary>
        private BinaryReader? _FwlFileHandler;

        private FwlFirmwareFileData? _FwlFirmwareFileData;

        /// <summary>
        /// Length of the next field, taken from a single prefix byte, so it ranges from 0 to 255.
        /// </summary>
        private byte _Length;

        private readonly ILoggerService _Logger;

        #endregion

        #region Constructor

        public FwlFileParser(ILoggerService logger)
        {
            _Logger = logger;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Parsing the article numbers supported by the firmware.
        /// </summary>
        public void ParseArticleNumbers()
        {
            _Logger.Info("Parsing supported device MLFB's", nameof(ParseArticleNumbers));
            // A zero-length block is reported as IOException, which ParseFirmwareFile maps to
            // ParsingFailed.
            if (_Length <= 0) throw new IOException();
            var removeChars = '\r';

            // ReadChars counts characters in the reader's encoding, not bytes. Running out of data
            // throws EndOfStreamException, which is an IOException.
            var articles = new string(_FwlFileHandler!.ReadChars(_Length));

            // For example, "A\r\nB\r\n" splits into "A\r", "B\r" and "". After trimming, the list
            // gets "A", "B" and an empty entry.
            var splitArticles = articles.Split('\n');

            foreach (var article in splitArticles)
                _FwlFirmwareFileData!.ArticleNumbers.Add(article.TrimEnd(removeChars));
        }

        /// <summary>
        /// The caller's fwlFirmwareFile receives HasError on every path, but FirmwareFileData is
        /// set only on success.
        /// </summary>
        public FirmwareParseStatus ParseFirmwareFile(string fullFileName,
            ref IFirmwareFile fwlFirmwareFile)
        {
            try
            {
                _FwlFileHandler = new BinaryReader(File.OpenRead(fullFileName));
                _FwlFirmwareFileData = new FwlFirmwareFileData();
            }
            catch (IOException ex)
            {
                _Logger.Error($"IO Exception: {ex.StackTrace}", nameof(ParseFirmwareFile));
                fwlFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.ParsingFailed;
            }
            catch (UnauthorizedAccessException ex)
            {
                _Logger.Error($"Unauthorized Access Exception: {ex.StackTrace}",
                    nameof(ParseFirmwareFile));
                fwlFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.AccessDeniedOrLocked;
            }

            // A truncated file ends up in the IOException handler, because EndOfStreamException
            // derives from IOException.
            try
            {
                // Skip file identifier.
                _FwlFileHandler.ReadUInt16();

                // Extract version.
                ParseFirmwareVersion();

                // Validate the loader identifier of the firmware file.
                GetLengthOfNextParameter();
                // Uses the length just read, so the identifier must span exactly that many
                // characters to match.
                ValidateFile();

                ParseFwlFile();
            }
            catch (IOException ex)
            {
                _Logger.Error($"IO Exception: {ex.StackTrace}",
                    nameof(ParseFirmwareFile));
                fwlFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.ParsingFailed;
            }
            catch (FormatException ex)
            {
                _Logger.Error($"Format Exception: {fullFileName} File is Invalid {ex.StackTrace}", nameof(ParseFirmwareFile));
                fwlFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.FirmwareFileInvalid;
            }
            catch (ArgumentException ex)
            {
                _Logger.Error($"Argument Exception: {ex.StackTrace}", nameof(ParseFirmwareFile));
                fwlFirmwareFile.HasError = true;
                Dispose();
                return FirmwareParseStatus.ParsingFailed;
            }

            // The data object outlives disposal of the reader, so it can still be handed out
            // afterwards.
            _FwlFileHandler.Close();
            Dispose();

            fwlFirmwareFile.FirmwareFileData = _FwlFirmwareFileData!;

            _Logger.Info($"{fullFileName} file parsed successfully.", nameof(ParseFirmwareFile));
            fwlFirmwareFile.HasError = false;

            return FirmwareParseStatus.ParsingDone;
        }

        /// <summary>
        /// Extracting the firmware version.
        /// </summary>
        public void ParseFirmwareVersion()
        {
            _Logger.Info("Parsing firmware version", nameof(ParseFirmwareVersion));
            // The UInt16 is stored as its decimal text; for example, 0x0102 becomes "258".
            _FwlFirmwareFileData!.FirmwareVersion = _FwlFileHandler!.ReadUInt16().ToString();
        }

        /// <summary>
        /// Validating the file - If this is a valid FWL file.
        /// </summary>
        public void ValidateFile()
        {
            _Logger.Info("Validating the firmware file", nameof(ValidateFile));
            if (_Length <= 0)
                throw new IOException();

            var mlfb = new string(_FwlFileHandler!.ReadChars(_Length));

            // CompareTo is a culture-sensitive comparison, and any non-zero result rejects the
            // file as FirmwareFileInvalid.
            if (FwlMagicString.CompareTo(mlfb) != 0)
                throw new FormatException();
        }

        #endregion

        #region Cleanup

        /// <summary>
        /// called by client code.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// disposes managed objects and frees unmanaged resources.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // Releases only the reader. The parsed data object is not touched.
            if (disposing && _FwlFileHandler != null)
                _FwlFileHandler.Dispose();
        }

        #endregion

        #region Private methods

        private void SkipNBytes()
        {
            // Moves the position relative to the current offset by the last prefix length. This
            // skips a field without reading it.
            _FwlFileHandler!.BaseStream.Seek(_Length, SeekOrigin.Current);
        }

        private void GetLengthOfNextParameter()
        {
            _Length = _FwlFileHandler!.ReadByte();
        }

        /// <summary>
        /// The six fields before the article numbers are all length-prefixed and discarded. Only
        /// the seventh field is parsed.
        /// </summary>
        private void ParseFwlFile()
        {
            // Get Article number length.
            GetLengthOfNextParameter();
            SkipNBytes();

            // Get Logical Address Length.
            GetLengthOfNextParameter();
            SkipNBytes();

            // Get Firmware File Date Length.
            GetLengthOfNextParameter();
            SkipNBytes();

            // Get Firmware Request/Response Length.
            GetLengthOfNextParameter();
            SkipNBytes();

            // Get Comment Length.
            GetLengthOfNextParameter();
            SkipNBytes();

            // Get CPU Type Length.
            GetLengthOfNextParameter();
            SkipNBytes();

            // Get MLFB's/plugged in modules for which FW is valid.
            GetLengthOfNextParameter();
            // Relies on the length read on the line above.
            ParseArticleNumbers();

            // Requires at least one article entry. An empty entry from a trailing newline still
            // counts toward that.
            if (_FwlFirmwareFileData!.FirmwareVersion == null |
                _FwlFirmwareFileData!.ArticleNumbers.Count == 0)
                throw new FormatException();
        }

        #endregion
    }
}
