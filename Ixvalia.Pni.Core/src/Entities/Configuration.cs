/*
 * Stores one configuration entry: a database-generated key plus two free-text columns, a setting
 * value and a type tag, with no validation on either.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using Ixvalia.Pni.Core.Interfaces;

namespace Ixvalia.Pni.Core.Entities
{
    public class Configuration : IEntity<int>
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)]
        public int Id { get; set; }

        public string ConfigurationSetting { get; set; }

        public string ConfigurationType { get; set; }
    }
}
