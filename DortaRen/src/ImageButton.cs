/**************************************************
 * 檔案名稱：BigButton.cs
 * 系統名稱：LiveUpdate Server
 * 模組名稱：ImageButton Class
 * 功能說明：畫一顆按鍵
   ***********************************************/
using System;
using System.Drawing;
using System.Windows.Forms;
using DortaRen;

namespace DortaRen
{
  /// <summary>
  /// 按鍵類別
  /// </summary>
  public class ImageButton : Control , IButtonControl
  {
    // 狀態的列舉
    public enum ButtonState {Hover = 0 , Normal = 1 , Pressed = 2 };
    /// <summary>
    /// Text for the tooltip. The ToolTip component is created only the first time this setter runs.
    /// </summary>
    private string toolTipText;
    private ToolTip toolTip;
    /// <summary>
    /// There is one image for each ButtonState, and OnPaint draws the one that matches Stat at the
    /// control's top-left corner.
    /// </summary>
    private Image hoverImage,normalImage,pressedImage;
    /// <summary>
    /// state is the current visual state and starts at Normal. theme reuses the same enum to choose
    /// which image set the Theme setter loads, and it defaults to Hover because Hover is 0.
    /// </summary>
    private ButtonState state = ButtonState.Normal , theme;
    private DialogResult dialogResult;
    /// <summary>
    /// 建構式
    /// </summary>
    public ImageButton()
    {
      // Starts with the Hover theme's image set, which matches the default value of theme.
      hoverImage = ButtonImages.HoverThemeHover();
      normalImage = ButtonImages.HoverThemeNormal();
      pressedImage = ButtonImages.HoverThemePressed();
      // Size follows the normal image, and OnSizeChanged and OnResize keep it pinned there
      // afterwards.
      Size = normalImage.Size;
      Invalidate();
    }

    public string ToolTipText 
    {
      get 
      {
        return toolTipText;
      }
      set 
      {
        if (toolTip == null)
        {
          toolTip = new ToolTip();
        }
        toolTipText = value;
        toolTip.SetToolTip(this,toolTipText);
      }
    }
    public Image HoverImage 
    {
      get 
      {
        return hoverImage;
      }
      set 
      {
        // Only stores the image and does not repaint, so the new image appears at the next paint,
        // such as the next change of Stat.
        hoverImage = value;
      }
    }
    public Image NormalImage 
    {
      get 
      {
        return normalImage;
      }
      set 
      {
        // After a custom normal image is assigned, Theme reads back as Pressed.
        theme = ButtonState.Pressed;
        normalImage = value;
        // Size is updated before Invalidate so the repaint uses bounds that match the new image.
        Size = normalImage.Size;
        Invalidate();
      }
    }
    public Image PressedImage 
    {
      get 
      {
        return pressedImage;
      }
      set 
      {
        pressedImage = value;
      }
    }

    /// <summary>
    /// The setter repaints only when the value changes, so repeated assignments from mouse events
    /// cause no extra redraws.
    /// </summary>
    public ButtonState Stat 
    {
      get {return state;}
      set 
      {
        if (value != state)
        {
          state = value;
          Invalidate();
        }
      }
    }

    public ButtonState Theme 
    {
      get {return theme;}
      set 
      {
        theme = value;
        // Only Hover and Normal load an image set and resize. Any other value just stores theme
        // and keeps the current images.
        switch (value)
        {
          case ButtonState.Hover:
            hoverImage = ButtonImages.HoverThemeHover();
            normalImage = ButtonImages.HoverThemeNormal();
            pressedImage = ButtonImages.HoverThemePressed();
            Size = normalImage.Size;
            Invalidate();
            break;
          case ButtonState.Normal:
            hoverImage = ButtonImages.NormalThemeHover();
            normalImage = ButtonImages.NormalThemeNormal();
            pressedImage = ButtonImages.NormalThemePressed();
            Size = normalImage.Size;
            Invalidate();
            break;
        }
      }
    }

    public override string Text 
    {
      set 
      {
        if (base.Text != value)
        {
          base.Text = value;
          Invalidate();
        }
      }

      get 
      {
        return base.Text;
      }
    }

