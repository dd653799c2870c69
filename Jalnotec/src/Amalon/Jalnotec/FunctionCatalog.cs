/*
 * Builds the catalog of calculator entries. Each public Create… method fills in a FunctionSpec or
 * TextFunctionSpec with input rules, column titles from Strings.Lookup and a Calculate delegate.
 * The delegate parses the typed strings into Expression, Equation, Curve or Point values and
 * renders the answer. FunctionSpec builders store their object in the shared static spec field and
 * then call Finish, which attaches the SetShowDecimals handler and returns that same object, so
 * the field must be assigned earlier in the same builder. Text builders return a one-element
 * string array from their delegate and never go through Finish.
 */
using DortaRen;
using Inunx;
using System;
using System.Runtime.CompilerServices;

namespace Amalon.Jalnotec
{
	/// <summary>
	///     <para>操作数据表格，耶！</para>
	/// </summary>
	internal static class FunctionCatalog
	{
		#region A-DataTable 临时变量
		/// <summary>
		///     <para>返回一个数据表格</para>
		/// </summary>
		private static FunctionSpec spec = null;
		#endregion


		#region 总回调
		/// <summary>
		///     <para>显示或隐藏小数</para>
		/// </summary>
		private static void SetShowDecimals(bool x)
		{
			// Every spec passed through Finish or CreateFromSourceSpec gets this as its SwitchDecimals
			// handler, so all of them write the same static Options.ShowDecimals.
			Options.ShowDecimals = x;
		}
		#endregion



