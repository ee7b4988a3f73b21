/*
 * Four CVar value types; Boolean is the zero default.
 */
using System;

namespace LunarConsolePlugin
{
    public enum CVarType
    {
        Boolean,
        Integer,
        Float,
        String
    }
}
