using System.Collections.Generic;


namespace Ixvalia.Pni.Core.Model
{
    ///  <summary>
    ///      This class contains the list of available Nics or network interfaces on the system
    ///  </summary>
    public class PniScanInterfaces : BaseModel
    {
        /// <summary>
        /// Starts with an empty list so callers can add interfaces without a null check.
        /// </summary>
        public PniScanInterfaces()
        {
            Value = new List<PniScanInterface>();
        }

        public IList<PniScanInterface> Value { get; set; }
    }
}
