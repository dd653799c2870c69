using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Inunx;

/// <summary>
/// A rational number ew/ex, kept reduced, with the sign on the numerator ew.
/// </summary>
internal struct Fraction
{
    internal long ew;
    internal long ex;

    internal Fraction(long numerator, long denominator)
    {
        if (denominator == 0L) throw new DomainException("不能除以零");
        // Gcd is negative only when both are, so its absolute value is taken; the denominator's
        // sign then moves to the numerator.
        long g = Math.Abs(MathUtil.Gcd(numerator, denominator));
        if (denominator < 0L) g = -g;
        ew = numerator / g;
        ex = denominator / g;
    }

    public static Fraction operator +(Fraction a, Fraction b)
    {
        return new Fraction(a.ew * b.ex + b.ew * a.ex, a.ex * b.ex);
    }
    public static Fraction operator *(Fraction a, Fraction b)
    {
        return new Fraction(a.ew * b.ew, a.ex * b.ex);
    }
    public static Fraction operator /(Fraction a, Fraction b)
    {
        return new Fraction(a.ew * b.ex, a.ex * b.ew);
    }
    public static Fraction operator -(Fraction a)
    {
        return new Fraction(-a.ew, a.ex);
    }
    public static bool operator >(Fraction a, Fraction b)
    {
        return a.ew * b.ex > b.ew * a.ex;
    }
    public static bool operator <(Fraction a, Fraction b)
    {
        return b > a;
    }
}

/// <summary>
/// One factor of a term: the letter cn raised to cp. co is null for an unknown and holds the value
/// of a known constant such as π.
/// </summary>
internal sealed class Entry
{
    internal char cn;
    internal Expression cp;
    internal double? co;

    internal Entry(char letter, Expression exponent, double? value)
    {
        cn = letter;
        cp = exponent;
        co = value;
    }
}

/// <summary>
/// A power that stays unevaluated, such as √2 held as 2^(1/2): dr is the base and ds the exponent.
/// </summary>
internal sealed class Pair
{
    internal Expression dr;
    internal Expression ds;

    internal Pair(Expression power, Expression exponent)
    {
        dr = power;
        ds = exponent;
    }
}

/// <summary>
/// A value that the user cannot have: the message, and the expression it was found in when known.
/// </summary>
internal sealed class DomainException : Exception
{
    internal readonly string Formula;

    internal DomainException(string message) : base(message) { }
    internal DomainException(string message, string expression) : base(message)
    {
        Formula = expression;
    }
}

/// <summary>
/// cy · Πcz · Πda when db is null, otherwise cy · Σdb / Σdc. Operators and the in-place methods
/// leave the simplified form: zero is a single term with cy.ew 0, a single term has db null, and a
/// sum has db as its terms (like terms collected, highest degree first) and dc as the terms of its
/// denominator, one Expression(1) when there is none.
/// </summary>
internal sealed class Expression
{
    internal Fraction cy;
    internal List<Entry> cz;
    internal List<Pair> da;
    internal List<Expression> db;
    internal List<Expression> dc;

    internal Expression() : this(1L) { }
    internal Expression(long value) : this(new Fraction(value, 1L)) { }
    private Expression(Fraction value)
    {
        cy = value;
    }
    /// <summary>
    /// A letter; π is the known constant.
    /// </summary>
    internal Expression(char letter) : this(1L)
    {
        cz = new List<Entry> { new Entry(letter, new Expression(1L), letter == 'π' ? Math.PI : (double?)null) };
    }

    public static implicit operator Expression(long value)
    {
        return new Expression(value);
    }
    public static Expression operator +(Expression a, Expression b)
    {
        return Combine(a, b, '+');
    }
    public static Expression operator -(Expression a, Expression b)
    {
        return Combine(a, b, '-');
    }
    public static Expression operator *(Expression a, Expression b)
    {
        return Combine(a, b, '*');
    }
    public static Expression operator /(Expression a, Expression b)
    {
        return Combine(a, b, '/');
    }

