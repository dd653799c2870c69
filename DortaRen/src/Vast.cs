/**************************************************
 * 檔案名稱：ao.cs
 * 系統名稱：LiveUpdate Server
 * 模組名稱：Vast Class
 * 功能說明：設定IME狀態的文字框
   ***********************************************/
using System.Windows.Forms;

namespace DortaRen
{
  /// <summary>
  /// 顯示中文的類別
  /// </summary>
  public class Vast : TextBox
  {
    /// <summary>
    /// 建構式
    /// </summary>
    public Vast()
    {
      // The input method is switched on for this box.
      ImeMode = ImeMode.On;
    }

    protected override void OnMouseEnter(System.EventArgs e)
    {
      base.OnMouseEnter (e);
      // Hovering focuses the box and selects all of it, so typing replaces the whole text.
      Select();
      SelectAll();
    }
  }
}
