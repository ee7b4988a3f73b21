/*
 * Two gesture values; None is the zero default.
 */
namespace LunarConsolePlugin
{
    public enum Gesture
    {
        None,
        SwipeDown
    }
}