    #region Parsing
    /// <summary>
    /// Reads integers, decimals, fractions, letters, π, √, ^, !, brackets, signs and implied
    /// products such as 2x and 3(x+1), and simplifies the result.
    /// </summary>
    internal static Expression dd(string text)
    {
        int i = 0;
        Expression result = ParseSum(text, ref i);
        if (i < text.Length) throw new DomainException("算式有误", text);
        return result;
    }

    private static Expression ParseSum(string s, ref int i)
    {
        Expression result = ParseProduct(s, ref i);
        while (Skip(s, ref i) && (s[i] == '+' || s[i] == '-'))
        {
            bool minus = s[i++] == '-';
            Expression term = ParseProduct(s, ref i);
            result = minus ? result - term : result + term;
        }
        return result;
    }

    private static Expression ParseProduct(string s, ref int i)
    {
        Expression result = ParseUnary(s, ref i);
        while (Skip(s, ref i))
        {
            char c = s[i];
            if (c == '*' || c == '/')
            {
                i++;
                Expression factor = ParseUnary(s, ref i);
                result = c == '*' ? result * factor : result / factor;
            }
            else if (char.IsLetterOrDigit(c) || c == '(' || c == '√' || c == '.')
            {
                result = result * ParsePower(s, ref i);
            }
            else break;
        }
        return result;
    }

    private static Expression ParseUnary(string s, ref int i)
    {
        if (Skip(s, ref i) && (s[i] == '-' || s[i] == '+'))
        {
            bool minus = s[i++] == '-';
            Expression value = ParseUnary(s, ref i);
            return minus ? value.ka() : value;
        }
        return ParsePower(s, ref i);
    }

    private static Expression ParsePower(string s, ref int i)
    {
        Expression value = ParsePrimary(s, ref i);
        while (i < s.Length && s[i] == '!')
        {
            i++;
            if (!(value.df() && value.cy.ex == 1L && value.cy.ew >= 0L))
                throw new DomainException("阶乘只能用于非负整数", s);
            value = new Expression(MathUtil.Factorial(value.cy.ew));
        }
        if (Skip(s, ref i) && s[i] == '^')
        {
            i++;
            return Power(value, ParseUnary(s, ref i));
        }
        return value;
    }

    private static Expression ParsePrimary(string s, ref int i)
    {
        if (!Skip(s, ref i)) throw new DomainException("算式不完整", s);
        char c = s[i];
        if (c == '(')
        {
            i++;
            Expression inner = ParseSum(s, ref i);
            if (!Skip(s, ref i) || s[i] != ')') throw new DomainException("括号不配对", s);
            i++;
            return inner;
        }
        if (c == '√')
        {
            i++;
            return ParsePower(s, ref i).dg(2L);
        }
        if (char.IsLetter(c))
        {
            i++;
            return new Expression(c);
        }
        long numerator = 0L, denominator = 1L;
        int start = i;
        bool point = false;
        for (; i < s.Length && (char.IsDigit(s[i]) || (s[i] == '.' && !point)); i++)
        {
            if (s[i] == '.')
            {
                point = true;
                continue;
            }
            numerator = numerator * 10L + (s[i] - '0');
            if (point) denominator *= 10L;
        }
        if (i == start || (point && i == start + 1)) throw new DomainException("算式有误", s);
        return new Expression(new Fraction(numerator, denominator));
    }

    /// <summary>
    /// Steps over spaces and tells whether any text is left.
    /// </summary>
    private static bool Skip(string s, ref int i)
    {
        while (i < s.Length && s[i] == ' ') i++;
        return i < s.Length;
    }

    /// <summary>
    /// value^exponent for a rational exponent p/q, as value^p taken to the q-th root.
    /// </summary>
    private static Expression Power(Expression value, Expression exponent)
    {
        exponent = exponent.Normalized();
        if (!exponent.df()) throw new DomainException("指数必须是有理数", exponent.jz());
        Expression raised = value.kd(exponent.cy.ew);
        return exponent.cy.ex == 1L ? raised : raised.dg(exponent.cy.ex);
    }
    #endregion

