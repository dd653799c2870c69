/*
 * Runs FunctionCatalog specs the way the window does: Run calls Check and requires it to pass,
 * then runs the spec and reads the shown text from column 0. Relation symbols and other fixed
 * texts come from Strings.Lookup ids, so the expected strings are built from the same lookups the
 * specs use rather than spelled out. Tests cover exact arithmetic, equation and curve solving,
 * geometry, sets and integers, formulas typed in at run time, and the exception each invalid input
 * must raise. One test flips the static decimal switch and restores it in finally, so the tests
 * that run after it still see exact forms.
 */
using System;
using System.Linq;
using Amalon.Jalnotec;
using Inunx;
using Xunit;

public class JalnotecTests
{
  static string L(int id) { return Strings.Lookup(id); }
  static readonly string Eq = L(-1857878809);

  // Runs a spec as the window does: its input rules first, then its run.
  static string[,] Run(FunctionBase spec, params string[] s)
  {
    // Requiring no refusal here means that any DomainException a test expects comes from the run
    // itself, not from the input rules.
    Assert.Null(spec.Check(s));
    return spec.Run(s);
  }

  static string Shown(FunctionBase spec, params string[] s)
  {
    // Row 0, column 0 is the first row's shown text; column 1 holds the plain text.
    return Run(spec, s)[0, 0];
  }

