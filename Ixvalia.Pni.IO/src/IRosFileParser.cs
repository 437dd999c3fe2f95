/*
 * Extends the firmware file parser contract with a ValidateFile step.
 */
namespace Ixvalia.Pni.IO
{
    public interface IRosFileParser : IFirmwareFileParser
    {
        void ValidateFile();
    }
}