    #region Tests and in-place operations
    /// <summary>
    /// Equals the integer value.
    /// </summary>
    internal bool dd(long value)
    {
        Expression e = Normalized();
        return e.df() && e.cy.ew == value && e.cy.ex == 1L;
    }
    /// <summary>
    /// Multiplies by factor in place.
    /// </summary>
    internal void dd(Fraction factor)
    {
        Assign(this * new Expression(factor));
    }
    /// <summary>
    /// Puts value in for the letter, in place.
    /// </summary>
    internal void dd(char letter, Expression value)
    {
        Assign(Substituted(letter, value).Normalized());
    }
    /// <summary>
    /// Becomes value^(1/root), the solution of x^root = value.
    /// </summary>
    internal void dd(Expression value, Expression root)
    {
        Expression n = root.Normalized();
        if (!n.df()) throw new DomainException("指数必须是有理数", n.jz());
        Assign(Power(value, new Expression(new Fraction(n.cy.ex, n.cy.ew))));
    }
    /// <summary>
    /// A rational number.
    /// </summary>
    internal bool df()
    {
        return db == null && cz == null && da == null;
    }
    internal void df(Expression value)
    {
        Assign(this + value);
    }
    internal void df(long divisor)
    {
        Assign(this / divisor);
    }
    /// <summary>
    /// A single term with no unknowns, so that cy carries its sign.
    /// </summary>
    internal bool dg()
    {
        return db == null && !HasUnknowns();
    }
    /// <summary>
    /// The root-th root as a new expression, with the root's powers taken out: √8 is 2√2.
    /// </summary>
    internal Expression dg(long root)
    {
        Expression e = Normalized();
        Expression inverse = new Expression(new Fraction(1L, root));
        if (e.cy.ew == 0L) return e;
        Expression result = new Expression(1L);
        if (e.db != null)
        {
            result.da = new List<Pair> { new Pair(e, inverse) };
            return result.Normalized();
        }
        result.da = new List<Pair> { new Pair(new Expression(e.cy), inverse) };
        if (e.da != null)
            foreach (Pair p in e.da) result.da.Add(new Pair(p.dr, p.ds * inverse));
        if (e.cz != null)
            result.cz = e.cz.ConvertAll(x => new Entry(x.cn, x.cp * inverse, x.co));
        return result.Normalized();
    }
    internal void dh(Expression divisor)
    {
        Assign(this / divisor);
    }
    internal Expression ka()
    {
        if (db == null) cy = -cy;
        else foreach (Expression term in db) term.ka();
        return this;
    }
    internal void kc(long factor)
    {
        Assign(this * factor);
    }
    /// <summary>
    /// The power as a new expression.
    /// </summary>
    internal Expression kd(long power)
    {
        if (power < 0L) return new Expression(1L) / kd(-power);
        Expression result = new Expression(1L);
        for (long i = 0L; i < power; i++) result = result * this;
        return result;
    }
    internal Expression jx()
    {
        Expression copy = new Expression(cy);
        if (cz != null) copy.cz = cz.ConvertAll(x => new Entry(x.cn, x.cp.jx(), x.co));
        if (da != null) copy.da = da.ConvertAll(x => new Pair(x.dr.jx(), x.ds.jx()));
        if (db != null) copy.db = db.ConvertAll(x => x.jx());
        if (dc != null) copy.dc = dc.ConvertAll(x => x.jx());
        return copy;
    }
    /// <summary>
    /// Expands and collects like terms of an "= 0" side, in place: a sum under the bar is multiplied
    /// out, keeping the sign of a known denominator, so that the terms stand over one Expression(1).
    /// </summary>
    internal void jy()
    {
        List<Expression> num, den;
        Reduce(this, out num, out den);
        Expression below = Make(den, One());
        Assign(Make(!below.HasUnknowns() && below.Value() < 0 ? Negate(num) : num, One()));
    }
    /// <summary>
    /// 0 when both are equal.
    /// </summary>
    internal int CompareTo(Expression other)
    {
        return string.CompareOrdinal(ToString(), other.ToString());
    }

    private void Assign(Expression value)
    {
        cy = value.cy;
        cz = value.cz;
        da = value.da;
        db = value.db;
        dc = value.dc;
    }

