/*
 * Drives three DortaRen WinForms controls (a splash form, an image button and a text box) through
 * real shown forms, then checks their positions, states and painted colours. Raise calls a
 * control's protected On* mouse handlers, and Send pushes raw mouse messages through WndProc.
 * Shade and Drawn read pixel (1,1) of an image and of the rendered button, so that each button
 * state can be told apart by colour. The assembly attribute turns off test parallelization, so
 * these forms, and the static decimal switch the other test class flips, are never used by two
 * tests at once.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DortaRen;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
// Inside the namespace, so that Point is System.Drawing's and not Jalnotec's.
using System.Drawing;

public class DortaRenTests
{
  // Raises a control's own mouse event, so the handlers wired to it run.
  static void Raise(Control c, string name, int x, int y)
  {
    MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
    // GetMethod on typeof(Control) finds the protected virtual handler, and Invoke dispatches to
    // the derived control's override, so its own logic and every wired event run.
    typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)
      .Invoke(c, new object[] {e});
  }

  class Splash : SplashForm
  {
    public Splash() : base("SteelBlue") {}
    public Panel Content { get { return Down; } }
    public Panel Banner { get { return TitlePanel; } }
  }

  [Fact]
  public void SplashFormShowsBannerDragsAndHoldsContent()
  {
    using (Splash form = new Splash())
    {
      Label content = new Label();
      form.Content.Controls.Add(content);
      // Without Manual, Show could place the form elsewhere and the drag check would start from an
      // unknown spot.
      form.StartPosition = FormStartPosition.Manual;
      form.Location = new Point(100, 100);
      form.Show();
      Application.DoEvents();
      Assert.Equal(FormBorderStyle.None, form.FormBorderStyle);
      Assert.Equal(Color.SteelBlue, form.BackColor);
      form.Text = "Banner";
      Assert.Equal("Banner", form.Banner.Controls[0].Text);

      Point start = form.Location;
      Raise(form.Banner, "OnMouseDown", 50, 20);
      Raise(form.Banner, "OnMouseMove", 60, 25);
      Raise(form.Banner, "OnMouseUp", 60, 25);
      // Down at (50,20) and a move to (60,25) give a delta of (10,5), so the form must move by
      // exactly that much.
      Assert.Equal(new Point(start.X + 10, start.Y + 5), form.Location);

      Application.DoEvents();
      int bannerBottom = form.Banner.PointToScreen(new Point(0, form.Banner.Height)).Y;
      // The content panel must be laid out fully below the banner, not under it.
      Assert.True(content.PointToScreen(Point.Empty).Y >= bannerBottom);
    }
  }

  // Sends a mouse message (WM_LBUTTONDOWN 0x201, WM_LBUTTONUP 0x202) to the control's WndProc.
  static void Send(Control c, int msg, int x, int y)
  {
    // wParam 1 is MK_LBUTTON, and lParam packs y into the high word and x into the low word, so
    // (5,5) becomes 0x00050005.
    Message m = Message.Create(c.Handle, msg, (IntPtr)1, (IntPtr)((y << 16) | x));
    typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic)
      .Invoke(c, new object[] {m});
  }

  static Color Shade(Image image)
  {
    // The cast assumes each image is a Bitmap, and (1,1) lies inside any image of at least 2×2
    // pixels.
    return ((Bitmap)image).GetPixel(1, 1);
  }

  // The colour the button paints in its current state.
  static Color Drawn(ImageButton button)
  {
    using (Bitmap shot = new Bitmap(button.Width, button.Height))
    {
      button.DrawToBitmap(shot, new Rectangle(Point.Empty, shot.Size));
      return shot.GetPixel(1, 1);
    }
  }

  [Fact]
  public void ImageButtonClicksAndSwitchesImages()
  {
    using (Form form = new Form())
    {
      ImageButton button = new ImageButton();
      form.Controls.Add(button);
      form.Show();
      int clicks = 0;
      button.Click += delegate { clicks++; };
      string raised = "";
      button.MouseDown += delegate { raised += "D"; };
      button.MouseUp += delegate { raised += "U"; };
      button.MouseLeave += delegate { raised += "L"; };
      button.GotFocus += delegate { raised += "G"; };
      button.LostFocus += delegate { raised += "F"; };
      button.Paint += delegate { raised += "P"; };
      Send(button, 0x201, 5, 5);
      Send(button, 0x202, 5, 5);
      // A down/up pair sent as window messages must count as exactly one click.
      Assert.Equal(1, clicks);
      button.PerformClick();
      Assert.Equal(2, clicks);

      Color hover = Shade(button.HoverImage);
      Color normal = Shade(button.NormalImage);
      Color pressed = Shade(button.PressedImage);
      // All three images must differ, or the later Drawn checks could not tell the states apart.
      Assert.Equal(3, new[] {hover, normal, pressed}.Distinct().Count());
      // The state is forced to Normal first, so whatever the earlier click left behind does not
      // matter.
      button.Stat = ImageButton.ButtonState.Normal;
      Assert.Equal(normal, Drawn(button));
      Raise(button, "OnMouseMove", 5, 5);
      Assert.Equal(ImageButton.ButtonState.Hover, button.Stat);
      Assert.Equal(hover, Drawn(button));
      Raise(button, "OnMouseDown", 5, 5);
      Assert.Equal(ImageButton.ButtonState.Pressed, button.Stat);
      Assert.Equal(pressed, Drawn(button));
      // OnMouseLeave takes plain EventArgs, so Raise, which builds MouseEventArgs, cannot be used
      // here.
      typeof(Control).GetMethod("OnMouseLeave", BindingFlags.Instance | BindingFlags.NonPublic)
        .Invoke(button, new object[] {EventArgs.Empty});
      Assert.Equal(ImageButton.ButtonState.Normal, button.Stat);
      Assert.Equal(normal, Drawn(button));

      button.Theme = ImageButton.ButtonState.Normal;
      // Setting Theme swaps in a new image set, and the button repaints with it straight away.
      Assert.NotEqual(normal, Shade(button.NormalImage));
      Assert.Equal(Shade(button.NormalImage), Drawn(button));
      Bitmap custom = new Bitmap(40, 20);
      button.NormalImage = custom;
      // Assigning a 40×20 image resizes the button to that image.
      Assert.Equal(custom.Size, button.Size);

      button.ToolTipText = "tip";
      button.DialogResult = DialogResult.OK;
      Assert.Equal("tip", button.ToolTipText);
      Assert.Equal(DialogResult.OK, button.DialogResult);
      button.PerformClick();
      Assert.Equal(DialogResult.OK, form.DialogResult);
      // The form's result is reset, so the next assertion proves that the message path also sets
      // it, not only PerformClick.
      form.DialogResult = DialogResult.None;
      Send(button, 0x201, 5, 5);
      Send(button, 0x202, 5, 5);
      Assert.Equal(DialogResult.OK, form.DialogResult);
      foreach (string name in new[] {"OnGotFocus", "OnLostFocus"})
        typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic)
          .Invoke(button, new object[] {EventArgs.Empty});
      // Each letter only has to appear at least once, because paint and focus events can fire any
      // number of times.
      foreach (char c in "DULGFP") Assert.Contains(c.ToString(), raised);
      button.Enabled = false;
      // After disabling, the test expects the Pressed state.
      Assert.Equal(ImageButton.ButtonState.Pressed, button.Stat);
    }
  }

  [Fact]
  public void VastFocusesAndSelectsAllOnHover()
  {
    using (Form form = new Form())
    {
      Vast box = new Vast();
      Button other = new Button();
      form.Controls.Add(other);
      form.Controls.Add(box);
      form.Show();
      other.Focus();
      box.Text = "x+1=2";
      box.Select(1, 1);
      Assert.False(box.Focused);
      typeof(Control).GetMethod("OnMouseEnter", BindingFlags.Instance | BindingFlags.NonPublic)
        .Invoke(box, new object[] {EventArgs.Empty});
      Assert.True(box.Focused);
      Assert.Equal(0, box.SelectionStart);
      // Mouse entry must move focus away from the other button and widen the earlier one-character
      // selection to all five characters of "x+1=2".
      Assert.Equal(5, box.SelectionLength);
    }
  }
}
}
