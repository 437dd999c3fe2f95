/*
 * Binds managed callers to the stdcall exports of one unmanaged library. Initialization registers
 * two managed string callbacks as native function pointers, and the other entry points send JSON
 * text or take no arguments.
 */
using System.Runtime.InteropServices;

namespace Ixvalia.Pni.IO
{
    public static class IOLayerManagedWrapper
    {
        #region UNMANAGED_DLLs

        private const string UnManagedIxvaliaPnioDll = "Ixvalia.Pni.IO.Unmanaged.dll";

        #endregion

        /// <summary>
        /// A bool return is marshalled as a 4-byte Win32 BOOL by default, and the marshaller does
        /// not keep the passed delegates alive after this call returns.
        /// </summary>
        [DllImport(UnManagedIxvaliaPnioDll, CallingConvention = CallingConvention.StdCall)]
        public static extern bool API_InitializeDeviceConfiguration(
            [MarshalAs(UnmanagedType.FunctionPtr)] GetDeviceInformationCallBack getcallbackref,
            [MarshalAs(UnmanagedType.FunctionPtr)] SetDeviceInformationCallBack setcallbackref);

        /// <summary>
        /// LPStr sends the string as a null-terminated ANSI copy.
        /// </summary>
        [DllImport(UnManagedIxvaliaPnioDll, CallingConvention = CallingConvention.StdCall)]
        public static extern void API_GetDeviceConfigutationTasks(
            [MarshalAs(UnmanagedType.LPStr)] string requestJson);

        [DllImport(UnManagedIxvaliaPnioDll, CallingConvention = CallingConvention.StdCall)]
        public static extern bool API_SetDeviceConfigurationTasks(
            [MarshalAs(UnmanagedType.LPStr)] string requestJson);

        [DllImport(UnManagedIxvaliaPnioDll, CallingConvention = CallingConvention.StdCall)]
        public static extern void API_StopDeviceConfiguration();

        [DllImport(UnManagedIxvaliaPnioDll, CallingConvention = CallingConvention.StdCall)]
        public static extern void API_CancelDeviceConfigurationTask(
            [MarshalAs(UnmanagedType.LPStr)] string inputJson);
    }
}