		#region 最原始的数据表格：常见算式
		/// <summary>
		/// The Calculate delegates here use only their argument s and never the spec field. A spec
		/// returned earlier therefore keeps working after later builders overwrite that field.
		/// </summary>
		public static FunctionBase CreateNumberParseSpec()
		{
			string[] titles = { Strings.Lookup(-1857876267), Strings.Lookup(-1857876288) };
			// Assigning the shared field here is what Finish relies on at the end of this builder.
			spec = new FunctionSpec(1, 0, 1, 0, Strings.Lookup(-1857876235), titles);
			spec.Rules[0] = new ValueInputRule(Operators.Expressions);
			spec.Calculate = delegate(string[] s)
			{
				// The result is one row: column 0 holds Describe() and column 1 holds ToString().
				// The other FunctionSpec delegates in this class build the same two-column layout
				// by hand.
				Expression s2 = Expression.Parse(s[0]);
				string[,] result = new string[1, 2];
				result[0, 0] = s2.Describe();
				result[0, 1] = s2.ToString();
				return result;
			};
			return Finish();
		}
		public static FunctionBase CreatePolynomialParseSpec()
		{
			string[] titles = { Strings.Lookup(-1857876458), Strings.Lookup(-1857876473) };
			spec = new FunctionSpec(1, 0, 1, 0, Strings.Lookup(-1857876470), titles);
			// Same pattern as CreateNumberParseSpec, but the input rule uses Operators.Equations
			// and the text is parsed as an Equation.
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				Equation polynomial = Equation.Parse(s[0]);
				string[,] result = new string[1, 2];
				result[0, 0] = polynomial.Describe();
				result[0, 1] = polynomial.ToString();
				return result;
			};
			return Finish();
		}
		public static FunctionBase CreatePolynomialValueSpec()
		{
			string[] titles = { Strings.Lookup(-1857876395), Strings.Lookup(-1857876414) };
			spec = new FunctionSpec(1, 1, 1, 0, Strings.Lookup(-1857876363), titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				Equation polynomial = Equation.Parse(s[0]);
				// s[1][0] takes the first character of the second input as a single letter. An
				// empty second input makes that index throw IndexOutOfRangeException after s[0]
				// has been parsed.
				return polynomial.FormatSolution(s[1][0]);
			};
			return Finish();
		}
		public static FunctionBase CreatePolynomialRootSpec()
		{
			string[] titles = { Strings.Lookup(-1857876046), Strings.Lookup(-1857876414) };
			// The constructor arguments match CreatePolynomialValueSpec except for the null title.
			// The delegate differs only in calling FormatRoots instead of FormatSolution.
			spec = new FunctionSpec(1, 1, 1, 0, null, titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				Equation polynomial = Equation.Parse(s[0]);
				return polynomial.FormatRoots(s[1][0]);
			};
			return Finish();
		}
		public static FunctionBase CreatePolynomialSumSpec()
		{
			string[] titles = { Strings.Lookup(-1857876051), Strings.Lookup(-1857876014), Strings.Lookup(-1857876025), Strings.Lookup(-1857875978) };
			// Only two input rules are set, yet the delegate reads four strings. s[0] and s[1] are
			// parsed as equations, and the first characters of s[2] and s[3] are passed to
			// Equation.SolveSystem ahead of the two parsed equations.
			spec = new FunctionSpec(2, 2, 2, 0, null, titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Rules[1] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				Equation firstEquation = Equation.Parse(s[0]);
				Equation secondEquation = Equation.Parse(s[1]);
				return Equation.SolveSystem(s[2][0], s[3][0], firstEquation, secondEquation);
			};
			return Finish();
		}
		public static FunctionBase CreatePolynomialFactorSpec()
		{
			string[] titles = { Strings.Lookup(-1857876046), Strings.Lookup(-1857875995), Strings.Lookup(-1857875992), Strings.Lookup(-1857876205), Strings.Lookup(-1857876218) };
			spec = new FunctionSpec(1, 1, 4, 0, Strings.Lookup(-1857876169), titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				Equation polynomial = Equation.Parse(s[0]);
				Expression quadraticPart;
				Expression linearPart;
				Expression constantPart;
				Expression delta;
				// SplitTerms fills four out values from the equation and the letter in s[1][0].
				// Each becomes one result row, in the order the variables are declared above.
				polynomial.SplitTerms(s[1][0], out quadraticPart, out linearPart, out constantPart, out delta);
				string[,] result = new string[4, 2];
				result[0, 0] = quadraticPart.Describe();
				result[0, 1] = quadraticPart.ToString();
				result[1, 0] = linearPart.Describe();
				result[1, 1] = linearPart.ToString();
				result[2, 0] = constantPart.Describe();
				result[2, 1] = constantPart.ToString();
				result[3, 0] = delta.Describe();
				result[3, 1] = delta.ToString();
				return result;
			};
			return Finish();
		}
		public static FunctionBase CreateCurveSpec()
		{
			string[] titles = { Strings.Lookup(-1857876122), Strings.Lookup(-1857876841), Strings.Lookup(-1857876864), Strings.Lookup(-1857876801) };
			// Only s[0] and s[1] get rules. The delegate also takes the first characters of s[2]
			// and s[3] as the two letters for Curve.Parse.
			spec = new FunctionSpec(2, -2, 1, 1, Strings.Lookup(-1857876818), titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Rules[1] = new ValueInputRule(Operators.Expressions);
			spec.Calculate = delegate(string[] s)
			{
				// The last argument of Curve.Parse is 0 here, while the other builders in this
				// class pass 1, 2 or 3.
				Curve graph = Curve.Parse(s[0], s[2][0], s[3][0], 0);
				// shownBefore and textBefore are read before graph.Substitute(...) runs, so row 1 keeps the text from before
				// that call while row 0 is read after it.
				string shownBefore = graph.Describe();
				string textBefore = graph.ToString();
				// graph is read again after Substitute receives s[1] parsed as an Expression. Row
				// 0 therefore shows whatever state that call leaves graph in.
				graph.Substitute(Expression.Parse(s[1]));
				string[,] result = new string[2, 2];
				result[0, 0] = graph.Describe();
				result[0, 1] = graph.ToString();
				result[1, 0] = shownBefore;
				result[1, 1] = textBefore;
				return result;
			};
			return Finish();
		}
		public static FunctionBase CreateCurveDerivativeSpec()
		{
			string[] titles = { Strings.Lookup(-1857876799), Strings.Lookup(-1857876752), Strings.Lookup(-1857875992), Strings.Lookup(-1857876801) };
			// Only s[0] has a rule. The letters come from s[1] and s[2], not from s[2] and s[3] as
			// in CreateCurveSpec.
			spec = new FunctionSpec(1, -2, 2, 1, Strings.Lookup(-1857876741), titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				Curve line = Curve.Parse(s[0], s[1][0], s[2][0], 1);
				// The copy is taken before LineCoefficients runs, so row 2 shows the line as
				// parsed, whatever that call does to line.
				Curve original = line.Copy();
				Expression slope;
				Expression intercept;
				line.LineCoefficients(out slope, out intercept);
				string[,] result = new string[3, 2];
				result[0, 0] = slope.Describe();
				result[0, 1] = slope.ToString();
				result[1, 0] = intercept.Describe();
				result[1, 1] = intercept.ToString();
				result[2, 0] = original.Describe();
				result[2, 1] = original.ToString();
				return result;
			};
			return Finish();
		}
		public static FunctionBase CreateCurveQuadSpec()
		{
			string[] titles = { Strings.Lookup(-1857876982), Strings.Lookup(-1857875995), Strings.Lookup(-1857875992), Strings.Lookup(-1857876205), Strings.Lookup(-1857876218), Strings.Lookup(-1857876801) };
			spec = new FunctionSpec(1, -2, 4, 1, Strings.Lookup(-1857876935), titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				Curve parabola = Curve.Parse(s[0], s[1][0], s[2][0], 2);
				// Same order as in CreateCurveSpec: the last row keeps the text read before
				// parabola.ParabolaCoefficients(out …).
				string shownBefore = parabola.Describe();
				string textBefore = parabola.ToString();
				Expression quadraticPart;
				Expression linearPart;
				Expression constantPart;
				Expression delta;
				// ParabolaCoefficients fills the parts shown in rows 0 to 3. This is the same row
				// layout CreatePolynomialFactorSpec builds from SplitTerms.
				parabola.ParabolaCoefficients(out quadraticPart, out linearPart, out constantPart, out delta);
				string[,] result = new string[5, 2];
				result[0, 0] = quadraticPart.Describe();
				result[0, 1] = quadraticPart.ToString();
				result[1, 0] = linearPart.Describe();
				result[1, 1] = linearPart.ToString();
				result[2, 0] = constantPart.Describe();
				result[2, 1] = constantPart.ToString();
				result[3, 0] = delta.Describe();
				result[3, 1] = delta.ToString();
				result[4, 0] = shownBefore;
				result[4, 1] = textBefore;
				return result;
			};
			return Finish();
		}
		public static FunctionBase CreateConicIntersectionSpec()
		{
			string[] titles = { Strings.Lookup(-1857876884), Strings.Lookup(-1857876579), Strings.Lookup(-1857876594) };
			spec = new FunctionSpec(2, -2, 1, 0, null, titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Rules[1] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				// Both equations are parsed with the same pair of letters, so the two lines share
				// their variables. Curve.Intersection returns one Point, rendered as the single
				// row.
				char xLetter = s[2][0];
				char yLetter = s[3][0];
				Curve firstLine = Curve.Parse(s[0], xLetter, yLetter, 1);
				Curve secondLine = Curve.Parse(s[1], xLetter, yLetter, 1);
				Point meeting = Curve.Intersection(firstLine, secondLine);
				string[,] result = new string[1, 2];
				result[0, 0] = meeting.Describe();
				result[0, 1] = meeting.ToString();
				return result;
			};
			return Finish();
		}
		public static FunctionBase CreateConicPairSpec()
		{
			string[] titles = { Strings.Lookup(-1857876799), Strings.Lookup(-1857876982), Strings.Lookup(-1857876557), Strings.Lookup(-1857876574) };
			spec = new FunctionSpec(2, -2, 2, 0, null, titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Rules[1] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				char xLetter = s[2][0];
				char yLetter = s[3][0];
				Curve line = Curve.Parse(s[0], xLetter, yLetter, 1);
				// The line and the second curve are parsed with 1 and 2 as Curve.Parse's last
				// argument. Their meeting points come from Curve.Intersections.
				Curve parabola = Curve.Parse(s[1], xLetter, yLetter, 2);
				Point[] meetings = Curve.Intersections(line, parabola);
				string[,] result = new string[2, 2];
				// Both rows index meetings directly, so Curve.Intersections must return at least two points here.
				result[0, 0] = meetings[0].Describe();
				result[0, 1] = meetings[0].ToString();
				result[1, 0] = meetings[1].Describe();
				result[1, 1] = meetings[1].ToString();
				return result;
			};
			return Finish();
		}
		public static FunctionBase CreateConicPairAltSpec()
		{
			string[] titles = { Strings.Lookup(-1857876799), Strings.Lookup(-1857876527), Strings.Lookup(-1857876557), Strings.Lookup(-1857876574) };
			spec = new FunctionSpec(2, -2, 2, 0, null, titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Rules[1] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				char xLetter = s[2][0];
				char yLetter = s[3][0];
				Curve line = Curve.Parse(s[0], xLetter, yLetter, 1);
				// Apart from the second title and passing 3 as Curve.Parse's last argument, this
				// matches CreateConicPairSpec, including the fixed two-row indexing of meetings.
				Curve hyperbola = Curve.Parse(s[1], xLetter, yLetter, 3);
				Point[] meetings = Curve.Intersections(line, hyperbola);
				string[,] result = new string[2, 2];
				result[0, 0] = meetings[0].Describe();
				result[0, 1] = meetings[0].ToString();
				result[1, 0] = meetings[1].Describe();
				result[1, 1] = meetings[1].ToString();
				return result;
			};
			return Finish();
		}
		#endregion


		#region B-DataTable 简易代数计算
		public static FunctionBase CreatePolynomialParseAltSpec()
		{
			string[] titles = { Strings.Lookup(-1857876538), Strings.Lookup(-1857876495) };
			spec = new FunctionSpec(1, 0, 1, 0, Strings.Lookup(-1857876506), titles);
			// Copies CreatePolynomialParseSpec except for the title keys and an input rule built
			// from Operators.Inequalities. Equation.Parse still reads the text.
			spec.Rules[0] = new ValueInputRule(Operators.Inequalities);
			spec.Calculate = delegate(string[] s)
			{
				Equation polynomial = Equation.Parse(s[0]);
				string[,] result = new string[1, 2];
				result[0, 0] = polynomial.Describe();
				result[0, 1] = polynomial.ToString();
				return result;
			};
			return Finish();
		}
		public static FunctionBase CreatePolynomialValueAltSpec()
		{
			string[] titles = { Strings.Lookup(-1857876733), Strings.Lookup(-1857876414) };
			spec = new FunctionSpec(1, 1, 1, 0, Strings.Lookup(-1857876678), titles);
			// Same as CreatePolynomialValueSpec except for the titles and the
			// Operators.Inequalities rule.
			spec.Rules[0] = new ValueInputRule(Operators.Inequalities);
			spec.Calculate = delegate(string[] s)
			{
				Equation polynomial = Equation.Parse(s[0]);
				return polynomial.FormatSolution(s[1][0]);
			};
			return Finish();
		}
		public static FunctionBase CreatePolynomialRootAltSpec()
		{
			string[] titles = { Strings.Lookup(-1857876639), Strings.Lookup(-1857876414) };
			// Same as CreatePolynomialRootSpec except for the first title and the
			// Operators.Inequalities rule.
			spec = new FunctionSpec(1, 1, 1, 0, null, titles);
			spec.Rules[0] = new ValueInputRule(Operators.Inequalities);
			spec.Calculate = delegate(string[] s)
			{
				Equation polynomial = Equation.Parse(s[0]);
				return polynomial.FormatRoots(s[1][0]);
			};
			return Finish();
		}
		/// <summary>
		///     <para>海伦公式</para>
		/// </summary>
		public static FunctionBase CreateTriangleAreaSpec()
		{
			string[] titles = { Strings.Lookup(-1857877346), Strings.Lookup(-1857877361), Strings.Lookup(-1857877320), Strings.Lookup(-1857877335) };
			// Three inputs, each checked with Operators.Numbers, and one result row.
			spec = new FunctionSpec(3, 0, 1, 0, Strings.Lookup(-1857877286), titles);
			for (int e = 0; e < 3; e++)
			{
				spec.Rules[e] = new ValueInputRule(Operators.Numbers);
			}
			spec.Calculate = delegate(string[] s)
			{
				Expression s1 = Expression.Parse(s[0]);
				Expression s2 = Expression.Parse(s[1]);
				Expression s3 = Expression.Parse(s[2]);
				// HeronArea returns the area as an Expression. Sides 3, 4 and 5 give 6.
				Expression result = HeronArea(s1, s2, s3);
				string[,] rr = new string[1, 2];
				rr[0, 0] = result.Describe();
				rr[0, 1] = result.ToString();
				return rr;
			};
			return Finish();
		}
		public static FunctionBase CreateTriangleMedianSpec()
		{
			string[] titles = { Strings.Lookup(-1857877346), Strings.Lookup(-1857877361), Strings.Lookup(-1857877320), Strings.Lookup(-1857877479), Strings.Lookup(-1857877452), Strings.Lookup(-1857877465) };
			spec = new FunctionSpec(3, 0, 3, 0, Strings.Lookup(-1857877286), titles);
			for (int e = 0; e < 3; e++)
			{
				spec.Rules[e] = new ValueInputRule(Operators.Numbers);
			}
			spec.Calculate = delegate(string[] s)
			{
				Expression s1 = Expression.Parse(s[0]);
				Expression s2 = Expression.Parse(s[1]);
				Expression s3 = Expression.Parse(s[2]);
				Expression result = HeronArea(s1, s2, s3);
				// MultiplyBy(2L) is applied to result before height1 and height2 are taken from it with Copy(), and
				// DivideBy(s3) comes only after both of those calls.
				result.MultiplyBy(2L);
				// Copy gives each height its own value, so the DivideBy calls below change neither
				// result nor each other. With sides 3, 4 and 5, result is 12 after doubling.
				// height1 = 12/3 = 4, height2 = 12/4 = 3, and result finally becomes 12/5.
				Expression height1 = result.Copy();
				height1.DivideBy(s1);
				Expression height2 = result.Copy();
				height2.DivideBy(s2);
				result.DivideBy(s3);
				string[,] r = new string[3, 2];
				r[0, 0] = height1.Describe();
				r[0, 1] = height1.ToString();
				r[1, 0] = height2.Describe();
				r[1, 1] = height2.ToString();
				r[2, 0] = result.Describe();
				r[2, 1] = result.ToString();
				return r;
			};
			return Finish();
		}
		/// <summary>
		///     <para>求圆周长和圆面积</para>
		/// </summary>
		public static FunctionBase CreateCircleAreaSpec()
		{
			string[] titles = { Strings.Lookup(-1857877422), Strings.Lookup(-1857877427), Strings.Lookup(-1857877380) };
			spec = new FunctionSpec(1, 0, 2, 0, Strings.Lookup(-1857877405), titles);
			spec.Rules[0] = new ValueInputRule(Operators.Expressions);
			spec.Calculate = delegate(string[] s)
			{
				Expression radius = Expression.Parse(s[0]);
				Expression pi = new Expression('π');
				// Row 0 is 2·π·r and row 1 is π·r². A radius of 3 gives 6π and 9π.
				Expression result1 = radius * pi * 2L;
				Expression result2 = radius.Pow(2L) * pi;
				string shown1 = result1.Describe();
				string shown2 = result2.Describe();
				// The Replace changes only the Describe() text. The ToString() columns keep the
				// original rendering.
				shown1 = shown1.Replace(Strings.Lookup(-1857878132), Strings.Lookup(-1857878091));
				shown2 = shown2.Replace(Strings.Lookup(-1857878132), Strings.Lookup(-1857878091));
				string[,] rr = new string[2, 2];
				rr[0, 0] = shown1;
				rr[0, 1] = result1.ToString();
				rr[1, 0] = shown2;
				rr[1, 1] = result2.ToString();
				return rr;
			};
			return Finish();
		}
		/// <summary>
		///     <para>求综合代数式的值</para>
		/// </summary>
		public static FunctionBase CreateSumProductSpec()
		{
			string[] titles = { Strings.Lookup(-1857877076), Strings.Lookup(-1857877037), Strings.Lookup(-1857877054), Strings.Lookup(-1857877001) };
			spec = new FunctionSpec(3, 0, 1, 0, null, titles);
			for (int e = 0; e < 3; e++)
			{
				spec.Rules[e] = new ValueInputRule(Operators.Expressions);
			}
			spec.Calculate = delegate(string[] s)
			{
				Expression x = Expression.Parse(s[0]);
				Expression y = Expression.Parse(s[1]);
				Expression z = Expression.Parse(s[2]);
				// z is halved before the product, so the result is (x + y)·z / 2. Inputs 2, 4 and
				// 3 give 6·3/2 = 9.
				z.DivideBy(2L);
				Expression area = (x + y) * z;
				string[,] rr = new string[1, 2];
				rr[0, 0] = area.Describe();
				rr[0, 1] = area.ToString();
				return rr;
			};
			return Finish();
		}
		/// <summary>
		///     <para>两点之间的距离</para>
		/// </summary>
		public static FunctionBase CreatePointDistanceSpec()
		{
			string[] titles = { Strings.Lookup(-1857877018), Strings.Lookup(-1857877015), Strings.Lookup(-1857877220) };
			spec = new FunctionSpec(2, 0, 1, 0, Strings.Lookup(-1857877245), titles);
			// Both inputs use the Points rule and are read by Point.Parse. Point.Distance returns
			// an Expression that fills the single row.
			spec.Rules[0] = new ValueInputRule(Operators.Points);
			spec.Rules[1] = new ValueInputRule(Operators.Points);
			spec.Calculate = delegate(string[] s)
			{
				Point point1 = Point.Parse(s[0]);
				Point point2 = Point.Parse(s[1]);
				Expression result = Point.Distance(point1, point2);
				string[,] r = new string[1, 2];
				r[0, 0] = result.Describe();
				r[0, 1] = result.ToString();
				return r;
			};
			return Finish();
		}
		/// <summary>
		///     <para>三角形面积</para>
		/// </summary>
		public static FunctionBase CreateTriangleCrossSpec()
		{
			string[] titles = { Strings.Lookup(-1857877018), Strings.Lookup(-1857877015), Strings.Lookup(-1857877180), Strings.Lookup(-1857877169) };
			spec = new FunctionSpec(3, 0, 1, 0, Strings.Lookup(-1857877245), titles);
			for (int e = 0; e < 3; e++)
			{
				spec.Rules[e] = new ValueInputRule(Operators.Points);
			}
			spec.Calculate = delegate(string[] s)
			{
				Point point1 = Point.Parse(s[0]);
				Point point2 = Point.Parse(s[1]);
				Point point3 = Point.Parse(s[2]);
				// These six products expand the 3×3 determinant whose rows are (X, Y, 1) for the
				// three points, so swapping two points flips its sign. Points with (X, Y) of (0,
				// 0), (4, 0) and (0, 3) give 12 before the MultiplyBy call.
				Expression area = point1.X * point2.Y + point1.Y * point3.X + point2.X * point3.Y - point3.X * point2.Y - point1.X * point3.Y - point1.Y * point2.X;
				// Halving turns the determinant into a signed area, so the 12 in the example above
				// becomes 6.
				area.MultiplyBy(new Fraction(1L, 2L));
				string shownText;
				string plainText;
				// A constant area with a negative numerator is negated, so listing the points in
				// reverse order turns −6 back into 6. A non-constant area cannot have its sign
				// settled. In that case both columns are instead wrapped before and after with the
				// same looked-up string.
				if (area.IsConstant())
				{
					if (area.Coefficient.Numerator < 0L) area.Negate();
					shownText = area.Describe();
					plainText = area.ToString();
				}
				else
				{
					shownText = area.Describe();
					plainText = area.ToString();
					shownText = Strings.Lookup(-1857878088) + shownText + Strings.Lookup(-1857878088);
					plainText = Strings.Lookup(-1857878088) + plainText + Strings.Lookup(-1857878088);
				}
				string[,] r = new string[1, 2];
				r[0, 0] = shownText;
				r[0, 1] = plainText;
				return r;
			};
			return Finish();
		}
		public static FunctionBase CreateVectorSpec()
		{
			string[] titles = { Strings.Lookup(-1857877018), Strings.Lookup(-1857877015), Strings.Lookup(-1857877126) };
			spec = new FunctionSpec(2, 0, 1, 0, Strings.Lookup(-1857877245), titles);
			spec.Rules[0] = new ValueInputRule(Operators.Points);
			spec.Rules[1] = new ValueInputRule(Operators.Points);
			spec.Calculate = delegate(string[] s)
			{
				Point p1 = Point.Parse(s[0]);
				Point p2 = Point.Parse(s[1]);
				// p2's coordinates are doubled before the subtraction, so the result is 2·p2 − p1.
				// With p1 at (1, 1) and p2 at (3, 2) it is (5, 3), which is p1 mirrored through
				// p2.
				p2.X.MultiplyBy(2L);
				p2.Y.MultiplyBy(2L);
				Point result = new Point(p2.X - p1.X, p2.Y - p1.Y);
				string[,] r = new string[1, 2];
				r[0, 0] = result.Describe();
				r[0, 1] = result.ToString();
				return r;
			};
			return Finish();
		}
		/// <summary>
		///     <para>求对称点</para>
		/// </summary>
		public static FunctionBase CreatePointReflectionSpec()
		{
			string[] titles = { Strings.Lookup(-1857877141), Strings.Lookup(-1857876799), Strings.Lookup(-1857877126) };
			spec = new FunctionSpec(2, -2, 1, 0, Strings.Lookup(-1857877245), titles);
			spec.Rules[0] = new ValueInputRule(Operators.Points);
			spec.Rules[1] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				// The point comes from s[0] and the mirror line from s[1]. The line's letters are
				// the first characters of s[2] and s[3], which have no rules of their own.
				Point p = Point.Parse(s[0]);
				Curve mirror = Curve.Parse(s[1], s[2][0], s[3][0], 1);
				Expression k;
				Expression b;
				// LineCoefficients splits the mirror line into k and b, the two values the
				// reflection formula below uses.
				mirror.LineCoefficients(out k, out b);
				// Both coordinates share the divisor k.Pow(2L) + 1. With k = 1, b = 0, k.Pow(2L)
				// equal to 1 and p at (X, Y) = (2, 0), x = 2·2/2 − 2 = 0 and y = 2·2/2 − 0 = 2,
				// which is p mirrored in y = x.
				Expression x = ((p.X + k * p.Y - k * b) * 2L / (k.Pow(2L) + 1L)) - p.X;
				Expression y = (k * p.X + k.Pow(2L) * p.Y + b) * 2L / (k.Pow(2L) + 1L) - p.Y;
				Point result = new Point(x, y);
				string[,] r = new string[1, 2];
				r[0, 0] = result.Describe();
				r[0, 1] = result.ToString();
				return r;
			};
			return Finish();
		}
		public static FunctionBase CreateTextConcatSpec()
		{
			string[] titles = { Strings.Lookup(-1857877860), Strings.Lookup(-1857877887), Strings.Lookup(-1857877834) };
			// Text specs are returned directly rather than through Finish, so they never touch the
			// shared spec field and get no SwitchDecimals handler.
			TextFunctionSpec textSpec = new TextFunctionSpec(2, 1, Strings.Lookup(-1857877831), titles);
			textSpec.Rules[0] = new TextInputRule(Operators.Expressions);
			textSpec.Rules[1] = new TextInputRule(Operators.Expressions);
			textSpec.Calculate = delegate(string[] s)
			{
				// MathUtil.Intersect receives the two raw strings unparsed. Its result is the only
				// entry of the returned array.
				return new string[] { MathUtil.Intersect(s[0], s[1]) };
			};
			return textSpec;
		}
		public static FunctionBase CreateTextAltSpec()
		{
			string[] titles = { Strings.Lookup(-1857877860), Strings.Lookup(-1857877887), Strings.Lookup(-1857877998) };
			TextFunctionSpec textSpec = new TextFunctionSpec(2, 1, Strings.Lookup(-1857877831), titles);
			textSpec.Rules[0] = new TextInputRule(Operators.Expressions);
			textSpec.Rules[1] = new TextInputRule(Operators.Expressions);
			textSpec.Calculate = delegate(string[] s)
			{
				// Same layout as CreateTextConcatSpec, but with a different result title and
				// MathUtil.Union as the call.
				return new string[] { MathUtil.Union(s[0], s[1]) };
			};
			return textSpec;
		}
		public static FunctionBase CreateTextAltSpec2()
		{
			string[] titles = { Strings.Lookup(-1857878011), Strings.Lookup(-1857878006), Strings.Lookup(-1857877953) };
			TextFunctionSpec textSpec = new TextFunctionSpec(2, 1, Strings.Lookup(-1857877831), titles);
			textSpec.Rules[0] = new TextInputRule(Operators.Expressions);
			textSpec.Rules[1] = new TextInputRule(Operators.Expressions);
			textSpec.Calculate = delegate(string[] s)
			{
				// Same layout again, with its own first two titles, and MathUtil.Subtract as the
				// call, so the order of s[0] and s[1] matters here.
				return new string[] { MathUtil.Subtract(s[0], s[1]) };
			};
			return textSpec;
		}
		public static FunctionBase CreateIntegerSumSpec()
		{
			string[] titles = { Strings.Lookup(-1857877982), Strings.Lookup(-1857877929), Strings.Lookup(-1857877948) };
			// Passes a null title, unlike the MathUtil set-operation specs above.
			TextFunctionSpec textSpec = new TextFunctionSpec(2, 1, null, titles);
			textSpec.Rules[0] = new TextInputRule(Operators.Equations);
			textSpec.Rules[1] = new TextInputRule(Operators.Equations);
			textSpec.Calculate = delegate(string[] s)
			{
				// long.Parse throws FormatException for text that is not an integer and
				// OverflowException outside the long range, both before MathUtil.Lcm runs.
				long firstNumber = long.Parse(s[0]);
				long secondNumber = long.Parse(s[1]);
				return new string[] { MathUtil.Lcm(firstNumber, secondNumber).ToString() };
			};
			return textSpec;
		}
		public static FunctionBase CreateIntegerAltSpec()
		{
			string[] titles = { Strings.Lookup(-1857877982), Strings.Lookup(-1857877929), Strings.Lookup(-1857877899) };
			TextFunctionSpec textSpec = new TextFunctionSpec(2, 1, null, titles);
			textSpec.Rules[0] = new TextInputRule(Operators.Equations);
			textSpec.Rules[1] = new TextInputRule(Operators.Equations);
			textSpec.Calculate = delegate(string[] s)
			{
				long firstNumber = long.Parse(s[0]);
				long secondNumber = long.Parse(s[1]);
				// Same parsing rules as CreateIntegerSumSpec, but the result is MathUtil.Gcd of
				// the two numbers.
				return new string[] { MathUtil.Gcd(firstNumber, secondNumber).ToString() };
			};
			return textSpec;
		}
		/// <summary>
		///     <para>等差数列（正解）</para>
		/// </summary>
		public static FunctionBase CreateArithmeticSeriesSpec()
		{
			string[] titles = { Strings.Lookup(-1857877914), Strings.Lookup(-1857877611), Strings.Lookup(-1857877580), Strings.Lookup(-1857877585) };
			// Three inputs and one result. Every rule is a TextInputRule on Operators.Equations,
			// and int.Parse reads them below.
			TextFunctionSpec textSpec = new TextFunctionSpec(3, 1, Strings.Lookup(-1857877550), titles);
			for (int e = 0; e < 3; e++)
			{
				textSpec.Rules[e] = new TextInputRule(Operators.Equations);
			}
			textSpec.Calculate = delegate(string[] s)
			{
				// int.Parse rejects text that is not an integer. A term count of zero or less
				// raises DomainException before any summing starts.
				int firstTerm = int.Parse(s[0]);
				int difference = int.Parse(s[1]);
				int termCount = int.Parse(s[2]);
				if (termCount <= 0)
				{
					throw new DomainException(Strings.Lookup(-1857878112));
				}
				int i;
				int lastTerm = firstTerm;
				// Adds difference exactly termCount − 1 times, so lastTerm ends as the termCount-th term. The work grows
				// linearly with the count.
				for (i = 0; i < termCount - 1; i++)
				{
					lastTerm += difference;
				}
				// The loop above leaves lastTerm as the last term, firstTerm + (termCount − 1)·difference, so this is (first +
				// last)·n / 2. With 1, 2 and 5 terms, lastTerm = 9 and sum = (1 + 9)·5 / 2 = 25. The
				// product is always even because n(2·first + (n − 1)·diff) has an even factor
				// whether n is odd or even, so the integer division drops nothing.
				int sum = (firstTerm + lastTerm) * termCount / 2;
				return new string[] { sum.ToString() };
			};
			return textSpec;
		}
		/// <summary>
		///     <para>能不能求余？</para>
		/// </summary>
		public static FunctionBase CreateCustomTextSpec()
		{
			// The second title is a literal string, not a Strings.Lookup key like the other
			// titles.
			string[] titles = { Strings.Lookup(-1857877749), "除数", Strings.Lookup(-1857877702) };
			TextFunctionSpec textSpec = new TextFunctionSpec(2, 1, Strings.Lookup(-1857877719), titles);
			textSpec.Rules[0] = new TextInputRule(Operators.Equations);
			textSpec.Rules[1] = new TextInputRule(Operators.Equations);
			textSpec.Calculate = delegate(string[] s)
			{
				int dividend = int.Parse(s[0]);
				int divisor = int.Parse(s[1]);
				string head;
				// A negative divisor only sets head; Math.Abs then makes the divisor non-negative
				// for the division. Math.Abs throws OverflowException for int.MinValue.
				if (divisor < 0)
				{
					head = "负";
				}
				else
				{
					head = null;
				}
				divisor = Math.Abs(divisor);
				string answer;
				int remainder;
				// Math.DivRem truncates toward zero, and the remainder takes the dividend's sign.
				// A divisor of 0 makes it throw DivideByZeroException. 17 and −5 give quotient 3,
				// remainder 2 and the answer "负3……2". −17 and 5 give −3 and −2, shown as "-3……-2".
				int quotient = Math.DivRem(dividend, divisor, out remainder);
				if (remainder != 0)
				{
					// The remainder part is appended only when it is non-zero, so 15 and 5 give
					// just "3".
					answer = quotient.ToString() + "……" + remainder.ToString();
				}
				else
				{
					answer = quotient.ToString();
				}
				if (head != null)
				{
					answer = head + answer;
				}
				return new string[] { answer };
			};
			return textSpec;
		}
		#endregion


