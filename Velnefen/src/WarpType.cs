/*
 * Warp shapes valued 0 to 12; the lower-case none and archUpper are aliases of None and Arch.
 */
namespace Velnefen
{
    public enum WarpType
    {
        None,
        Arch,
        Bulge,
        Flag,
        RhombusLeft,
        RhombusRight,
        Rise,
        Sink,
        TrapeziumUpper,
        TrapeziumLower,
        TrapeziumLeft,
        TrapeziumRight,
        Wave,
        none = None,
        archUpper = Arch
    }
}
