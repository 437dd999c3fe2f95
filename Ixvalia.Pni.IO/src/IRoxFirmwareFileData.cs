/*
 * Adds eight string-valued descriptive fields, such as architectures, suite and date, to the base
 * firmware file data contract.
 */
namespace Ixvalia.Pni.IO
{
    public interface IRoxFirmwareFileData : IFirmwareFileData
    {
        string Architectures { get; set; }
        string Codename { get; set; }
        string Components { get; set; }
        string Date { get; set; }
        string Description { get; set; }
        string Label { get; set; }
        string Origin { get; set; }
        string Suite { get; set; }
    }
}
