using System;

/// <summary>
/// A point (X, Y) of the plane.
/// </summary>
internal sealed class Point
{
    internal Expression X;
    internal Expression Y;

    internal Point(Expression x, Expression y)
    {
        X = x;
        Y = y;
    }

    /// <summary>
    /// Reads "(x,y)"; the comma that splits it is the one outside any inner bracket.
    /// </summary>
    internal static Point Parse(string text)
    {
        string t = text.Trim();
        int depth = 0, comma = -1;
        for (int i = 0; i < t.Length; i++)
        {
            if (t[i] == '(') depth++;
            else if (t[i] == ')') depth--;
            else if (t[i] == ',' && depth == 1 && comma < 0) comma = i;
        }
        if (comma < 0 || t[0] != '(' || t[t.Length - 1] != ')')
            throw new DomainException("点要写成(x,y)", text);
        return new Point(Expression.Parse(t.Substring(1, comma - 1)), Expression.Parse(t.Substring(comma + 1, t.Length - comma - 2)));
    }

    /// <summary>
    /// The distance between two points.
    /// </summary>
    internal static Expression Distance(Point a, Point b)
    {
        return ((a.X - b.X).Pow(2L) + (a.Y - b.Y).Pow(2L)).Root(2L);
    }

    internal string Describe()
    {
        return "(" + X.Describe() + "," + Y.Describe() + ")";
    }

    public override string ToString()
    {
        return "(" + X + "," + Y + ")";
    }
}

/// <summary>
/// A curve in the letters x and y, given as y = f(x): Operand is its "= 0" side, y - f(x), or x·y - k
/// for y = k/x so that it stays a polynomial.
/// </summary>
internal sealed class Curve
{
    internal Expression Operand;
    private Expression function;
    private char x;
    private char y;

    private Curve() { }

    /// <summary>
    /// Parses text with Equation.Parse. kind 0 is any function y = f(x), 1 a line y = kx + b,
    /// 2 a parabola y = ax² + bx + c and 3 y = k/x; another shape throws DomainException.
    /// </summary>
    internal static Curve Parse(string text, char x, char y, int kind)
    {
        Equation equation = Equation.Parse(text);
        equation.Operand.Expand();
        Expression coefficient, rest;
        Equation.RemoveVariable(equation.Operand, y, out coefficient, out rest);
        if (coefficient.Coefficient.Numerator == 0L) throw new DomainException("不是" + y + "关于" + x + "的函数", text);
        Curve curve = new Curve() { x = x, y = y, function = rest.Negate() / coefficient };
        curve.Operand = new Expression(y) - curve.function;
        if (kind == 1 || kind == 2)
        {
            Expression a, b, c, d;
            Equation.SplitByVariable(curve.function.Copy(), x, out a, out b, out c, out d);
            if ((a.Coefficient.Numerator == 0L) != (kind == 1)) throw new DomainException(kind == 1 ? "不是直线" : "不是抛物线", text);
        }
        else if (kind == 3)
        {
            Expression k = curve.function * new Expression(x);
            if (k.Coefficient.Numerator == 0L || k.ToString().IndexOf(x) >= 0) throw new DomainException("不是反比例函数", text);
            curve.Operand = curve.Operand * new Expression(x);
        }
        else if (kind != 0) throw new DomainException("不认识的曲线", text);
        return curve;
    }

    /// <summary>
    /// Puts x0 in for x, in place: the function becomes its value there.
    /// </summary>
    internal void Substitute(Expression x0)
    {
        function.Substitute(x, x0);
        Operand.Substitute(x, x0);
    }

    /// <summary>
    /// The slope and intercept of a line, as SplitByVariable gives them.
    /// </summary>
    internal void LineCoefficients(out Expression k, out Expression b)
    {
        Expression a, d;
        Equation.SplitByVariable(function.Copy(), x, out a, out k, out b, out d);
    }

    /// <summary>
    /// a, b, c and the discriminant of a parabola y = ax² + bx + c. SplitByVariable makes a negative
    /// a positive, as an equation allows, so the signs are turned back when they were changed.
    /// </summary>
    internal void ParabolaCoefficients(out Expression a, out Expression b, out Expression c, out Expression d)
    {
        Equation.SplitByVariable(function.Copy(), x, out a, out b, out c, out d);
        Expression t = new Expression(x);
        if ((a * t * t + b * t + c).CompareTo(function) != 0)
        {
            a.Negate();
            b.Negate();
            c.Negate();
        }
    }

    /// <summary>
    /// Where two lines meet.
    /// </summary>
    internal static Point Intersection(Curve first, Curve second)
    {
        Equation meeting = new Equation(first.function.Copy(), second.function.Copy());
        return first.At(meeting.Take(first.x));
    }

    /// <summary>
    /// The two points where a line meets a parabola or y = k/x.
    /// </summary>
    internal static Point[] Intersections(Curve line, Curve curve)
    {
        Equation meeting = curve.Copy();
        meeting.Substitute(curve.y, line.function.Copy());
        Expression first, second;
        meeting.SplitRoots(curve.x, out first, out second);
        return new Point[] { line.At(first), line.At(second) };
    }

    private Point At(Expression x0)
    {
        Curve copy = Copy();
        copy.Substitute(x0.Copy());
        return new Point(x0, copy.function);
    }

    internal string Describe()
    {
        return y + Strings.Lookup(-1857878809) + function.Describe();
    }

    internal Curve Copy()
    {
        return new Curve() { Operand = Operand.Copy(), function = function.Copy(), x = x, y = y };
    }

    public override string ToString()
    {
        return y + Strings.Lookup(-1857878809) + function.ToString();
    }
}