    private Expression Substituted(char letter, Expression value)
    {
        Expression result = new Expression(cy);
        if (db != null)
        {
            result.db = db.ConvertAll(x => x.Substituted(letter, value));
            if (dc != null) result.dc = dc.ConvertAll(x => x.Substituted(letter, value));
            return result;
        }
        if (da != null) result.da = da.ConvertAll(x => new Pair(x.dr.Substituted(letter, value), x.ds.jx()));
        Expression put = new Expression(1L);
        if (cz != null)
        {
            result.cz = new List<Entry>();
            foreach (Entry e in cz)
            {
                if (e.co == null && e.cn == letter) put = put * Power(value, e.cp);
                else result.cz.Add(new Entry(e.cn, e.cp.jx(), e.co));
            }
        }
        return result * put;
    }

    private bool HasUnknowns()
    {
        if (cz != null && cz.Exists(x => x.co == null)) return true;
        if (da != null && da.Exists(x => x.dr.HasUnknowns())) return true;
        return (db != null && db.Exists(x => x.HasUnknowns())) || (dc != null && dc.Exists(x => x.HasUnknowns()));
    }
    #endregion

    #region Simplifying
    /// <summary>
    /// The simplified form as a new expression.
    /// </summary>
    private Expression Normalized()
    {
        List<Expression> num, den;
        Reduce(this, out num, out den);
        return Make(num, den);
    }

    /// <summary>
    /// The expression of simplified numerator and denominator terms.
    /// </summary>
    private static Expression Make(List<Expression> num, List<Expression> den)
    {
        if (num.Count == 0) return new Expression(0L);
        if (num.Count == 1 && IsOne(den)) return num[0];
        return new Expression(1L) { db = num, dc = den };
    }

    private static Expression Combine(Expression a, Expression b, char op)
    {
        List<Expression> an, ad, bn, bd;
        Reduce(a, out an, out ad);
        Reduce(b, out bn, out bd);
        switch (op)
        {
            case '-':
                bn = Negate(bn);
                goto case '+';
            case '+':
                AddQuotient(ref an, ref ad, bn, bd);
                break;
            case '*':
                an = Multiply(an, bn);
                ad = Multiply(ad, bd);
                break;
            default:
                an = Multiply(an, bd);
                ad = Multiply(ad, bn);
                break;
        }
        Simplify(ref an, ref ad);
        return Make(an, ad);
    }

    /// <summary>
    /// Gives e as the simplified terms of a numerator and a denominator.
    /// </summary>
    private static void Reduce(Expression e, out List<Expression> num, out List<Expression> den)
    {
        if (e.db == null)
        {
            num = NormalizeTerm(e);
            den = One();
            return;
        }
        ReduceSum(e.db, out num, out den);
        List<Expression> below = One(), belowDen = One();
        if (e.dc != null) ReduceSum(e.dc, out below, out belowDen);
        num = Multiply(Multiply(num, belowDen), new List<Expression> { new Expression(e.cy) });
        den = Multiply(den, below);
        Simplify(ref num, ref den);
    }

    private static void ReduceSum(List<Expression> terms, out List<Expression> num, out List<Expression> den)
    {
        num = new List<Expression>();
        den = One();
        List<Expression> n, d;
        foreach (Expression term in terms)
        {
            Reduce(term, out n, out d);
            AddQuotient(ref num, ref den, n, d);
        }
    }

    private static void AddQuotient(ref List<Expression> num, ref List<Expression> den, List<Expression> otherNum, List<Expression> otherDen)
    {
        if (SumText(den, false) == SumText(otherDen, false))
        {
            num = Collect(num, otherNum);
            return;
        }
        num = Collect(Multiply(num, otherDen), Multiply(otherNum, den));
        den = Multiply(den, otherDen);
    }

