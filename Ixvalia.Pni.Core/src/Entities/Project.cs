/*
 * Stores a project record with a database-generated key, a creation timestamp and a free-text
 * version string; nothing here sets the timestamp.
 */
using Ixvalia.Pni.Core.Interfaces;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Ixvalia.Pni.Core.Entities
{
    public class Project : IEntity<int>
    {
        [Key, DatabaseGenerated(DatabaseGeneratedOption.Identity)] public int Id { get; set; }

        public DateTime CreationDateTime { get; set; }

        public string Version { get; set; }
    }
}