    #region IButtonControl 成員

    public DialogResult DialogResult 
    {
      set {dialogResult = value;}
      get {return dialogResult;}
    }

    public void NotifyDefault(bool value) 
    {
    }

    /// <summary>
    /// Runs the same OnClick path as a mouse click, so the form's DialogResult is set here too.
    /// </summary>
    public void PerformClick() 
    {
      OnClick(EventArgs.Empty);
    }

    #endregion

    protected override void OnClick(EventArgs e) 
    {
      // As with a Button, a click hands DialogResult to the form, which closes a modal dialog.
      Form form = FindForm();
      if (form != null)
      {
        form.DialogResult = dialogResult;
      }
      base.OnClick (e);
    }

    protected override void OnMouseMove(MouseEventArgs e) 
    {
      base.OnMouseMove (e);
      // Only moves from Normal to Hover, so moving the mouse while the button is held keeps it
      // Pressed.
      if (Stat == ButtonState.Normal)
      {
        Stat = ButtonState.Hover;
      }
    }

    protected override void OnMouseLeave(EventArgs e) 
    {
      base.OnMouseLeave (e);
      // Leaving always returns the button to Normal, even in the middle of a press.
      Stat = ButtonState.Normal;
    }

    protected override void OnMouseDown(MouseEventArgs e) 
    {
      base.OnMouseDown (e);
      // Only the left button presses the button, and pressing also takes keyboard focus.
      if (e.Button == MouseButtons.Left)
      {
        Stat = ButtonState.Pressed;
        Focus();
      }
    }

    protected override void OnMouseUp(MouseEventArgs e) 
    {
      base.OnMouseUp (e);
      if (e.Button == MouseButtons.Left)
      {
        // On release the pointer is still over the control, so the button goes to Hover rather
        // than Normal.
        Stat = ButtonState.Hover;
      }
    }

    protected override void OnLostFocus(EventArgs e) 
    {
      base.OnLostFocus (e);
      Stat = ButtonState.Normal;
    }

    protected override void OnGotFocus(EventArgs e) 
    {
      base.OnGotFocus (e);
      Stat = ButtonState.Hover;
    }

    protected override void OnEnabledChanged(EventArgs e) 
    {
      base.OnEnabledChanged (e);
      // A disabled button is drawn with the pressed image, and re-enabling it shows the hover
      // image.
      if (Enabled)
      {
        Stat = ButtonState.Hover;
      }
      else 
      {
        Stat = ButtonState.Pressed;
      }
    }

    protected override void OnPaint(PaintEventArgs e) 
    {
      switch (Stat)
      {
        case ButtonState.Normal:
          e.Graphics.DrawImage(normalImage,0,0); 
          break;
        case ButtonState.Hover:
          e.Graphics.DrawImage(hoverImage,0,0);
          break;
        case ButtonState.Pressed:
          e.Graphics.DrawImage(pressedImage,0,0);
          break;
      }

      // Text is drawn in white, centred over the image, with a 10-point font that is created on
      // each paint and disposed by using.
      if (Text != string.Empty)
      {
        TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
        using (Font font = new Font(j.ba(1822469965),10))
        {
          TextRenderer.DrawText(e.Graphics , Text ,font ,ClientRectangle ,Color.White ,flags);
        }
      }
      // Called after the custom drawing, so Paint handlers draw on top of the image and text.
      base.OnPaint (e);
    }

    protected override void OnSizeChanged(EventArgs e) 
    {
      base.OnSizeChanged (e);
      // Any size change is reverted to the normal image's size. Setting the same size again does
      // not change the bounds, so this settles.
      Size = NormalImage.Size;
    }

    protected override void OnResize(EventArgs e) 
    {
      base.OnResize (e);
      Size = NormalImage.Size;
    }

    protected override void Dispose(bool disposing) 
    {
      // The tooltip made by ToolTipText goes with the button.
      if (disposing && toolTip != null)
      {
        toolTip.Dispose();
      }
      base.Dispose (disposing);
    }

  }
}