    /// <summary>
    /// Divides by a single-term denominator; otherwise clears both sides of their terms' own
    /// denominators, cancels a denominator that the numerator is a multiple of, and gives a longer
    /// denominator a positive first term.
    /// </summary>
    private static void Simplify(ref List<Expression> num, ref List<Expression> den)
    {
        if (den.Count == 0) throw new DomainException("不能除以零");
        if (num.Count == 0)
        {
            den = One();
            return;
        }
        if (den.Count == 1)
        {
            num = Multiply(num, Inverse(den[0]));
            den = One();
            return;
        }
        Expression clear = new Expression(1L) { cz = new List<Entry>() };
        foreach (List<Expression> terms in new[] { num, den })
        {
            foreach (Expression term in terms)
            {
                clear.cy = new Fraction(MathUtil.Lcm(clear.cy.ew, term.cy.ex), 1L);
                if (term.cz == null) continue;
                foreach (Entry e in term.cz)
                {
                    if (e.cp.df() && e.cp.cy.ew < 0L && !clear.cz.Exists(x => x.cn == e.cn && !(x.cp.cy < -e.cp.cy)))
                    {
                        clear.cz.RemoveAll(x => x.cn == e.cn);
                        clear.cz.Add(new Entry(e.cn, new Expression(-e.cp.cy), e.co));
                    }
                }
            }
        }
        List<Expression> clearing = NormalizeTerm(clear);
        num = Multiply(num, clearing);
        den = Multiply(den, clearing);
        List<Expression> ratio = Multiply(new List<Expression> { num[0] }, Inverse(den[0]));
        if (Collect(num, Multiply(den, Negate(ratio))).Count == 0)
        {
            num = ratio;
            den = One();
        }
        else if (den[0].cy.ew < 0L)
        {
            num = Negate(num);
            den = Negate(den);
        }
    }

    private static List<Expression> One()
    {
        return new List<Expression> { new Expression(1L) };
    }

    private static bool IsOne(List<Expression> terms)
    {
        return terms.Count == 1 && terms[0].df() && terms[0].cy.ew == 1L && terms[0].cy.ex == 1L;
    }

    private static List<Expression> Negate(List<Expression> terms)
    {
        return terms.ConvertAll(x => x.jx().ka());
    }

    private static List<Expression> Inverse(Expression term)
    {
        Expression inverse = new Expression(new Fraction(term.cy.ex, term.cy.ew));
        if (term.cz != null) inverse.cz = term.cz.ConvertAll(x => new Entry(x.cn, x.cp.jx().ka(), x.co));
        if (term.da != null) inverse.da = term.da.ConvertAll(x => new Pair(x.dr, x.ds.jx().ka()));
        return NormalizeTerm(inverse);
    }

    private static List<Expression> Multiply(List<Expression> a, List<Expression> b)
    {
        List<Expression> result = new List<Expression>();
        foreach (Expression x in a)
        {
            foreach (Expression y in b)
            {
                Expression product = new Expression(x.cy * y.cy) { cz = new List<Entry>(), da = new List<Pair>() };
                if (x.cz != null) product.cz.AddRange(x.cz);
                if (y.cz != null) product.cz.AddRange(y.cz);
                if (x.da != null) product.da.AddRange(x.da);
                if (y.da != null) product.da.AddRange(y.da);
                result.AddRange(NormalizeTerm(product));
            }
        }
        return Collect(result, new List<Expression>());
    }

    /// <summary>
    /// Adds up like terms of both lists, drops zeros and orders the rest by degree, then by letters.
    /// </summary>
    private static List<Expression> Collect(List<Expression> a, List<Expression> b)
    {
        List<Expression> result = new List<Expression>();
        List<string> keys = new List<string>();
        foreach (List<Expression> terms in new[] { a, b })
        {
            foreach (Expression term in terms)
            {
                string key = Key(term);
                int i = keys.IndexOf(key);
                if (i < 0)
                {
                    keys.Add(key);
                    result.Add(term.jx());
                }
                else result[i].cy = result[i].cy + term.cy;
            }
        }
        result.RemoveAll(x => x.cy.ew == 0L);
        result.Sort((x, y) =>
        {
            int c = Degree(y).CompareTo(Degree(x));
            return c != 0 ? c : string.CompareOrdinal(Key(x), Key(y));
        });
        return result;
    }

