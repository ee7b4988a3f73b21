// Stand-in for the Lunar Console plugin's console variable (LunarConsolePlugin.CVar), the part that
// src/LunarConsolePlugin uses but does not define.
namespace LunarConsolePlugin
{
    /// <summary>
    /// A named console variable, kept as text, with an Id unique in the process. (Its type, flags and
    /// change delegate are src's own types, which a stand-in cannot refer to, so it has none of them.)
    /// </summary>
    public class CVar
    {
        static int nextId;

        public int Id { get; private set; }
        public string Name { get; private set; }
        public string DefaultValue { get; private set; }
        public string Value { get; set; }

        public CVar(string name, string defaultValue)
        {
            Id = ++nextId;
            Name = name;
            DefaultValue = defaultValue;
            Value = defaultValue;
        }

    }
}
