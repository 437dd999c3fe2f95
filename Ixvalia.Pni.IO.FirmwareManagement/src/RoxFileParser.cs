/*
 * Reads a Rox firmware release file line by line into a new RoxFirmwareFileData and returns the
 * outcome as a FirmwareParseStatus. HasError on the caller's IFirmwareFile is set on every return.
 * FirmwareFileData is assigned only on success, so an IO error, a denied access or a file lacking
 * both Suite and Label leaves that property as it was.
 */
using System;
using System.IO;
using Ixvalia.Pni.IO.Common;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
    /// <summary>
    /// Parses a Rox firmware "Release" file: text lines of the form "Field: value". The fields of
    /// RoxFirmwareFileData are taken by name; other fields and indented continuation lines are
    /// skipped. A file without Suite or Label is not a Release file.
    /// </summary>
    internal class RoxFileParser : IFirmwareFileParser
    {
        private readonly ILoggerService _Logger;

        public RoxFileParser(ILoggerService logger)
        {
            _Logger = logger;
        }

        /// <summary>
        /// roxFirmwareFile must not be null, because every path writes its HasError.
        /// </summary>
        public FirmwareParseStatus ParseFirmwareFile(string fullFileName, ref IFirmwareFile roxFirmwareFile)
        {
            var roxFirmwareFileData = new RoxFirmwareFileData();
            try
            {
                // ReadLines reads lazily, so an IO error can arise in the middle of the file; the
                // fields read up to that point are then dropped.
                foreach (string line in File.ReadLines(fullFileName))
                {
                    int separator = line.IndexOf(':');
                    // A separator index of -1 means there is no colon and 0 means an empty field
                    // name; both are skipped, as are lines that start with whitespace.
                    if (separator <= 0 || char.IsWhiteSpace(line[0]))
                    {
                        continue;
                    }
                    // Only the first colon splits the line, so "Origin: a:b" gives the value
                    // "a:b".
                    string value = line.Substring(separator + 1).Trim();
                    // The name is matched untrimmed and case-sensitively, so "Suite :" matches no
                    // case; a repeated field keeps its last value.
                    switch (line.Substring(0, separator))
                    {
                        case "Architectures": roxFirmwareFileData.Architectures = value; break;
                        case "Codename": roxFirmwareFileData.Codename = value; break;
                        case "Components": roxFirmwareFileData.Components = value; break;
                        case "Date": roxFirmwareFileData.Date = value; break;
                        case "Description": roxFirmwareFileData.Description = value; break;
                        case "Label": roxFirmwareFileData.Label = value; break;
                        case "Origin": roxFirmwareFileData.Origin = value; break;
                        case "Suite": roxFirmwareFileData.Suite = value; break;
                    }
                }
            }
            catch (IOException exception)
            {
                _Logger.Error("IO Exception: " + exception.StackTrace);
                roxFirmwareFile.HasError = true;
                return FirmwareParseStatus.ErrorOccured;
            }
            catch (UnauthorizedAccessException exception)
            {
                _Logger.Error("Unauthorized Access Exception: " + exception.StackTrace);
                roxFirmwareFile.HasError = true;
                return FirmwareParseStatus.AccessDenied;
            }

            // Suite or Label alone is enough for the file to count as valid.
            if (string.IsNullOrEmpty(roxFirmwareFileData.Suite) && string.IsNullOrEmpty(roxFirmwareFileData.Label))
            {
                _Logger.Error("Format Exception: File is Invalid " + fullFileName);
                roxFirmwareFile.HasError = true;
                return FirmwareParseStatus.InFileCorrupt;
            }

            roxFirmwareFile.FirmwareFileData = roxFirmwareFileData;
            _Logger.Info(fullFileName + " parsed successfully");
            roxFirmwareFile.HasError = false;
            return FirmwareParseStatus.FileParseSuccess;
        }
    }
}
