/**************************************************
 * 檔案名稱：j.cs
 * 系統名稱：LiveUpdate Server
 * 模組名稱：j Class (stand-in)
 * 功能說明：Stand-in for DortaRen's missing hidden-string
 *           decoder. It decodes nothing: each id gives a
 *           placeholder made from the id itself.
   ***********************************************/

namespace DortaRen
{
  /// <summary>
  /// Stand-in for the missing string table: ba(id) returns "&lt;id&gt;".
  /// </summary>
  internal static class j
  {
    internal static string ba(int id)
    {
      return "<" + id + ">";
    }
  }
}
