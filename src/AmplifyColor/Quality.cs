/*
 * Two AmplifyColor enums: a quality level and four tonemapping modes.
 */
namespace AmplifyColor
{
   public enum Quality
   {
      Mobile,
      Standard,
   }

   public enum Tonemapping
   {
      Disabled,
      Photographic,
      FilmicHable,
      FilmicACES,
   }
}
