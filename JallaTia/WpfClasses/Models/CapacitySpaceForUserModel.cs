/*
 * Pairs a user's remaining space with a user level; both are nullable, so either may be unknown.
 */
namespace JallaTia.WpfClasses.Models
{
    public class CapacitySpaceForUserModel
    {
        public float? RemainingSpace { get; set; }
        public int? LevelUser { get; set; }
    }
}
