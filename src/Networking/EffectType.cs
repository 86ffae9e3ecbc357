/*
 * Effect kinds, with Unknown first so that it takes the enum's default value of zero.
 */
namespace Networking
{
    enum EffectType
    {
        Unknown,
        Heal,
        Teleport,
        Stream,
        Throw,
        Nova,
        Poison,
        Line,
        Burst,
        Flow,
        Ring,
        Lightning,
        Collapse,
        Coneblast,
        Jitter,
        Flash,
        ThrowProjectile
    }
}
