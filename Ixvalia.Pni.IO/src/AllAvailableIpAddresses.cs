/*
 * Holds IP address strings in a list created empty by the constructor; callers fill it but cannot
 * replace it.
 */
using Ixvalia.Pni.Core.Model;
using System.Collections.Generic;

namespace Ixvalia.Pni.IO
{
    public class AllAvailableIpAddresses : BaseModel
    {
        public AllAvailableIpAddresses()
        {
            IpAddresses = new List<string>();
        }

        /// <summary>
        /// Gets IpAdresses.
        /// </summary>
        public IList<string> IpAddresses { get; }
    }
}
