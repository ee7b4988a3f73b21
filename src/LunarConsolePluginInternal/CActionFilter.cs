/*
 * Internal predicate that returns a bool for each CAction passed in.
 */
namespace LunarConsolePluginInternal
{
    internal delegate bool CActionFilter(CAction action);
}
