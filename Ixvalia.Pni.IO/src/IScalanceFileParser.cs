/*
 * Extends the firmware parser contract with separate steps for validation, firmware version
 * parsing and article number parsing.
 */
namespace Ixvalia.Pni.IO
{
    public interface IScalanceFileParser : IFirmwareFileParser
    {
        void ValidateFile();
        void ParseFirmwareVersion();
        void ParseArticleNumbers();
    }
}