		#region Z1-DataTable B-Advanced 综合数式计算
		public static FunctionBase CreateReplaceSpec()
		{
			string[] titles = { Strings.Lookup(-1857876288), Strings.Lookup(-1857877684), Strings.Lookup(-1857877635) };
			spec = new FunctionSpec(2, 3, 1, 0, Strings.Lookup(-1857877654), titles);
			spec.Rules[0] = new ValueInputRule(Operators.Expressions);
			spec.Rules[1] = new ValueInputRule(Operators.Expressions);
			spec.Calculate = delegate(string[] s)
			{
				// Every occurrence of s[2] in the text of s[0] is replaced by s[1] wrapped in two
				// looked-up strings, and only then parsed. This is a plain text replace, so s[2]
				// also matches inside longer names. An empty s[2] makes string.Replace throw
				// ArgumentException.
				string expression = s[0].Replace(s[2], Strings.Lookup(-1857876315) + s[1] + Strings.Lookup(-1857876307));
				Expression result = Expression.Parse(expression);
				string[,] r = new string[1, 2];
				r[0, 0] = result.Describe();
				r[0, 1] = result.ToString();
				return r;
			};
			return Finish();
		}
		public static FunctionBase CreateReplacePolynomialSpec()
		{
			string[] titles = { Strings.Lookup(-1857876473), Strings.Lookup(-1857877684), Strings.Lookup(-1857878361) };
			spec = new FunctionSpec(2, 3, 1, 0, null, titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Rules[1] = new ValueInputRule(Operators.Expressions);
			spec.Calculate = delegate(string[] s)
			{
				// Same text substitution as CreateReplaceSpec, but the result is parsed as an
				// Equation.
				string expression = s[0].Replace(s[2], Strings.Lookup(-1857876315) + s[1] + Strings.Lookup(-1857876307));
				Equation polynomial = Equation.Parse(expression);
				string[,] r = new string[1, 2];
				r[0, 0] = polynomial.Describe();
				r[0, 1] = polynomial.ToString();
				return r;
			};
			return Finish();
		}
		public static FunctionBase CreateSumOfProductsSpec()
		{
			string[] titles = { Strings.Lookup(-1857878318), Strings.Lookup(-1857878335), Strings.Lookup(-1857878288), Strings.Lookup(-1857878297) };
			spec = new FunctionSpec(3, 0, 1, 0, null, titles);
			for (int e = 0; e < 3; e++)
			{
				spec.Rules[e] = new ValueInputRule(Operators.Expressions);
			}
			spec.Calculate = delegate(string[] s)
			{
				Expression x = Expression.Parse(s[0]);
				Expression y = Expression.Parse(s[1]);
				Expression z = Expression.Parse(s[2]);
				// Computes 2·(xy + xz + yz). Inputs 2, 3 and 4 give 2·(6 + 8 + 12) = 52.
				Expression surface = (x * y + x * z + y * z) * 2L;
				string[,] rr = new string[1, 2];
				rr[0, 0] = surface.Describe();
				rr[0, 1] = surface.ToString();
				return rr;
			};
			return Finish();
		}
		public static FunctionBase CreateCircleSpec()
		{
			string[] titles = { Strings.Lookup(-1857878510), Strings.Lookup(-1857878527), Strings.Lookup(-1857878478) };
			spec = new FunctionSpec(1, 0, 1, 1, null, titles);
			spec.Rules[0] = new ValueInputRule(Operators.Expressions);
			spec.Calculate = delegate(string[] s)
			{
				Expression radius = Expression.Parse(s[0]);
				Expression pi = new Expression('π');
				// Row 0 is 4·π·r² and row 1 is 4·π·r³/3. A radius of 3 gives 36π for both.
				Expression result1 = radius.Pow(2L) * pi * 4L;
				Expression result2 = radius.Pow(3L) * pi * 4L / 3L;
				string shown1 = result1.Describe();
				string shown2 = result2.Describe();
				shown1 = shown1.Replace(Strings.Lookup(-1857878132), Strings.Lookup(-1857878091));
				shown2 = shown2.Replace(Strings.Lookup(-1857878132), Strings.Lookup(-1857878091));
				string[,] rr = new string[2, 2];
				rr[0, 0] = shown1;
				rr[0, 1] = result1.ToString();
				rr[1, 0] = shown2;
				rr[1, 1] = result2.ToString();
				return rr;
			};
			return Finish();
		}
		public static FunctionBase CreateCirclePairSpec()
		{
			string[] titles = { Strings.Lookup(-1857878495), Strings.Lookup(-1857878446), Strings.Lookup(-1857878451), Strings.Lookup(-1857878408) };
			spec = new FunctionSpec(2, 0, 1, 1, null, titles);
			spec.Rules[0] = new ValueInputRule(Operators.Expressions);
			spec.Rules[1] = new ValueInputRule(Operators.Expressions);
			spec.Calculate = delegate(string[] s)
			{
				Expression radius = Expression.Parse(s[0]);
				Expression height = Expression.Parse(s[1]);
				Expression pi = new Expression('π');
				Expression result1 = radius * pi * 2L;
				Expression result2 = radius.Pow(2L) * pi;
				// result1 is 2·π·r and result2 is π·r². Row 0 is result1·h + 2·result2 and row 1
				// is result2·h. With r = 2 and h = 5, these are 4π·5 + 8π = 28π and 20π.
				Expression result3 = result1 * height + result2 * 2L;
				Expression result4 = result2 * height;
				string shown1 = result3.Describe();
				string shown2 = result4.Describe();
				shown1 = shown1.Replace(Strings.Lookup(-1857878132), Strings.Lookup(-1857878091));
				shown2 = shown2.Replace(Strings.Lookup(-1857878132), Strings.Lookup(-1857878091));
				string[,] rr = new string[2, 2];
				rr[0, 0] = shown1;
				rr[0, 1] = result3.ToString();
				rr[1, 0] = shown2;
				rr[1, 1] = result4.ToString();
				return rr;
			};
			return Finish();
		}
		#endregion


		#region W-DataTable R-Rational 数与式的运算
		public static FunctionBase CreateDerivativeSpec()
		{
			string[] titles = { Strings.Lookup(-1857876473), Strings.Lookup(-1857876473) };
			spec = new FunctionSpec(1, 0, 1, 0, Strings.Lookup(-1857878423), titles);
			spec.Rules[0] = new ValueInputRule(Operators.Equations);
			spec.Calculate = delegate(string[] s)
			{
				Equation polynomial = Equation.Parse(s[0]);
				// Expand is called on polynomial.Operand, and both columns are rendered
				// afterwards, so they show the equation as that call leaves it.
				polynomial.Operand.Expand();
				string[,] r = new string[1, 2];
				r[0, 0] = polynomial.Describe();
				r[0, 1] = polynomial.ToString();
				return r;
			};
			return Finish();
		}
		#endregion


		public static FunctionSpec CreateFromSourceSpec(Exenasin.InputSource source)
		{
			// This builder also writes the shared spec field, but it sets SwitchDecimals itself and returns
			// spec without Finish.
			spec = new FunctionSpec(source.LetterCount, source.TypedText, source.LetterTitles, source.ResultTitle);
			for (int e = 0; e < source.LetterCount; e++)
			{
				spec.Rules[e] = new ValueInputRule(Operators.Expressions);
			}
			spec.Calculate = delegate(string[] s)
			{
				// Only the first source.LetterCount strings are parsed, one per input rule set above. With
				// source.LetterCount of 0 the delegate passes an empty array to source.Evaluate.
				Expression[] letterValues = new Expression[source.LetterCount];
				for (int i = 0; i < letterValues.Length; i++)
				{
					letterValues[i] = Expression.Parse(s[i]);
				}
				// source.Evaluate gets the parsed values in input order. The Expression it returns
				// becomes the single result row.
				Expression result = source.Evaluate(letterValues);
				string[,] r = new string[1, 2];
				r[0, 0] = result.Describe();
				r[0, 1] = result.ToString();
				return r;
			};
			// The same handler Finish attaches, so a spec built from a source reacts to the
			// decimals switch like the fixed catalog entries.
			spec.SwitchDecimals = new BoolHandler(SetShowDecimals);
			return spec;
		}


		#region 返回数据表格
		/// <summary>
		///     <para>返回数据表格</para>
		/// </summary>
		private static FunctionBase Finish()
		{
			// Finish takes no argument and works only on the shared field. It returns whichever
			// FunctionSpec was stored last, which is why each builder above assigns spec just
			// before calling it.
			spec.SwitchDecimals = new BoolHandler(SetShowDecimals);
			return spec;
		}
		#endregion


		/// <summary>
		///     <para>海伦公式</para>
		/// </summary>
		private static Expression HeronArea(Expression s1, Expression s2, Expression s3)
		{
			// s is half the perimeter, and Root(2L) takes the square root of s(s − a)(s − b)(s −
			// c). Sides 3, 4 and 5 give s = 6, a product of 6·3·2·1 = 36 and an area of 6.
			Expression s = (s1 + s2 + s3) / 2L;
			Expression result = s * (s - s1) * (s - s2) * (s - s3);
			return result.Root(2L);
		}
	}
}
