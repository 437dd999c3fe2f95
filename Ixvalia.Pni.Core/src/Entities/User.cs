/*
 * Stores a user account: a database-generated key, a required name, hash and salt strings,
 * first-login and settings flags, an optional language LCID, two agreement flags and two integer
 * preference columns for the device list and favourite menus.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.Core.Entities
{
    public class User : IEntity<int>
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }

        [Required] public string Name { get; set; }

        public string Hash { get; set; }

        public string Salt { get; set; }

        public bool IsFirstLogin { get; set; }

        public bool IsAppSettingsAvailable { get; set; }

        public int? LanguageLCID { get; set; }

        public bool AgreedOssLicence { get; set; }

        public bool AgreedSecurityGuidelines { get; set; }

        public int UserDeviceListColumn { get; set; }

        public int UserFavouriteMenus { get; set; }
    }
}
