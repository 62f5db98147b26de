/*
 * Base class for stored models; [Key] makes Id the primary key Entity Framework uses for derived
 * types.
 */
using System.ComponentModel.DataAnnotations;

namespace JallaTia.WpfClasses.Models
{
    public class Entity
    {
        [Key]
        public int Id { get; set; }
    }
}
