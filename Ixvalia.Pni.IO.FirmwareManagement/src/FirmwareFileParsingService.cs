/*
 * Turns a path into a list of parsed firmware results, one entry per candidate file or per
 * failure. A single non-zip file is parsed directly. A single zip is extracted to a fresh sibling
 * folder and searched. For a directory, every zip below it is extracted first and the tree is then
 * searched, so files from those archives are picked up. The search keeps files named Release under
 * a path containing "dists" and .tar.bz2 images, and hands each to FirmwareFileParserFactory. The
 * operating system given to ParseFirmwareFiles is held in a field that GetFirmwareFileInformation
 * reads, so it applies to every file of that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using Ixvalia.Pni.Core.Interfaces;
using Ixvalia.Pni.Logger;

namespace Ixvalia.Pni.IO.FirmwareManagement
{
    /// <summary>
    /// This class implements Firmware File Parsing Management API interface.
    /// It parses the given fileName based given firmware type and returns  the corresponding firmware file data.
    /// </summary>
    public class FirmwareFileParsingService : IFirmwareParsingManagement
    {
        /// <summary>
        /// Serves as a search pattern and, with the asterisk trimmed, as the ".zip" extension that
        /// single paths are compared against.
        /// </summary>
        private const string ZipExtension = "*.zip";
        private const string Release = "Release";
        private const string Dists = "dists";
        private const string RoxImageFileExtension = "*.tar.bz2";
        private DeviceOperatingSystem _OperatingSystem;
        private readonly ILoggerService _Logger;
        private readonly FirmwareFileParserFactory _FirmwareFileParserFactory;

        public FirmwareFileParsingService(ILoggerService logger)
        {
            _Logger = logger;
            _FirmwareFileParserFactory = new FirmwareFileParserFactory(_Logger);
        }


        /// <summary>
        /// Starting point to parse the given file.
        /// </summary>
        public IList<IFirmwareFile> ParseFirmwareFiles(string folderOrFilePath, DeviceOperatingSystem operatingSystem = DeviceOperatingSystem.None)
        {
            var parsedFirmwareFiles = new List<IFirmwareFile>();
            var firmwareFilesToConsider = new List<string>();
            _OperatingSystem = operatingSystem;

            if (File.Exists(folderOrFilePath))   // means specified file exists
            {
                // if has zip extension, extract it, then get all Release and .tar.bz2 files
                if (Path.GetExtension(folderOrFilePath).Equals(ZipExtension.Trim('*')))
                {
                    // The comparison is case-sensitive, so "pkg.ZIP" is not extracted but parsed
                    // directly as a firmware file.
                    ConsiderZippedFile(folderOrFilePath, ref parsedFirmwareFiles, ref firmwareFilesToConsider);
                }
                else
                {
                    // otherwise parse the file directly
                    parsedFirmwareFiles.Add(GetFirmwareFileInformation(folderOrFilePath));
                }
            }
            else if (Directory.Exists(folderOrFilePath)) // means its a directory path
            {
                // Zips are extracted before the search so that the new folders are included. An
                // UnauthorizedAccessException here ends the whole scan: entries already added
                // stay, paths gathered but not yet parsed are dropped, and one UnauthorizedAccess
                // entry for the folder is added.
                try
                {
                    // access the specified location and consider zip files
                    ConsiderZippedFiles(folderOrFilePath, ref parsedFirmwareFiles);

                    // access the specified location and consider Release and .tar.bz2 files
                    ConsiderSubDirectories(folderOrFilePath, ref firmwareFilesToConsider);

                    foreach (var parsingFilePath in firmwareFilesToConsider)
                    {
                        _Logger.Info("Parsing firmware data from file " + parsingFilePath);
                        parsedFirmwareFiles.Add(GetFirmwareFileInformation(parsingFilePath));
                    }
                }
                catch (UnauthorizedAccessException ex) // catching a UnauthorizedAccess exception specifically to handle this scenario separately
                {
                    _Logger.Error($"Unauthorized Access Exception: {ex.StackTrace}");
                    FirmwareFile firmwareFile = new FirmwareFile()
                    {
                        FirmwareFilePath = folderOrFilePath,
                        FirmwareFileParseResult = FirmwareParseStatus.UnauthorizedAccess,
                        HasError = true,
                    };
                    parsedFirmwareFiles.Add(firmwareFile);
                }
            }
            else
            {
                // A path that is neither a file nor a directory yields a single InvalidPath entry.
                _Logger.Info("File or directory does not exist.");
                FirmwareFile firmwareFile = new FirmwareFile()
                {
                    FirmwareFilePath = folderOrFilePath,
                    FirmwareFileParseResult = FirmwareParseStatus.InvalidPath,
                    HasError = true,
                };
                parsedFirmwareFiles.Add(firmwareFile);
            }
            return parsedFirmwareFiles;
        }

        /// <summary>
        /// Extracts one archive and parses what it holds. Each result's FirmwareFilePath is then
        /// overwritten with the extraction folder, so callers see where the archive was unpacked
        /// rather than the individual file.
        /// </summary>
        private void ConsiderZippedFile(string filePath, ref List<IFirmwareFile> parsedFirmwareFiles, ref List<string> firmwareFilesToConsider)
        {
            try
            {
                // extract this zip file
                var folderPath = ExtractZipFiles(filePath);

                // consider this path for parsing the firmware file
                ConsiderSubDirectories(folderPath, ref firmwareFilesToConsider);

                foreach (string firmwareFileToConsider in firmwareFilesToConsider)
                {
                    var firmwareFile = GetFirmwareFileInformation(firmwareFileToConsider);
                    firmwareFile.FirmwareFilePath = folderPath;
                    parsedFirmwareFiles.Add(firmwareFile);
                }

                // The list is empty on entry from ParseFirmwareFiles, so an empty list here means
                // the archive held no Release or .tar.bz2 file; this is reported as FileNotFound
                // for the extraction folder.
                if (parsedFirmwareFiles.Count == 0)
                {
                    parsedFirmwareFiles.Add(new FirmwareFile() { FirmwareFilePath = folderPath, FirmwareFileParseResult = FirmwareParseStatus.FileNotFound, HasError = true });
                }
            }
            catch (IOException ex)
            {
                // Covers failures in extraction, searching or parsing, reported as DataLoss
                // against the zip path itself; entries added before the failure remain in the
                // list.
                _Logger.Error($"IO Exception: {ex.StackTrace}");
                var firmwareFile = new FirmwareFile()
                {
                    FirmwareFileParseResult = FirmwareParseStatus.DataLoss,
                    FirmwareFilePath = filePath,
                    HasError = true
                };
                parsedFirmwareFiles.Add(firmwareFile);
            }
            catch (UnauthorizedAccessException ex)
            {
                _Logger.Error($"Unauthorized Access Exception: {ex.StackTrace}");
                var firmwareFile = new FirmwareFile()
                {
                    FirmwareFileParseResult = FirmwareParseStatus.InsufficientPrivileges,
                    FirmwareFilePath = filePath,
                    HasError = true,
                };
                parsedFirmwareFiles.Add(firmwareFile);
            }
        }

        /// <summary>
        /// Extracts only and does not search. A failing archive adds one error entry and the loop
        /// moves on, so one bad zip does not stop the rest. The archive list is taken once before
        /// extracting, so a zip that appears only inside an extracted archive is not itself
        /// extracted.
        /// </summary>
        private void ConsiderZippedFiles(string folderOrFilePath, ref List<IFirmwareFile> parsedFirmwareFiles)
        {
            _Logger.Info("Extracting Zip Files");
            string[] zipFiles = Directory.GetFiles(folderOrFilePath, ZipExtension, SearchOption.AllDirectories);

            foreach (string zipFilePath in zipFiles)
            {
                try
                {
                    // extract all of these zip files
                    ExtractZipFiles(zipFilePath);
                }
                catch (IOException ex)
                {
                    _Logger.Error($"IO Exception: {ex.StackTrace}");
                    var firmwareFile = new FirmwareFile()
                    {
                        FirmwareFileParseResult = FirmwareParseStatus.DataLoss,
                        FirmwareFilePath = zipFilePath,
                        HasError = true
                    };
                    parsedFirmwareFiles.Add(firmwareFile);
                }
                catch (UnauthorizedAccessException ex)
                {
                    _Logger.Error($"Unauthorized Access Exception: {ex.StackTrace}");
                    var firmwareFile = new FirmwareFile()
                    {
                        FirmwareFileParseResult = FirmwareParseStatus.InsufficientPrivileges,
                        FirmwareFilePath = zipFilePath,
                        HasError = true,
                    };
                    parsedFirmwareFiles.Add(firmwareFile);
                }
            }
        }

        private void ConsiderSubDirectories(string folderOrFilePath, ref List<string> firmwareFilesToConsider)
        {
            _Logger.Info("Parsing Directory.");
            // if directory -> consider only Release files below dists and .tar.bz2 files to parse
            if (!string.IsNullOrEmpty(folderOrFilePath))
            {
                // The root and its direct subdirectories are each searched recursively, so files
                // below a subdirectory are found more than once but added only once.
                var subDirectories = Directory.GetDirectories(folderOrFilePath);
                var allDirectoriesToConsider = new List<string>() { folderOrFilePath };
                allDirectoriesToConsider.AddRange(subDirectories);

                foreach (string directory in allDirectoriesToConsider)
                {
                    _Logger.Info("Getting Rox files Release file.");
                    // Keeps files named Release whose full path contains "dists" as a
                    // case-sensitive substring anywhere, including in the root path passed in.
                    var roxFilesForParsing = Directory.GetFiles(directory, Release, SearchOption.AllDirectories).Where(name => name.Contains(Dists)).ToList();
                    var fwPkFilesForParsing = Directory.GetFiles(directory, RoxImageFileExtension, SearchOption.AllDirectories).ToList();

                    if (roxFilesForParsing.Count != 0)
                    {
                        // Except skips paths already collected from earlier directories and also
                        // removes repeats within the new batch, so each path is parsed once.
                        firmwareFilesToConsider.AddRange(roxFilesForParsing.Except(firmwareFilesToConsider).ToList());
                    }

                    if (fwPkFilesForParsing.Count != 0)
                    {
                        firmwareFilesToConsider.AddRange(fwPkFilesForParsing.Except(firmwareFilesToConsider).ToList());
                    }
                }
            }
        }

        /// <summary>
        /// Finds a folder name not yet in use next to the archive. For "pkg.zip", the first pass
        /// has idx 0, so the plain name "pkg" is tried and idx becomes 1. If "pkg" exists, the next
        /// pass tries "pkg_(1)", then "pkg_(2)", and so on.
        /// </summary>
        private string ExtractZipFiles(string zipFilePath)
        {
            var extractFilePath = Path.Combine(Path.GetDirectoryName(zipFilePath), Path.GetFileNameWithoutExtension(zipFilePath));
            var idx = 0; string folderPath = extractFilePath;
            do
            {
                if(idx > 0)
                {
                    folderPath = extractFilePath + string.Format("_({0})", idx);
                }
                ++idx;
            } while (Directory.Exists(folderPath));
            
            try
            {
                ZipFile.ExtractToDirectory(zipFilePath, folderPath);
            }
            catch (InvalidDataException exception)
            {
                // A corrupt archive is only logged; the chosen folder path is still returned and
                // the caller goes on to search it.
                _Logger.Error(exception.StackTrace);
            }

            return folderPath;
        }

        private IFirmwareFile GetFirmwareFileInformation(string fullFilePath)
        {
            var firmwareFile = new FirmwareFile();
            // With no operating system given, only the file extension picks the parser; otherwise
            // the OS-aware overload decides.
            if (!_OperatingSystem.Equals(DeviceOperatingSystem.None))
            {
                return _FirmwareFileParserFactory.ParseFirmwareFile(_OperatingSystem, fullFilePath, firmwareFile);
            }

            return _FirmwareFileParserFactory.ParseFirmwareFile(fullFilePath, firmwareFile);
        }
    }
}
