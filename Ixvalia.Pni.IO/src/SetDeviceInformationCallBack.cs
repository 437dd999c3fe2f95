/*
 * Declares a stdcall delegate taking a string, which can be marshalled as a native function
 * pointer.
 */
using System.Runtime.InteropServices;

namespace Ixvalia.Pni.IO
{
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void SetDeviceInformationCallBack(string value);
}
