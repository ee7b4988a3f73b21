/*
 * Callback taking a single CVar argument and returning nothing.
 */
namespace LunarConsolePlugin
{
    public delegate void CVarChangedDelegate(CVar cvar);
}
