/*
 * Stores application scan settings as an entity. It has a database-generated integer key, a
 * required network adapter name, one flag per discovery protocol, an optional timeout, trial count
 * and web management port, and free-text IP range, user name and web management protocol.
 */
using Ixvalia.Pni.Core.Interfaces;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixvalia.Pni.Core.Entities
{
    public class AppSetting : IEntity<int>
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }

        /// <summary>
        /// The data annotations mark this as required, so validation rejects a row whose adapter
        /// name is null.
        /// </summary>
        [Required] public string NetworkAdapter { get; set; }

        public bool IsDcpProtocol { get; set; }

        public bool IsRcdpProtocol { get; set; }

        public bool IsIcmpProtocol { get; set; }

        public bool IsRosIcmpProtocol { get; set; }

        public bool IsRox2WinProtocol { get; set; }

        public bool IsScalanceIcmpProtocol { get; set; }

        public int? Timeout { get; set; }

        public int? Trials { get; set; }

        public string IpRange { get; set; }

        public bool IsAdditionalInfoRequired { get; set; }

        public string UserName { get; set; }

        public string WbmProtocol { get; set; }

        public int? WbmPort { get; set; }

        public bool IsRtlsProtocol { get; set; }
    }
}
