// Stand-in for Unity's rendering types: they hold their values; nothing is drawn. Missing art is a
// blank placeholder of the asked type.
using System;

namespace UnityEngine
{
    internal static class Placeholder
    {
        internal static bool IsArt(Type t)
        {
            return typeof(Texture).IsAssignableFrom(t) || t == typeof(Sprite) || t == typeof(Material) || t == typeof(Mesh);
        }
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }
    public class Material : Object { public Color color = Color.white; }

    public class Mesh : Object
    {
        public Bounds bounds { get; set; }
    }
}
