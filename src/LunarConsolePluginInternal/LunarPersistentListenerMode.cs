using System;

namespace LunarConsolePluginInternal
{
    /// <summary>
    /// The argument mode of a persistent listener.
    /// </summary>
    public enum LunarPersistentListenerMode
    {
        /// <summary>
        /// Void is 0; the order sets the stored integer values.
        /// </summary>
        Void,
        Bool,
        Int,
        Float,
        String,
        Object
    }
}
