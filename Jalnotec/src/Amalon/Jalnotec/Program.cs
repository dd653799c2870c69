/*
 * Runs a Windows Forms window that lists, by name, each public static parameterless method of
 * FunctionCatalog and opens the chosen one, or a typed formula, in its own CalculatorForm.
 * Builders are called through reflection. A formula goes through InputSource and
 * FunctionCatalog.CreateFromSourceSpec, and a DomainException from that path is reported in the
 * main window's status label. Each CalculatorForm stacks its rows in Down using a running top
 * offset. Its Compute hands the field texts, inputs first and then letters, to the spec's Check
 * and then to Run.
 */
using DortaRen;
using Exenasin;
using Inunx;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace Amalon.Jalnotec
{
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}
	}

	/// <summary>
	///     <para>主窗口：列出每个数据表格，也可以输入公式</para>
	/// </summary>
	internal sealed class MainForm : Form
	{
		private readonly ListBox list = new ListBox();
		private readonly Vast formula = new Vast();
		private readonly Label status = new Label();

		internal MainForm()
		{
			Text = "Jalnotec";
			ClientSize = new Size(360, 480);
			// Every public builder of FunctionCatalog that takes nothing, by its method name.
			foreach (MethodInfo builder in typeof(FunctionCatalog).GetMethods(BindingFlags.Public | BindingFlags.Static))
			{
				if (builder.GetParameters().Length == 0) list.Items.Add(builder.Name);
			}
			list.SetBounds(10, 10, 340, 330);
			// SelectedItem is null when nothing is chosen, and Open then returns without doing
			// anything.
			list.DoubleClick += delegate { Open((string)list.SelectedItem); };
			Button open = new Button() { Text = "打开", Bounds = new Rectangle(10, 345, 340, 25) };
			open.Click += delegate { Open((string)list.SelectedItem); };
			formula.SetBounds(10, 380, 250, 25);
			Button openFormula = new Button() { Text = "公式", Bounds = new Rectangle(270, 378, 80, 25) };
			openFormula.Click += delegate { OpenFormula(formula.Text); };
			status.SetBounds(10, 410, 340, 60);
			Controls.AddRange(new Control[] { list, open, formula, openFormula, status });
		}

		/// <summary>
		///     <para>打开一个数据表格</para>
		/// </summary>
		internal CalculatorForm Open(string builder)
		{
			if (builder == null) return null;
			// The name came from the list built above, so GetMethod finds the static parameterless
			// builder, which is invoked with no target and no arguments.
			FunctionBase spec = (FunctionBase)typeof(FunctionCatalog).GetMethod(builder).Invoke(null, null);
			return Show(new CalculatorForm(spec, builder));
		}

		/// <summary>
		///     <para>打开输入的公式</para>
		/// </summary>
		internal CalculatorForm OpenFormula(string text)
		{
			// Only DomainException, which Expression.Parse raises for bad text, is caught; its
			// Formula part shows which text failed.
			try
			{
				return Show(new CalculatorForm(FunctionCatalog.CreateFromSourceSpec(new InputSource(text)), text));
			}
			catch (DomainException e)
			{
				status.Text = e.Message + " " + e.Formula;
				return null;
			}
		}

		private CalculatorForm Show(CalculatorForm window)
		{
			status.Text = String.Empty;
			// Passing this makes the main window the owner of the new one.
			window.Show(this);
			return window;
		}
	}

	/// <summary>
	///     <para>数据表格的窗口</para>
	/// </summary>
	internal sealed class CalculatorForm : SplashForm
	{
		private readonly FunctionBase spec;
		/// <summary>
		/// Input fields come first and letter fields after them, the order in which Compute passes
		/// their texts to the spec.
		/// </summary>
		internal readonly List<Vast> fields = new List<Vast>();
		/// <summary>
		/// Parallel with plain: one pair per result row, filled from columns 0 and 1 of Run's
		/// result.
		/// </summary>
		internal readonly List<Label> shown = new List<Label>();
		internal readonly List<Label> plain = new List<Label>();
		internal readonly Label status = new Label();
		/// <summary>
		/// Y position of the next row in Down; Add moves it 26 down, and the buttons move it 36.
		/// </summary>
		private int top = 8;

		internal CalculatorForm(FunctionBase spec, string name) : base("SteelBlue")
		{
			this.spec = spec;
			Text = name;
			StartPosition = FormStartPosition.CenterScreen;
			if (spec.Hint != null) Add(new Label() { Text = spec.Hint }, null);
			for (int i = 0; i < spec.Inputs; i++)
			{
				// Titles holds the Inputs input titles first and the Rows result titles after
				// them, hence the Inputs + i below.
				Field(spec.Titles[i], String.Empty);
			}
			// Letters 3 gives one blank letter field; any other value gives |Letters| fields
			// prefilled from "xy", so 2 or -2 gives fields x and y.
			int letters = spec.Letters == 3 ? 1 : Math.Abs(spec.Letters);
			for (int i = 0; i < letters; i++)
			{
				Field("字母", spec.Letters == 3 ? String.Empty : "xy"[i].ToString());
			}
			for (int i = 0; i < spec.Rows; i++)
			{
				shown.Add(new Label());
				plain.Add(new Label());
				Add(shown[i], spec.Titles[spec.Inputs + i]);
				Add(plain[i], null);
			}
			ImageButton compute = new ImageButton() { Text = "计算" };
			compute.Click += delegate { Compute(); };
			ImageButton close = new ImageButton() { Text = "关闭", Theme = ImageButton.ButtonState.Normal };
			close.Click += delegate { Close(); };
			compute.Location = new System.Drawing.Point(8, top);
			close.Location = new System.Drawing.Point(100, top);
			Down.Controls.Add(compute);
			Down.Controls.Add(close);
			AcceptButton = compute;
			CancelButton = close;
			top += 36;
			// Only a FunctionSpec gets the decimals switch, which starts from
			// Options.ShowDecimals.
			FunctionSpec values = spec as FunctionSpec;
			if (values != null)
			{
				CheckBox decimals = new CheckBox() { Text = "显示小数", Checked = Options.ShowDecimals, ForeColor = Color.White };
				decimals.CheckedChanged += delegate { values.SwitchDecimals(decimals.Checked); };
				Add(decimals, null);
			}
			Add(status, null);
			status.ForeColor = Color.Yellow;
			status.Height = 40;
			// Room for the rows plus a margin, capped at 700: top 300 gives 440.
			ClientSize = new Size(ClientSize.Width, Math.Min(100 + top + 40, 700));
		}

		private void Field(string title, string text)
		{
			Vast field = new Vast() { Text = text };
			fields.Add(field);
			Add(field, title);
		}

		/// <summary>
		///     <para>一行：标题在左，控件在右</para>
		/// </summary>
		private void Add(Control control, string title)
		{
			if (title != null)
			{
				Down.Controls.Add(new Label() { Text = title, ForeColor = Color.White, Bounds = new Rectangle(8, top, 120, 22) });
			}
			// Titled controls start at 132, after the 120-wide title, and untitled ones start at
			// 8; both widths end the control at 448.
			control.Bounds = new Rectangle(title == null ? 8 : 132, top, title == null ? 440 : 316, 22);
			if (control is Label) control.ForeColor = Color.White;
			Down.Controls.Add(control);
			top += 26;
		}

		/// <summary>
		///     <para>计算：拒绝或出错都写在窗口里</para>
		/// </summary>
		private void Compute()
		{
			string[] s = fields.ConvertAll(f => f.Text).ToArray();
			// Old results are cleared first, so a refused or failed input leaves no stale rows.
			foreach (Label row in shown.Concat(plain)) row.Text = String.Empty;
			// A non-null text from Check refuses the input, and Run is then not called.
			string refusal = spec.Check(s);
			if (refusal != null)
			{
				status.Text = refusal;
				return;
			}
			try
			{
				string[,] rows = spec.Run(s);
				for (int i = 0; i < rows.GetLength(0); i++)
				{
					shown[i].Text = rows[i, 0];
					plain[i].Text = rows[i, 1];
				}
				status.Text = String.Empty;
			}
			catch (DomainException e)
			{
				status.Text = e.Message + " " + e.Formula;
			}
			catch (Exception e)
			{
				status.Text = e.Message;
			}
		}
	}
}
