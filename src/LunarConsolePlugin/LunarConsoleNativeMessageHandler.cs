/*
 * Internal handler that receives message data as string key-value pairs.
 */
using System.Collections.Generic;

namespace LunarConsolePlugin
{
    internal delegate void LunarConsoleNativeMessageHandler(IDictionary<string, string> data);
}
