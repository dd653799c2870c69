/**************************************************
 * 檔案名稱：h.cs
 * 系統名稱：LiveUpdate Server
 * 模組名稱：h Class (stand-in)
 * 功能說明：Stand-in for the missing button art: each
 *           image is a blank 80×30 bitmap of one shade.
   ***********************************************/
using System.Drawing;

namespace DortaRen
{
  /// <summary>
  /// Placeholder button images. Theme Hover: al hover, ap normal, an pressed.
  /// Theme Normal: am hover, aq normal, ao pressed.
  /// </summary>
  internal static class h
  {
    internal static Image al() { return Blank(Color.DodgerBlue); }
    internal static Image am() { return Blank(Color.SeaGreen); }
    internal static Image an() { return Blank(Color.Navy); }
    internal static Image ao() { return Blank(Color.DarkGreen); }
    internal static Image ap() { return Blank(Color.RoyalBlue); }
    internal static Image aq() { return Blank(Color.ForestGreen); }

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
