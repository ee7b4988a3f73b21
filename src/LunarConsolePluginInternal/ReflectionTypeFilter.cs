/*
 * Predicate that returns a bool for each reflected Type passed in.
 */
using System;

namespace LunarConsolePluginInternal
{
    public delegate bool ReflectionTypeFilter(Type type);
}