    private static string Key(Expression term)
    {
        return TermText(new Expression(1L) { cz = term.cz, da = term.da }, false);
    }

    private static double Degree(Expression term)
    {
        double degree = 0;
        if (term.cz != null)
            foreach (Entry e in term.cz)
                if (e.co == null && e.cp.df()) degree += e.cp.cy.ew / (double)e.cp.cy.ex;
        return degree;
    }

    /// <summary>
    /// Simplifies one term: merges powers of the same letter, evaluates and merges the roots of
    /// numbers (taking their powers out), and multiplies out a sum with no sum under its bar whose
    /// exponents add up to a whole number. Gives no term for zero, and several when such a sum was multiplied out.
    /// </summary>
    private static List<Expression> NormalizeTerm(Expression term)
    {
        Fraction c = term.cy;
        List<Entry> letters = new List<Entry>();
        List<Pair> roots = new List<Pair>();
        Expression sum = null;
        if (term.cz != null)
        {
            foreach (Entry e in term.cz)
            {
                int i = letters.FindIndex(x => x.cn == e.cn);
                if (i < 0) letters.Add(new Entry(e.cn, e.cp.Normalized(), e.co));
                else letters[i].cp = letters[i].cp + e.cp;
            }
        }
        letters.RemoveAll(x => x.cp.dd(0L));
        letters.Sort((x, y) => x.cn.CompareTo(y.cn));
        if (term.da != null)
        {
            foreach (Pair p in term.da)
            {
                Expression power = p.dr.Normalized(), exponent = p.ds.Normalized();
                if (!power.df())
                {
                    int i = roots.FindIndex(x => x.dr.CompareTo(power) == 0);
                    if (i >= 0)
                    {
                        exponent = exponent + roots[i].ds;
                        roots.RemoveAt(i);
                    }
                    if (exponent.df() && exponent.cy.ex == 1L && exponent.cy.ew >= 0L && (power.dc == null || IsOne(power.dc)))
                        sum = power.kd(exponent.cy.ew) * (sum ?? new Expression(1L));
                    else roots.Add(new Pair(power, exponent));
                    continue;
                }
                // power^(u/v) is (power^u)^(1/v); a rational r = a/b under the root is a·b^(v-1)
                // under it, divided by b.
                Fraction r = new Fraction(1L, 1L);
                for (long k = 0L; k < Math.Abs(exponent.cy.ew); k++) r = r * power.cy;
                if (exponent.cy.ew < 0L) r = new Fraction(1L, 1L) / r;
                long v = exponent.cy.ex;
                if (v == 1L || r.ew == 0L)
                {
                    c = c * r;
                    continue;
                }
                if (r.ew < 0L)
                {
                    if (v % 2L == 0L) throw new DomainException("负数不能开偶次方", power.jz());
                    c = -c;
                    r = -r;
                }
                long m = r.ew;
                for (long k = 1L; k < v; k++) m *= r.ex;
                c = c / new Fraction(r.ex, 1L);
                int j = roots.FindIndex(x => x.dr.df() && x.ds.cy.ex == v);
                if (j >= 0)
                {
                    m *= roots[j].dr.cy.ew;
                    roots.RemoveAt(j);
                }
                for (long k = 2L; Math.Pow(k, v) <= m; k++)
                {
                    long kv = (long)Math.Pow(k, v);
                    while (m % kv == 0L)
                    {
                        m /= kv;
                        c = c * new Fraction(k, 1L);
                    }
                }
                if (m != 1L) roots.Add(new Pair(new Expression(m), new Expression(new Fraction(1L, v))));
            }
        }
        List<Expression> result = new List<Expression>();
        if (c.ew == 0L) return result;
        roots.Sort((x, y) => string.CompareOrdinal(RootText(x, false), RootText(y, false)));
        result.Add(new Expression(c) { cz = letters.Count == 0 ? null : letters, da = roots.Count == 0 ? null : roots });
        if (sum == null) return result;
        List<Expression> n, d;
        Reduce(sum, out n, out d);
        return Multiply(result, n);
    }
    #endregion

