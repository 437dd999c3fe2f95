/*
 * Declares a delegate that takes one IOProgressResponse value and returns nothing.
 */
namespace Ixvalia.Pni.IO
{
    public delegate void DeviceActionStatusHandler(IOProgressResponse value);
}
