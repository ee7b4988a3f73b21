/*
 * Predicate that returns a bool for each reflected MethodInfo passed in.
 */
using System.Reflection;

namespace LunarConsolePluginInternal
{
    public delegate bool ListMethodsFilter(MethodInfo method);
}
