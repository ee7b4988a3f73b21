/*
 * Marker attribute with no data, allowed only on class declarations.
 */
using System;

namespace LunarConsolePlugin
{
    [AttributeUsage(AttributeTargets.Class)]
    public class CVarContainerAttribute : Attribute
    {
        public CVarContainerAttribute()
        {
        }
    }
}
