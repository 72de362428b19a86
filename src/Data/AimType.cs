/*
 * Lists how a tool can be aimed: not at all, thrown, or shot.
 */
namespace ElleLia.VF.Construction.Data
{
    public enum AimType
    {
        None = 0,
        Throw = 1,
        Shoot = 2,
    }
}
