/**************************************************
 * 檔案名稱：ButtonImages.cs
 * 系統名稱：LiveUpdate Server
 * 模組名稱：ButtonImages Class (stand-in)
 * 功能說明：Stand-in for the missing button art: each
 *           image is a blank 80×30 bitmap of one shade.
   ***********************************************/
using System.Drawing;

namespace DortaRen
{
  /// <summary>
  /// Placeholder button images, one hover, normal and pressed image for each of the themes
  /// Hover and Normal.
  /// </summary>
  internal static class ButtonImages
  {
    internal static Image HoverThemeHover() { return Blank(Color.DodgerBlue); }
    internal static Image NormalThemeHover() { return Blank(Color.SeaGreen); }
    internal static Image HoverThemePressed() { return Blank(Color.Navy); }
    internal static Image NormalThemePressed() { return Blank(Color.DarkGreen); }
    internal static Image HoverThemeNormal() { return Blank(Color.RoyalBlue); }
    internal static Image NormalThemeNormal() { return Blank(Color.ForestGreen); }

    private static Image Blank(Color shade)
    {
      Bitmap image = new Bitmap(80, 30);
      using (Graphics g = Graphics.FromImage(image))
      {
        g.Clear(shade);
      }
      return image;
    }
  }
}
