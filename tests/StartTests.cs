/*
 * Drives the main window through calculator windows, typing into their fields and checking
 * results, status messages and closing. Type fills fields in order, then submits through Press,
 * which calls Form's non-public ProcessDialogKey by reflection. One MainForm is shared by every
 * step and disposed at the end.
 */
using System.Reflection;
using System.Windows.Forms;
using Amalon.Jalnotec;
using Xunit;

public class StartTests
{
  // Presses a key as the window's dialog handling sees it (Enter: AcceptButton, Esc: CancelButton).
  static void Press(Form form, Keys key)
  {
    typeof(Form).GetMethod("ProcessDialogKey", BindingFlags.Instance | BindingFlags.NonPublic)
      .Invoke(form, new object[] { key });
  }

  static CalculatorForm Type(CalculatorForm form, params string[] texts)
  {
    // Fields past texts.Length keep their current text.
    for (int i = 0; i < texts.Length; i++) form.fields[i].Text = texts[i];
    Press(form, Keys.Enter);
    return form;
  }

  [Fact]
  public void MainWindowOpensCalculatorsThatComputeAndClose()
  {
    using (MainForm main = new MainForm())
    {
      main.Show();
      CalculatorForm area = main.Open("CreateTriangleAreaSpec");
      Assert.Equal("CreateTriangleAreaSpec", area.Text);
      // Sides 3, 4 and 5 give 3*4/2 = 6.
      Assert.Equal("6", Type(area, "3", "4", "5").shown[0].Text);
      Assert.Equal("", area.status.Text);
      // An empty middle field sets a status message and clears the result.
      Type(area, "3", "", "5");
      Assert.NotEqual("", area.status.Text);
      Assert.Equal("", area.shown[0].Text);
      Press(area, Keys.Escape);
      Assert.False(area.Visible);

      CalculatorForm circle = main.Open("CreateCircleAreaSpec");
      Assert.Equal("6π", Type(circle, "3").shown[0].Text);
      CheckBox decimals = null;
      foreach (Control c in circle.status.Parent.Controls) if (c is CheckBox) decimals = (CheckBox)c;
      decimals.Checked = true;
      try
      {
        // The finally block unchecks the box again, even if this assertion fails.
        Assert.StartsWith("18.84", Type(circle, "3").shown[0].Text);
      }
      finally
      {
        decimals.Checked = false;
      }

      CalculatorForm formula = main.OpenFormula("a*b/2");
      Assert.Equal(2, formula.fields.Count);
      // One field per variable in a*b/2, so 3*4/2 = 6.
      Assert.Equal("6", Type(formula, "3", "4").shown[0].Text);

      CalculatorForm value = main.Open("CreatePolynomialValueSpec");
      string eq = Strings.Lookup(-1857878809);
      Assert.Equal("x", value.fields[1].Text);
      Assert.Equal("x" + eq + "2", Type(value, "2x+1" + eq + "5").shown[0].Text);
      // An empty second field, which starts as "x", sets a status message.
      Type(value, "2x+1" + eq + "5", "");
      Assert.NotEqual("", value.status.Text);
      // Clicking the image button whose theme is Normal hides the window.
      foreach (Control c in value.status.Parent.Controls)
        if (c is DortaRen.ImageButton && ((DortaRen.ImageButton)c).Theme == DortaRen.ImageButton.ButtonState.Normal)
          ((DortaRen.ImageButton)c).PerformClick();
      Assert.False(value.Visible);
    }
  }
}