  [Fact]
  public void NumberParseSimplifies()
  {
    Assert.Equal("14", Shown(FunctionCatalog.CreateNumberParseSpec(), "2+3*4"));
    // 1/2+1/3 = 3/6+2/6 = 5/6.
    Assert.Equal("5/6", Shown(FunctionCatalog.CreateNumberParseSpec(), "1/2+1/3"));
    // √8 = √(4·2), and the square factor 4 comes out as 2.
    Assert.Equal("2√2", Shown(FunctionCatalog.CreateNumberParseSpec(), "√8"));
    Assert.Equal("5x", Shown(FunctionCatalog.CreateNumberParseSpec(), "x+x+3x"));
    // The product of two equal roots gives back the radicand. Only the "/(x+2)" denominator is
    // pinned, so the shown form of the numerator may vary.
    Assert.Contains("/(x+2)", Shown(FunctionCatalog.CreateNumberParseSpec(), "√((x+1)/(x+2))*√((x+1)/(x+2))"));
    // "2+" passes the character rule, so the exception has to come from parsing.
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreateNumberParseSpec(), "2+"));
  }

  [Fact]
  public void PolynomialsCollectToOneSide()
  {
    // 2x+1 = 5 moves everything to the left as 2x+1-5 = 2x-4, followed by the lookup text on the
    // other side.
    Assert.Equal("2x-4" + Eq + L(-1857872367), Shown(FunctionCatalog.CreatePolynomialParseSpec(), "2x+1" + Eq + "5"));
    Assert.Equal("2x-2" + Eq + L(-1857872367), Shown(FunctionCatalog.CreateDerivativeSpec(), "x+x+1" + Eq + "3"));
  }

  [Fact]
  public void PolynomialValueSolvesAndFlipsInequalities()
  {
    Assert.Equal("x" + Eq + "2", Shown(FunctionCatalog.CreatePolynomialValueSpec(), "2x+1" + Eq + "5", "x"));
    // The letter a stays in the result: x = -1/(a+1).
    Assert.Equal("x" + Eq + "-1/(a+1)", Shown(FunctionCatalog.CreatePolynomialValueSpec(), "x+1/(a+1)" + Eq + "0", "x"));
    string less = L(-1857872691), more = L(-1857872651);
    Assert.Equal("x" + less + "2", Shown(FunctionCatalog.CreatePolynomialValueAltSpec(), "2x+1" + less + "5", "x"));
    // Dividing -2x by -2 swaps the relation for the other one, and 4/-2 gives -2.
    Assert.Equal("x" + more + "-2", Shown(FunctionCatalog.CreatePolynomialValueAltSpec(), "-2x" + less + "4", "x"));
    // A negative denominator that is a sum flips the inequality too.
    Assert.Equal("x" + more + "1-√2", Shown(FunctionCatalog.CreatePolynomialValueAltSpec(), "x/(1-√2)" + less + "1", "x"));
  }

  [Fact]
  public void QuadraticRootsAndCoefficients()
  {
    string text = Shown(FunctionCatalog.CreatePolynomialRootSpec(), "x^2-3x+2" + Eq + "0", "x");
    // x²-3x+2 = (x-1)(x-2), and the roots come out in the order 2, then 1.
    Assert.Equal("x" + L(-1857872524) + "2" + L(-1857872514) + "x" + L(-1857873261) + "1", text);
    string[,] r = Run(FunctionCatalog.CreatePolynomialFactorSpec(), "x^2-3x+2" + Eq + "0", "x");
    // The rows are a = 1, b = -3, c = 2 and the discriminant 9-8 = 1.
    Assert.Equal(new[] { "1", "-3", "2", "1" }, new[] { r[0, 0], r[1, 0], r[2, 0], r[3, 0] });
  }

  [Fact]
  public void PolynomialSumSolvesTwoEquations()
  {
    // Adding the equations gives 2x = 4, so x = 2 and y = 1.
    string[,] r = Run(FunctionCatalog.CreatePolynomialSumSpec(), "x+y" + Eq + "3", "x-y" + Eq + "1", "x", "y");
    Assert.Equal("2", r[0, 0]);
    Assert.Equal("1", r[1, 0]);
    r = Run(FunctionCatalog.CreatePolynomialSumSpec(), "ax+y" + Eq + "3", "x-y" + Eq + "1", "x", "y");
    // (a+1)x = 4. The test pins the shown form 4a/(a²+a), which equals 4/(a+1) when a ≠ 0, and y =
    // x-1 = (3-a)/(a+1).
    Assert.Equal(new[] { "4a/(a²+a)", "(-a+3)/(a+1)" }, new[] { r[0, 0], r[1, 0] });
  }

  [Fact]
  public void CurvesGiveValuesAndCoefficients()
  {
    // At x = 2, 2²+1 = 5; row 1 echoes the curve with x² written as a superscript.
    string[,] r = Run(FunctionCatalog.CreateCurveSpec(), "y" + Eq + "x^2+1", "2", "x", "y");
    Assert.Equal("y" + Eq + "5", r[0, 0]);
    Assert.Equal("y" + Eq + "x²+1", r[1, 0]);
    r = Run(FunctionCatalog.CreateCurveDerivativeSpec(), "y" + Eq + "2x+1", "x", "y");
    Assert.Equal(new[] { "2", "1", "y" + Eq + "2x+1" }, new[] { r[0, 0], r[1, 0], r[2, 0] });
    r = Run(FunctionCatalog.CreateCurveQuadSpec(), "y" + Eq + "x^2-3x+2", "x", "y");
    Assert.Equal(new[] { "1", "-3", "2", "1", "y" + Eq + "x²-3x+2" }, new[] { r[0, 0], r[1, 0], r[2, 0], r[3, 0], r[4, 0] });
    r = Run(FunctionCatalog.CreateCurveQuadSpec(), "y" + Eq + "-x^2+2x+3", "x", "y");
    // Here a = -1 keeps its sign, so a negative leading coefficient must be turned back after
    // splitting. The discriminant is 2²-4·(-1)·3 = 16.
    Assert.Equal(new[] { "-1", "2", "3", "16" }, new[] { r[0, 0], r[1, 0], r[2, 0], r[3, 0] });
  }

  [Fact]
  public void CurvesMeet()
  {
    // x+1 = -x+3 gives x = 1 and y = 2.
    Assert.Equal("(1,2)", Shown(FunctionCatalog.CreateConicIntersectionSpec(), "y" + Eq + "x+1", "y" + Eq + "-x+3", "x", "y"));
    string[,] r = Run(FunctionCatalog.CreateConicPairSpec(), "y" + Eq + "x", "y" + Eq + "x^2", "x", "y");
    // Sorting removes any dependence on the root order: x = x² has the roots 0 and 1.
    Assert.Equal(new[] { "(0,0)", "(1,1)" }, new[] { r[0, 0], r[1, 0] }.OrderBy(p => p, StringComparer.Ordinal));
    r = Run(FunctionCatalog.CreateConicPairAltSpec(), "y" + Eq + "x", "y" + Eq + "1/x", "x", "y");
    // x = 1/x means x² = 1, so the points are (1,1) and (-1,-1).
    Assert.Equal(new[] { "(-1,-1)", "(1,1)" }, new[] { r[0, 0], r[1, 0] }.OrderBy(p => p, StringComparer.Ordinal));
    // A parabola given as the first curve, where a line is expected, must throw.
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreateConicIntersectionSpec(), "y" + Eq + "x^2", "y" + Eq + "x", "x", "y"));
  }

  [Fact]
  public void PointsReflectMeasureAndAdd()
  {
    // Reflecting in y = x swaps the coordinates.
    Assert.Equal("(0,2)", Shown(FunctionCatalog.CreatePointReflectionSpec(), "(2,0)", "y" + Eq + "x", "x", "y"));
    // √(3²+4²) = √25 = 5; the next line shows that √2 stays exact.
    Assert.Equal("5", Shown(FunctionCatalog.CreatePointDistanceSpec(), "(0,0)", "(3,4)"));
    Assert.Equal("√2", Shown(FunctionCatalog.CreatePointDistanceSpec(), "(0,0)", "(1,1)"));
    Assert.Equal("(5,6)", Shown(FunctionCatalog.CreateVectorSpec(), "(1,2)", "(3,4)"));
  }

  [Fact]
  public void TrianglesByHeron()
  {
    // Heron: s = 6 and √(6·3·2·1) = 6; for side 2 three times, s = 3 and √(3·1·1·1) = √3.
    Assert.Equal("6", Shown(FunctionCatalog.CreateTriangleAreaSpec(), "3", "4", "5"));
    Assert.Equal("√3", Shown(FunctionCatalog.CreateTriangleAreaSpec(), "2", "2", "2"));
    string[,] r = Run(FunctionCatalog.CreateTriangleMedianSpec(), "3", "4", "5");
    // 12/5 equals twice the area 6 divided by the side 5.
    Assert.Equal(new[] { "4", "3", "12/5" }, new[] { r[0, 0], r[1, 0], r[2, 0] });
  }

  [Fact]
  public void CirclesAndSolids()
  {
    FunctionSpec spec = (FunctionSpec)FunctionCatalog.CreateCircleAreaSpec();
    string[,] r = Run(spec, "3");
    // For radius 3, 2π·3 = 6π and π·3² = 9π.
    Assert.Equal(new[] { "6π", "9π" }, new[] { r[0, 0], r[1, 0] });
    // The switch is static, so finally must restore it; 6π ≈ 18.8496.
    spec.SwitchDecimals(true);
    try
    {
      Assert.StartsWith("18.84", Run(spec, "3")[0, 0]);
    }
    finally
    {
      spec.SwitchDecimals(false);
    }
    Assert.Equal("9", Shown(FunctionCatalog.CreateSumProductSpec(), "2", "4", "3"));
    Assert.Equal("22", Shown(FunctionCatalog.CreateSumOfProductsSpec(), "1", "2", "3"));
    r = Run(FunctionCatalog.CreateCircleSpec(), "3");
    // At radius 3, 4π·3² and (4/3)π·3³ both equal 36π.
    Assert.Equal(new[] { "36π", "36π" }, new[] { r[0, 0], r[1, 0] });
  }

  [Fact]
  public void SetsAndIntegers()
  {
    Assert.Equal("3", Shown(FunctionCatalog.CreateTextConcatSpec(), "1,2,3", "3,4"));
    Assert.Equal("1", Shown(FunctionCatalog.CreateTextAltSpec2(), "1,2", "2"));
    // 5 is not in {1,2}, and the spec throws.
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreateTextAltSpec2(), "1,2", "5"));
    Assert.Equal("12", Shown(FunctionCatalog.CreateIntegerSumSpec(), "4", "6"));
    Assert.Equal("6", Shown(FunctionCatalog.CreateIntegerAltSpec(), "12", "18"));
    // Starting at 1 with step 2 over 5 terms: 1+3+5+7+9 = 25; zero terms must throw.
    Assert.Equal("25", Shown(FunctionCatalog.CreateArithmeticSeriesSpec(), "1", "2", "5"));
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreateArithmeticSeriesSpec(), "1", "2", "0"));
  }

  [Fact]
  public void TypedFormulaTakesItsLettersAsInputs()
  {
    // The letters a and b become the two inputs, and 3·4/2 = 6.
    FunctionSpec spec = FunctionCatalog.CreateFromSourceSpec(new Exenasin.InputSource("a*b/2"));
    Assert.Equal(2, spec.Inputs);
    Assert.Equal("6", Shown(spec, "3", "4"));
  }

  [Fact]
  public void InputRulesRefuseBeforeTheRun()
  {
    FunctionBase spec = FunctionCatalog.CreateTriangleAreaSpec();
    // An empty input and a letter in a numbers-only input are each refused by Check, before any
    // run.
    Assert.NotNull(spec.Check(new[] { "3", "", "5" }));
    Assert.NotNull(spec.Check(new[] { "3", "a", "5" }));
  }

  [Fact]
  public void TriangleCrossGivesThePositiveArea()
  {
    Assert.Equal("6", Shown(FunctionCatalog.CreateTriangleCrossSpec(), "(0,0)", "(4,0)", "(0,3)"));
    // Reversing the vertex order flips the sign of the cross product, and the result must still be
    // |4·3|/2 = 6.
    Assert.Equal("6", Shown(FunctionCatalog.CreateTriangleCrossSpec(), "(0,0)", "(0,3)", "(4,0)"));
    string wrap = L(-1857878088);
    // When a letter leaves the sign unknown, the area 4a/2 = 2a is shown wrapped on both sides in
    // the same lookup text.
    Assert.Equal(wrap + "2a" + wrap, Shown(FunctionCatalog.CreateTriangleCrossSpec(), "(0,0)", "(a,0)", "(0,4)"));
  }

  [Fact]
  public void CirclePairUsesTheHeight()
  {
    string[,] r = Run(FunctionCatalog.CreateCirclePairSpec(), "1", "2");
    // Radius 1 and height 2: 2π·1²+2π·1·2 = 6π and π·1²·2 = 2π; with height 5 these become 12π and
    // 5π.
    Assert.Equal(new[] { "6π", "2π" }, new[] { r[0, 0], r[1, 0] });
    r = Run(FunctionCatalog.CreateCirclePairSpec(), "1", "5");
    Assert.Equal(new[] { "12π", "5π" }, new[] { r[0, 0], r[1, 0] });
  }

  [Fact]
  public void CustomTextDividesWithRemainder()
  {
    FunctionBase spec = FunctionCatalog.CreateCustomTextSpec();
    // 7 ÷ 2 gives 3 remainder 1.
    Assert.Equal("3……1", Shown(spec, "7", "2"));
    // A negative divisor shows the quotient with a 负 prefix and keeps the remainder 1.
    Assert.Equal("负3……1", Shown(spec, "7", "-2"));
    // The quotient truncates toward zero and the remainder takes the dividend's sign: -7 = 2·(-3)
    // - 1.
    Assert.Equal("-3……-1", Shown(spec, "-7", "2"));
    // An exact division shows no remainder part.
    Assert.Equal("2", Shown(spec, "6", "3"));
    // A zero divisor raises DivideByZeroException, not DomainException.
    Assert.Throws<DivideByZeroException>(() => Run(spec, "7", "0"));
  }

  [Fact]
  public void ExpressionsExpandReduceAndReadBack()
  {
    string[][] cases =
    {
      new[] { "(x+1)^2", "x²+2x+1" }, new[] { "√2*√3", "√6" }, new[] { "1/√2", "√2/2" },
      new[] { "8^(2/3)", "4" }, new[] { "(2x+2)/(x+1)", "2" }, new[] { "1/(1+x)+1/(1-x)", "-2/(x²-1)" },
      new[] { "3/(2x)", "3/(2x)" }, new[] { "1.5x-π", "3x/2-π" }, new[] { "5!", "120" },
    };
    foreach (string[] c in cases)
    {
      string[,] r = Run(FunctionCatalog.CreateNumberParseSpec(), c[0]);
      Assert.Equal(c[1], r[0, 0]);
      // The plain-text column must read back unchanged, so its output is valid parser input.
      Assert.Equal(r[0, 1], Expression.Parse(r[0, 1]).ToString());
    }
  }

  [Fact]
  public void ImpossibleValuesThrowDomainException()
  {
    // The denominator x-x is zero.
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreateNumberParseSpec(), "1/(x-x)"));
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreateNumberParseSpec(), "2.5!"));
    // The sides 1, 1 and 5 break the triangle inequality.
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreateTriangleAreaSpec(), "1", "1", "5"));
    // 2 = 4 has no x left to solve for.
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreatePolynomialValueSpec(), "2" + Eq + "4", "x"));
    // The missing ')' makes Point.Parse throw.
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreatePointDistanceSpec(), "(1,2", "(0,0)"));
    // Parallel lines never meet, and a line below the parabola misses it.
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreateConicIntersectionSpec(), "y" + Eq + "x+1", "y" + Eq + "x+3", "x", "y"));
    // x-5 = x² gives x²-x+5 = 0, whose discriminant 1-20 = -19 is negative.
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreateConicPairSpec(), "y" + Eq + "x-5", "y" + Eq + "x^2", "x", "y"));
    // y = x is not of the form k/x: x·x still contains x.
    Assert.Throws<DomainException>(() => Run(FunctionCatalog.CreateConicPairAltSpec(), "y" + Eq + "x", "y" + Eq + "x", "x", "y"));
  }

  [Fact]
  public void IrrationalRootsStayExact()
  {
    string text = Shown(FunctionCatalog.CreatePolynomialRootSpec(), "x^2-2" + Eq + "0", "x");
    Assert.Equal("x" + L(-1857872524) + "√2" + L(-1857872514) + "x" + L(-1857873261) + "-√2", text);
    // 2 = x² gives x = √2, so the first point is (√2,2).
    Assert.Equal("(√2,2)", Run(FunctionCatalog.CreateConicPairSpec(), "y" + Eq + "2", "y" + Eq + "x^2", "x", "y")[0, 0]);
  }
}