    #region Text
    /// <summary>
    /// The text shown: x², √, π and fractions; a number's decimal value when Options.dj is set.
    /// </summary>
    internal string jz()
    {
        Expression e = Normalized();
        if (Options.dj && !e.HasUnknowns()) return e.Value().ToString(CultureInfo.InvariantCulture);
        return e.Text(true);
    }

    /// <summary>
    /// Plain text that dd(string) reads back to the same value.
    /// </summary>
    public override string ToString()
    {
        return Normalized().Text(false);
    }

    private double Value()
    {
        double value = cy.ew / (double)cy.ex;
        if (db != null)
        {
            double num = 0, den = dc == null ? 1 : 0;
            db.ForEach(x => num += x.Value());
            if (dc != null) dc.ForEach(x => den += x.Value());
            return value * num / den;
        }
        if (cz != null) cz.ForEach(x => value *= Math.Pow(x.co.Value, x.cp.Value()));
        if (da != null) da.ForEach(x => value *= Math.Pow(x.dr.Value(), x.ds.Value()));
        return value;
    }

    private string Text(bool shown)
    {
        if (db == null) return TermText(this, shown);
        string num = SumText(db, shown);
        if (dc == null || IsOne(dc)) return num;
        return (db.Count > 1 ? "(" + num + ")" : num) + "/(" + SumText(dc, shown) + ")";
    }

    private static string SumText(List<Expression> terms, bool shown)
    {
        StringBuilder text = new StringBuilder();
        foreach (Expression term in terms)
        {
            string t = TermText(term, shown);
            if (text.Length > 0 && t[0] != '-') text.Append('+');
            text.Append(t);
        }
        return text.ToString();
    }

    /// <summary>
    /// Coefficient, letters and roots, with the coefficient's denominator and the letters of
    /// negative exponent after a "/".
    /// </summary>
    private static string TermText(Expression term, bool shown)
    {
        StringBuilder num = new StringBuilder(), den = new StringBuilder();
        int below = term.cy.ex == 1L ? 0 : 1;
        if (term.cz != null)
        {
            foreach (Entry e in term.cz)
            {
                if (e.cp.df() && e.cp.cy.ew < 0L)
                {
                    den.Append(Raised(e.cn.ToString(), new Expression(-e.cp.cy), shown));
                    below++;
                }
                else num.Append(Raised(e.cn.ToString(), e.cp, shown));
            }
        }
        if (term.da != null) term.da.ForEach(x => num.Append(RootText(x, shown)));
        long n = Math.Abs(term.cy.ew);
        string text = (term.cy.ew < 0L ? "-" : "") + (n != 1L || num.Length == 0 ? n.ToString() : "") + num;
        if (below == 0) return text;
        string d = (term.cy.ex == 1L ? "" : term.cy.ex.ToString()) + den;
        return text + "/" + (below > 1 ? "(" + d + ")" : d);
    }

    private static string RootText(Pair root, bool shown)
    {
        Expression p = root.dr, e = root.ds;
        string power = p.df() && p.cy.ex == 1L && p.cy.ew >= 0L ? p.cy.ew.ToString() : "(" + p.Text(shown) + ")";
        if (e.df() && e.cy.ew == 1L && (e.cy.ex == 2L || (shown && (e.cy.ex == 3L || e.cy.ex == 4L))))
            return "√∛∜"[(int)e.cy.ex - 2] + power;
        return Raised(power, e, shown);
    }

    private static string Raised(string power, Expression exponent, bool shown)
    {
        bool whole = exponent.df() && exponent.cy.ex == 1L;
        if (whole && exponent.cy.ew == 1L) return power;
        string e = exponent.Text(shown);
        if (shown && whole)
        {
            StringBuilder raised = new StringBuilder(power);
            foreach (char c in e) raised.Append(c == '-' ? '⁻' : "⁰¹²³⁴⁵⁶⁷⁸⁹"[c - '0']);
            return raised.ToString();
        }
        return power + "^" + (whole && exponent.cy.ew > 0L ? e : "(" + e + ")");
    }
    #endregion
}
