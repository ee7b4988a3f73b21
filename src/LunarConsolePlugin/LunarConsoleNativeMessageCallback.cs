/*
 * Internal callback that receives a single string message.
 */
namespace LunarConsolePlugin
{
    internal delegate void LunarConsoleNativeMessageCallback(string message);
}
