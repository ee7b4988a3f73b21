/*
 * The nonzero flags are separate bits, so they can be combined with bitwise OR.
 */
namespace LunarConsolePlugin
{
    public enum CFlags
    {
        None = 0x00,
        Hidden = 0x02,
        NoArchive = 0x04
    }
}
