/*
 * Exact symbolic arithmetic on rationals, letters, π and unevaluated rational powers, with a
 * parser and two text forms. Every operator goes through Combine. There, Reduce turns each operand
 * into lists of numerator and denominator terms, the lists are added, multiplied or crossed,
 * Simplify cancels what it can, and Make rebuilds a single term or a quotient. NormalizeTerm puts
 * one term into canonical form and is reached from Reduce, Multiply and Inverse. Parse is a
 * recursive descent from sums down to numbers that builds its result with the same operators. The
 * in-place methods store an operator's result through Assign.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Inunx;

/// <summary>
/// A rational number Numerator/Denominator, kept reduced, with the sign on the Numerator.
/// </summary>
internal struct Fraction
{
    internal long Numerator;
    internal long Denominator;

    /// <summary>
    /// Example: (4, -6) gives a magnitude of 2, negated to -2 for the negative denominator, so the
    /// result is -2/3.
    /// </summary>
    internal Fraction(long numerator, long denominator)
    {
        if (denominator == 0L) throw new DomainException("不能除以零");
        // Gcd is negative only when both are, so its absolute value is taken; the denominator's
        // sign then moves to the numerator.
        long g = Math.Abs(MathUtil.Gcd(numerator, denominator));
        if (denominator < 0L) g = -g;
        Numerator = numerator / g;
        Denominator = denominator / g;
    }

    public static Fraction operator +(Fraction a, Fraction b)
    {
        // No common factor is taken out first; the constructor reduces the cross sum, so 1/2 + 1/3
        // is 5/6.
        return new Fraction(a.Numerator * b.Denominator + b.Numerator * a.Denominator, a.Denominator * b.Denominator);
    }
    public static Fraction operator *(Fraction a, Fraction b)
    {
        return new Fraction(a.Numerator * b.Numerator, a.Denominator * b.Denominator);
    }
    public static Fraction operator /(Fraction a, Fraction b)
    {
        // Dividing by a zero fraction leaves a zero denominator, which the constructor rejects.
        return new Fraction(a.Numerator * b.Denominator, a.Denominator * b.Numerator);
    }
    public static Fraction operator -(Fraction a)
    {
        return new Fraction(-a.Numerator, a.Denominator);
    }
    public static bool operator >(Fraction a, Fraction b)
    {
        // Cross-multiplying keeps the order because the constructor leaves every denominator
        // positive.
        return a.Numerator * b.Denominator > b.Numerator * a.Denominator;
    }
    public static bool operator <(Fraction a, Fraction b)
    {
        return b > a;
    }
}

/// <summary>
/// One factor of a term: Letter raised to Exponent. Constant is null for an unknown and holds the
/// value of a known constant such as π.
/// </summary>
internal sealed class Entry
{
    internal char Letter;
    internal Expression Exponent;
    /// <summary>
    /// Null marks an unknown for HasUnknowns and Substituted. Value reads this field, so it is only
    /// reached once HasUnknowns is false.
    /// </summary>
    internal double? Constant;

    internal Entry(char letter, Expression exponent, double? value)
    {
        Letter = letter;
        Exponent = exponent;
        Constant = value;
    }
}

/// <summary>
/// A power that stays unevaluated, such as √2 held as 2^(1/2): Base raised to Exponent.
/// </summary>
internal sealed class Pair
{
    internal Expression Base;
    internal Expression Exponent;

    internal Pair(Expression power, Expression exponent)
    {
        Base = power;
        Exponent = exponent;
    }
}

/// <summary>
/// A value that the user cannot have: the message, and the expression it was found in when known.
/// </summary>
internal sealed class DomainException : Exception
{
    /// <summary>
    /// Null when the one-argument constructor is used; the windows append it after the message,
    /// where null adds nothing.
    /// </summary>
    internal readonly string Formula;

    internal DomainException(string message) : base(message) { }
    internal DomainException(string message, string expression) : base(message)
    {
        Formula = expression;
    }
}

/// <summary>
/// Coefficient · ΠFactors · ΠRoots when NumeratorTerms is null, otherwise Coefficient ·
/// ΣNumeratorTerms / ΣDenominatorTerms. Operators and the in-place methods leave the simplified
/// form: zero is a single term with Coefficient.Numerator 0, a single term has NumeratorTerms null,
/// and a sum has NumeratorTerms as its terms (like terms collected, highest degree first) and
/// DenominatorTerms as the terms of its denominator, one Expression(1) when there is none.
/// </summary>
internal sealed class Expression
{
    /// <summary>
    /// Multiplies the whole value in both forms; Value and Reduce apply it to a sum as well.
    /// </summary>
    internal Fraction Coefficient;
    internal List<Entry> Factors;
    internal List<Pair> Roots;
    internal List<Expression> NumeratorTerms;
    internal List<Expression> DenominatorTerms;

    internal Expression() : this(1L) { }
    internal Expression(long value) : this(new Fraction(value, 1L)) { }
    private Expression(Fraction value)
    {
        Coefficient = value;
    }
    /// <summary>
    /// A letter; π is the known constant.
    /// </summary>
    internal Expression(char letter) : this(1L)
    {
        // Every letter starts at exponent 1. Only π gets a Constant, so it is never treated as an
        // unknown or substituted.
        Factors = new List<Entry> { new Entry(letter, new Expression(1L), letter == 'π' ? Math.PI : (double?)null) };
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
    internal static Expression Parse(string text)
    {
        // i is the shared cursor that each parsing level advances by ref.
        int i = 0;
        Expression result = ParseSum(text, ref i);
        // Text the grammar cannot continue with, such as "2)", leaves i short of the end and is
        // rejected.
        if (i < text.Length) throw new DomainException("算式有误", text);
        return result;
    }

    private static Expression ParseSum(string s, ref int i)
    {
        Expression result = ParseProduct(s, ref i);
        // Left-associative: a-b-c is read as (a-b)-c.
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
                // An implied product binds like '*' and takes a ParsePower operand, so a/2b is
                // (a/2)·b and 2x^2 is 2·x². A sign after a factor still ends the product, so 2-3
                // is a difference.
                result = result * ParsePower(s, ref i);
            }
            else break;
        }
        return result;
    }

    private static Expression ParseUnary(string s, ref int i)
    {
        // Signs nest, so --2 is 2, and they bind looser than ^, so -x^2 is -(x²).
        if (Skip(s, ref i) && (s[i] == '-' || s[i] == '+'))
        {
            bool minus = s[i++] == '-';
            Expression value = ParseUnary(s, ref i);
            return minus ? value.Negate() : value;
        }
        return ParsePower(s, ref i);
    }

    private static Expression ParsePower(string s, ref int i)
    {
        Expression value = ParsePrimary(s, ref i);
        // '!' must follow immediately, with no space, and can repeat: 3!! is (3!)! = 720.
        while (i < s.Length && s[i] == '!')
        {
            i++;
            // Factorial applies to the value read so far, which must be a whole number of at least
            // 0; the result replaces it.
            if (!(value.IsRational() && value.Coefficient.Denominator == 1L && value.Coefficient.Numerator >= 0L))
                throw new DomainException("阶乘只能用于非负整数", s);
            value = new Expression(MathUtil.Factorial(value.Coefficient.Numerator));
        }
        if (Skip(s, ref i) && s[i] == '^')
        {
            i++;
            // The exponent is read by ParseUnary, so powers are right-associative and may be
            // signed: 2^3^2 is 2^9 = 512, and 2^-1 is 1/2.
            return Power(value, ParseUnary(s, ref i));
        }
        return value;
    }

    private static Expression ParsePrimary(string s, ref int i)
    {
        // Empty text, or a trailing operator as in "2+", ends here.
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
            // √ takes a whole power as its operand, so √x^2 is √(x²).
            return ParsePower(s, ref i).Root(2L);
        }
        if (char.IsLetter(c))
        {
            i++;
            // Each letter is a factor of its own, so ab is a·b.
            return new Expression(c);
        }
        long numerator = 0L, denominator = 1L;
        int start = i;
        bool point = false;
        // Digits with at most one point are read as an exact fraction: 2.50 is 250/100, reduced to
        // 5/2. A second point ends the number.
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
        // Reading no digit means an unexpected character or a lone point; 5. and .5 are accepted.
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
        // Example 8^(2/3): 8² is 64, and its cube root is 4. A negative numerator goes through Pow
        // as 1 over the positive power, and an exponent with a letter is rejected.
        exponent = exponent.Normalized();
        if (!exponent.IsRational()) throw new DomainException("指数必须是有理数", exponent.Describe());
        Expression raised = value.Pow(exponent.Coefficient.Numerator);
        return exponent.Coefficient.Denominator == 1L ? raised : raised.Root(exponent.Coefficient.Denominator);
    }
    #endregion

    #region Tests and in-place operations
    /// <summary>
    /// Equals the integer value.
    /// </summary>
    internal bool EqualsInteger(long value)
    {
        // Normalizes first, so 4/2 or x-x count; the test is on the value, not on the form.
        Expression e = Normalized();
        return e.IsRational() && e.Coefficient.Numerator == value && e.Coefficient.Denominator == 1L;
    }
    /// <summary>
    /// Multiplies by factor in place.
    /// </summary>
    internal void MultiplyBy(Fraction factor)
    {
        // The in-place operations compute through the operators and store the new form with
        // Assign.
        Assign(this * new Expression(factor));
    }
    /// <summary>
    /// Puts value in for the letter, in place.
    /// </summary>
    internal void Substitute(char letter, Expression value)
    {
        // In its sum branch Substituted rebuilds the terms without combining them, hence the
        // Normalized call.
        Assign(Substituted(letter, value).Normalized());
    }
    /// <summary>
    /// Becomes value^(1/root), the solution of x^root = value.
    /// </summary>
    internal void AssignRoot(Expression value, Expression root)
    {
        Expression n = root.Normalized();
        if (!n.IsRational()) throw new DomainException("指数必须是有理数", n.Describe());
        // A root p/q is applied as the exponent q/p: root 2 gives value^(1/2) and root 2/3 gives
        // value^(3/2). Root 0 hits the Fraction's zero-denominator check.
        Assign(Power(value, new Expression(new Fraction(n.Coefficient.Denominator, n.Coefficient.Numerator))));
    }
    /// <summary>
    /// A rational number.
    /// </summary>
    internal bool IsRational()
    {
        // π is a factor here, so any term containing it is not rational.
        return NumeratorTerms == null && Factors == null && Roots == null;
    }
    internal void Add(Expression value)
    {
        Assign(this + value);
    }
    internal void DivideBy(long divisor)
    {
        Assign(this / divisor);
    }
    /// <summary>
    /// A single term with no unknowns, so that Coefficient carries its sign.
    /// </summary>
    internal bool IsConstant()
    {
        // Unlike IsRational, π and roots of numbers are allowed, as neither is an unknown.
        return NumeratorTerms == null && !HasUnknowns();
    }
    /// <summary>
    /// The root-th root as a new expression, with the root's powers taken out: √8 is 2√2.
    /// </summary>
    internal Expression Root(long root)
    {
        Expression e = Normalized();
        Expression inverse = new Expression(new Fraction(1L, root));
        if (e.Coefficient.Numerator == 0L) return e;
        Expression result = new Expression(1L);
        if (e.NumeratorTerms != null)
        {
            // A sum cannot be split, so it goes under the root whole.
            result.Roots = new List<Pair> { new Pair(e, inverse) };
            return result.Normalized();
        }
        // A single term is split. The coefficient gets its own root, and every existing root and
        // letter exponent is scaled by 1/root, so √(4x²) becomes 2·x. A negative coefficient under
        // an even root fails in NormalizeTerm.
        result.Roots = new List<Pair> { new Pair(new Expression(e.Coefficient), inverse) };
        if (e.Roots != null)
            foreach (Pair p in e.Roots) result.Roots.Add(new Pair(p.Base, p.Exponent * inverse));
        if (e.Factors != null)
            result.Factors = e.Factors.ConvertAll(x => new Entry(x.Letter, x.Exponent * inverse, x.Constant));
        return result.Normalized();
    }
    internal void DivideBy(Expression divisor)
    {
        Assign(this / divisor);
    }
    internal Expression Negate()
    {
        // Works in place and returns this for chaining; a sum negates each numerator term and
        // keeps its Coefficient.
        if (NumeratorTerms == null) Coefficient = -Coefficient;
        else foreach (Expression term in NumeratorTerms) term.Negate();
        return this;
    }
    internal void MultiplyBy(long factor)
    {
        Assign(this * factor);
    }
    /// <summary>
    /// The power as a new expression.
    /// </summary>
    internal Expression Pow(long power)
    {
        // Uses repeated multiplication. Power 0 gives 1, and zero to a negative power fails in
        // Simplify as a division by zero.
        if (power < 0L) return new Expression(1L) / Pow(-power);
        Expression result = new Expression(1L);
        for (long i = 0L; i < power; i++) result = result * this;
        return result;
    }
    internal Expression Copy()
    {
        Expression copy = new Expression(Coefficient);
        // Deep copy: entries, pairs and nested expressions are all new, so in-place changes to the
        // copy never reach this.
        if (Factors != null) copy.Factors = Factors.ConvertAll(x => new Entry(x.Letter, x.Exponent.Copy(), x.Constant));
        if (Roots != null) copy.Roots = Roots.ConvertAll(x => new Pair(x.Base.Copy(), x.Exponent.Copy()));
        if (NumeratorTerms != null) copy.NumeratorTerms = NumeratorTerms.ConvertAll(x => x.Copy());
        if (DenominatorTerms != null) copy.DenominatorTerms = DenominatorTerms.ConvertAll(x => x.Copy());
        return copy;
    }
    /// <summary>
    /// Expands and collects like terms of an "= 0" side, in place: a sum under the bar is multiplied
    /// out, keeping the sign of a known denominator, so that the terms stand over one Expression(1).
    /// </summary>
    internal void Expand()
    {
        List<Expression> num, den;
        Reduce(this, out num, out den);
        Expression below = Make(den, One());
        // Value is only read after HasUnknowns is false, since it needs every factor's Constant.
        Assign(Make(!below.HasUnknowns() && below.Value() < 0 ? Negate(num) : num, One()));
    }
    /// <summary>
    /// 0 when both are equal.
    /// </summary>
    internal int CompareTo(Expression other)
    {
        // Ordinal comparison of the plain normalized text, so x+1 and 1+x compare equal once
        // Collect orders both.
        return string.CompareOrdinal(ToString(), other.ToString());
    }

    private void Assign(Expression value)
    {
        // Takes over value's lists rather than copying them, so value must not be changed
        // afterwards.
        Coefficient = value.Coefficient;
        Factors = value.Factors;
        Roots = value.Roots;
        NumeratorTerms = value.NumeratorTerms;
        DenominatorTerms = value.DenominatorTerms;
    }

    private Expression Substituted(char letter, Expression value)
    {
        // A sum substitutes into each numerator and denominator term and keeps its coefficient. A
        // single term replaces each unknown factor with the letter by value raised to that
        // factor's exponent through Power, so x=3 in 2x² gives 2·9 = 18.
        Expression result = new Expression(Coefficient);
        if (NumeratorTerms != null)
        {
            result.NumeratorTerms = NumeratorTerms.ConvertAll(x => x.Substituted(letter, value));
            if (DenominatorTerms != null) result.DenominatorTerms = DenominatorTerms.ConvertAll(x => x.Substituted(letter, value));
            return result;
        }
        if (Roots != null) result.Roots = Roots.ConvertAll(x => new Pair(x.Base.Substituted(letter, value), x.Exponent.Copy()));
        Expression put = new Expression(1L);
        if (Factors != null)
        {
            result.Factors = new List<Entry>();
            foreach (Entry e in Factors)
            {
                if (e.Constant == null && e.Letter == letter) put = put * Power(value, e.Exponent);
                else result.Factors.Add(new Entry(e.Letter, e.Exponent.Copy(), e.Constant));
            }
        }
        return result * put;
    }

    private bool HasUnknowns()
    {
        // Only factors without a Constant count; roots count through their bases, and exponents
        // are not inspected.
        if (Factors != null && Factors.Exists(x => x.Constant == null)) return true;
        if (Roots != null && Roots.Exists(x => x.Base.HasUnknowns())) return true;
        return (NumeratorTerms != null && NumeratorTerms.Exists(x => x.HasUnknowns())) || (DenominatorTerms != null && DenominatorTerms.Exists(x => x.HasUnknowns()));
    }
    #endregion

    #region Simplifying
    /// <summary>
    /// The simplified form as a new expression.
    /// </summary>
    private Expression Normalized()
    {
        // Simplifies by passing through Reduce and Make, as Combine does for operator results.
        List<Expression> num, den;
        Reduce(this, out num, out den);
        return Make(num, den);
    }

    /// <summary>
    /// The expression of simplified numerator and denominator terms.
    /// </summary>
    private static Expression Make(List<Expression> num, List<Expression> den)
    {
        // No terms means zero, and one term over 1 is returned as a single term. Anything else
        // becomes the sum form with Coefficient 1.
        if (num.Count == 0) return new Expression(0L);
        if (num.Count == 1 && IsOne(den)) return num[0];
        return new Expression(1L) { NumeratorTerms = num, DenominatorTerms = den };
    }

    private static Expression Combine(Expression a, Expression b, char op)
    {
        List<Expression> an, ad, bn, bd;
        Reduce(a, out an, out ad);
        Reduce(b, out bn, out bd);
        // Subtraction negates the right numerator and adds. A product multiplies numerators and
        // denominators, and a quotient multiplies crosswise: (a/b)/(c/d) has numerator a·d and
        // denominator b·c.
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
        // A single term becomes its normalized term list over 1. A sum brings its numerator and
        // its denominator terms each to one quotient; the two are then crossed, and the sum's
        // Coefficient is multiplied into the numerator.
        if (e.NumeratorTerms == null)
        {
            num = NormalizeTerm(e);
            den = One();
            return;
        }
        ReduceSum(e.NumeratorTerms, out num, out den);
        List<Expression> below = One(), belowDen = One();
        if (e.DenominatorTerms != null) ReduceSum(e.DenominatorTerms, out below, out belowDen);
        num = Multiply(Multiply(num, belowDen), new List<Expression> { new Expression(e.Coefficient) });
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
        // Denominators are equal when their plain texts are, and then only the numerators are
        // collected. Otherwise n1/d1 + n2/d2 is built as (n1·d2 + n2·d1)/(d1·d2), left for
        // Simplify to cancel.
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
        // An empty denominator list is zero.
        if (den.Count == 0) throw new DomainException("不能除以零");
        if (num.Count == 0)
        {
            den = One();
            return;
        }
        // A one-term denominator is divided out directly: (2x+4)/2 becomes x+2.
        if (den.Count == 1)
        {
            num = Multiply(num, Inverse(den[0]));
            den = One();
            return;
        }
        // clear collects what multiplies every fraction out of both sides. It folds MathUtil.Lcm
        // over the coefficient denominators and keeps, for each letter, the largest negative
        // exponent met, so terms with x⁻¹ and x⁻² give x².
        Expression clear = new Expression(1L) { Factors = new List<Entry>() };
        foreach (List<Expression> terms in new[] { num, den })
        {
            foreach (Expression term in terms)
            {
                clear.Coefficient = new Fraction(MathUtil.Lcm(clear.Coefficient.Numerator, term.Coefficient.Denominator), 1L);
                if (term.Factors == null) continue;
                foreach (Entry e in term.Factors)
                {
                    if (e.Exponent.IsRational() && e.Exponent.Coefficient.Numerator < 0L && !clear.Factors.Exists(x => x.Letter == e.Letter && !(x.Exponent.Coefficient < -e.Exponent.Coefficient)))
                    {
                        clear.Factors.RemoveAll(x => x.Letter == e.Letter);
                        clear.Factors.Add(new Entry(e.Letter, new Expression(-e.Exponent.Coefficient), e.Constant));
                    }
                }
            }
        }
        List<Expression> clearing = NormalizeTerm(clear);
        num = Multiply(num, clearing);
        den = Multiply(den, clearing);
        // If the numerator is the ratio of the leading terms times the denominator, the quotient
        // is that ratio. For (2x+2)/(x+1) the ratio 2x/x is 2, and 2x+2 - 2(x+1) leaves nothing,
        // so the result is 2.
        List<Expression> ratio = Multiply(new List<Expression> { num[0] }, Inverse(den[0]));
        if (Collect(num, Multiply(den, Negate(ratio))).Count == 0)
        {
            num = ratio;
            den = One();
        }
        else if (den[0].Coefficient.Numerator < 0L)
        {
            num = Negate(num);
            den = Negate(den);
        }
    }

    private static List<Expression> One()
    {
        // A fresh list on each call, so callers never share it.
        return new List<Expression> { new Expression(1L) };
    }

    private static bool IsOne(List<Expression> terms)
    {
        return terms.Count == 1 && terms[0].IsRational() && terms[0].Coefficient.Numerator == 1L && terms[0].Coefficient.Denominator == 1L;
    }

    private static List<Expression> Negate(List<Expression> terms)
    {
        // Copies before negating, since Expression.Negate works in place, so the given terms are
        // left unchanged.
        return terms.ConvertAll(x => x.Copy().Negate());
    }

    private static List<Expression> Inverse(Expression term)
    {
        // Flips the coefficient and negates every exponent on copies, so 2x² gives x⁻²/2. A zero
        // coefficient fails in the Fraction constructor, and root bases are shared with term.
        Expression inverse = new Expression(new Fraction(term.Coefficient.Denominator, term.Coefficient.Numerator));
        if (term.Factors != null) inverse.Factors = term.Factors.ConvertAll(x => new Entry(x.Letter, x.Exponent.Copy().Negate(), x.Constant));
        if (term.Roots != null) inverse.Roots = term.Roots.ConvertAll(x => new Pair(x.Base, x.Exponent.Copy().Negate()));
        return NormalizeTerm(inverse);
    }

    private static List<Expression> Multiply(List<Expression> a, List<Expression> b)
    {
        // Each pair of terms is multiplied by joining coefficients, factors and roots and
        // normalizing the result. An empty list, meaning zero, gives an empty product.
        List<Expression> result = new List<Expression>();
        foreach (Expression x in a)
        {
            foreach (Expression y in b)
            {
                Expression product = new Expression(x.Coefficient * y.Coefficient) { Factors = new List<Entry>(), Roots = new List<Pair>() };
                if (x.Factors != null) product.Factors.AddRange(x.Factors);
                if (y.Factors != null) product.Factors.AddRange(y.Factors);
                if (x.Roots != null) product.Roots.AddRange(x.Roots);
                if (y.Roots != null) product.Roots.AddRange(y.Roots);
                result.AddRange(NormalizeTerm(product));
            }
        }
        // Collecting against an empty list merges like terms and sorts them.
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
                // Like terms share the text of their letters and roots, without the coefficient.
                string key = Key(term);
                int i = keys.IndexOf(key);
                if (i < 0)
                {
                    keys.Add(key);
                    // The first term with a key is copied, so adding coefficients later does not
                    // change the input lists.
                    result.Add(term.Copy());
                }
                else result[i].Coefficient = result[i].Coefficient + term.Coefficient;
            }
        }
        // Example: [2x, 3, -2x] leaves [3], and [1, x²] sorts to [x², 1].
        result.RemoveAll(x => x.Coefficient.Numerator == 0L);
        result.Sort((x, y) =>
        {
            int c = Degree(y).CompareTo(Degree(x));
            return c != 0 ? c : string.CompareOrdinal(Key(x), Key(y));
        });
        return result;
    }

    private static string Key(Expression term)
    {
        return TermText(new Expression(1L) { Factors = term.Factors, Roots = term.Roots }, false);
    }

    private static double Degree(Expression term)
    {
        // Sum of the rational exponents of unknowns; π and roots add nothing, so x²·y^(1/2) has
        // degree 2.5.
        double degree = 0;
        if (term.Factors != null)
            foreach (Entry e in term.Factors)
                if (e.Constant == null && e.Exponent.IsRational()) degree += e.Exponent.Coefficient.Numerator / (double)e.Exponent.Coefficient.Denominator;
        return degree;
    }

    /// <summary>
    /// Simplifies one term: merges powers of the same letter, evaluates and merges the roots of
    /// numbers (taking their powers out), and multiplies out a sum with no sum under its bar whose
    /// exponents add up to a whole number. Gives no term for zero, and several when such a sum was multiplied out.
    /// </summary>
    private static List<Expression> NormalizeTerm(Expression term)
    {
        Fraction c = term.Coefficient;
        List<Entry> letters = new List<Entry>();
        List<Pair> roots = new List<Pair>();
        Expression sum = null;
        // Letters are merged by char with their exponents added, so x·x² gives x³. A zero total
        // removes the letter, and the rest are sorted by char so that equal products get equal
        // keys.
        if (term.Factors != null)
        {
            foreach (Entry e in term.Factors)
            {
                int i = letters.FindIndex(x => x.Letter == e.Letter);
                if (i < 0) letters.Add(new Entry(e.Letter, e.Exponent.Normalized(), e.Constant));
                else letters[i].Exponent = letters[i].Exponent + e.Exponent;
            }
        }
        letters.RemoveAll(x => x.Exponent.EqualsInteger(0L));
        letters.Sort((x, y) => x.Letter.CompareTo(y.Letter));
        if (term.Roots != null)
        {
            foreach (Pair p in term.Roots)
            {
                Expression power = p.Base.Normalized(), exponent = p.Exponent.Normalized();
                // A base with letters or a sum is kept as a root. Equal bases, compared by text,
                // add their exponents. A whole non-negative total over a base without a real
                // denominator is multiplied out as a power into sum.
                if (!power.IsRational())
                {
                    int i = roots.FindIndex(x => x.Base.CompareTo(power) == 0);
                    if (i >= 0)
                    {
                        exponent = exponent + roots[i].Exponent;
                        roots.RemoveAt(i);
                    }
                    if (exponent.IsRational() && exponent.Coefficient.Denominator == 1L && exponent.Coefficient.Numerator >= 0L && (power.DenominatorTerms == null || IsOne(power.DenominatorTerms)))
                        sum = power.Pow(exponent.Coefficient.Numerator) * (sum ?? new Expression(1L));
                    else roots.Add(new Pair(power, exponent));
                    continue;
                }
                // power^(u/v) is (power^u)^(1/v); a rational r = a/b under the root is a·b^(v-1)
                // under it, divided by b.
                Fraction r = new Fraction(1L, 1L);
                // r is the base raised to the exponent's numerator, inverted when that is
                // negative. A whole exponent or a zero base ends here, in the coefficient.
                for (long k = 0L; k < Math.Abs(exponent.Coefficient.Numerator); k++) r = r * power.Coefficient;
                if (exponent.Coefficient.Numerator < 0L) r = new Fraction(1L, 1L) / r;
                long v = exponent.Coefficient.Denominator;
                if (v == 1L || r.Numerator == 0L)
                {
                    c = c * r;
                    continue;
                }
                if (r.Numerator < 0L)
                {
                    // An odd root takes the sign out, so ∛(-8) becomes -∛8 and then -2. An even
                    // root of a negative is rejected.
                    if (v % 2L == 0L) throw new DomainException("负数不能开偶次方", power.Describe());
                    c = -c;
                    r = -r;
                }
                // Example √(1/2): m is 1·2 = 2 and c is divided by 2, giving √2/2.
                long m = r.Numerator;
                for (long k = 1L; k < v; k++) m *= r.Denominator;
                c = c / new Fraction(r.Denominator, 1L);
                // A root of a number with the same index already in this term is folded in, so
                // √2·√6 becomes √12 and then 2√3.
                int j = roots.FindIndex(x => x.Base.IsRational() && x.Exponent.Coefficient.Denominator == v);
                if (j >= 0)
                {
                    m *= roots[j].Base.Coefficient.Numerator;
                    roots.RemoveAt(j);
                }
                // Each k from 2 with k^v not above m divides out k^v as often as it can and moves
                // k to the coefficient; for √12, m is left at 3 and c is multiplied by 2.
                for (long k = 2L; Math.Pow(k, v) <= m; k++)
                {
                    long kv = (long)Math.Pow(k, v);
                    while (m % kv == 0L)
                    {
                        m /= kv;
                        c = c * new Fraction(k, 1L);
                    }
                }
                // What is left without a v-th power factor stays as the v-th root of m.
                if (m != 1L) roots.Add(new Pair(new Expression(m), new Expression(new Fraction(1L, v))));
            }
        }
        List<Expression> result = new List<Expression>();
        // A zero coefficient gives no term, which is how callers recognize zero.
        if (c.Numerator == 0L) return result;
        // Roots are sorted by their plain text so that equal products produce equal keys.
        roots.Sort((x, y) => string.CompareOrdinal(RootText(x, false), RootText(y, false)));
        result.Add(new Expression(c) { Factors = letters.Count == 0 ? null : letters, Roots = roots.Count == 0 ? null : roots });
        if (sum == null) return result;
        List<Expression> n, d;
        // The multiplied-out power is spread over the rest of this term, one result per numerator
        // term, so (x+1)^(1/2)·(x+1)^(1/2) becomes x+1.
        Reduce(sum, out n, out d);
        return Multiply(result, n);
    }
    #endregion

    #region Text
    /// <summary>
    /// The text shown: x², √, π and fractions; a number's decimal value when Options.ShowDecimals is set.
    /// </summary>
    internal string Describe()
    {
        Expression e = Normalized();
        // Decimals are only shown for values without unknowns. The invariant culture writes '.' as
        // the separator, and the double value is no longer exact.
        if (Options.ShowDecimals && !e.HasUnknowns()) return e.Value().ToString(CultureInfo.InvariantCulture);
        return e.Text(true);
    }

    /// <summary>
    /// Plain text that Parse(string) reads back to the same value.
    /// </summary>
    public override string ToString()
    {
        // The plain form that CompareTo compares; it uses ^(1/3) where Describe would use ∛.
        return Normalized().Text(false);
    }

    private double Value()
    {
        // Evaluates in double. A single term multiplies the coefficient by each factor's Constant
        // and each root's base raised to their exponents; a sum gives the coefficient times the
        // numerator sum over the denominator sum.
        double value = Coefficient.Numerator / (double)Coefficient.Denominator;
        if (NumeratorTerms != null)
        {
            double num = 0, den = DenominatorTerms == null ? 1 : 0;
            NumeratorTerms.ForEach(x => num += x.Value());
            if (DenominatorTerms != null) DenominatorTerms.ForEach(x => den += x.Value());
            return value * num / den;
        }
        if (Factors != null) Factors.ForEach(x => value *= Math.Pow(x.Constant.Value, x.Exponent.Value()));
        if (Roots != null) Roots.ForEach(x => value *= Math.Pow(x.Base.Value(), x.Exponent.Value()));
        return value;
    }

    private string Text(bool shown)
    {
        if (NumeratorTerms == null) return TermText(this, shown);
        string num = SumText(NumeratorTerms, shown);
        if (DenominatorTerms == null || IsOne(DenominatorTerms)) return num;
        // A denominator other than 1 prints as (x+1)/(x-1); a one-term numerator goes without
        // brackets.
        return (NumeratorTerms.Count > 1 ? "(" + num + ")" : num) + "/(" + SumText(DenominatorTerms, shown) + ")";
    }

    private static string SumText(List<Expression> terms, bool shown)
    {
        StringBuilder text = new StringBuilder();
        foreach (Expression term in terms)
        {
            string t = TermText(term, shown);
            // A term whose text starts with '-' supplies its own sign, so x and -1 join as x-1.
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
        // below counts the parts after the bar: the coefficient's denominator, plus one per letter
        // with a negative exponent. Coefficient 3/2 with x and y⁻¹ gives 3x/(2y).
        int below = term.Coefficient.Denominator == 1L ? 0 : 1;
        if (term.Factors != null)
        {
            foreach (Entry e in term.Factors)
            {
                if (e.Exponent.IsRational() && e.Exponent.Coefficient.Numerator < 0L)
                {
                    den.Append(Raised(e.Letter.ToString(), new Expression(-e.Exponent.Coefficient), shown));
                    below++;
                }
                else num.Append(Raised(e.Letter.ToString(), e.Exponent, shown));
            }
        }
        if (term.Roots != null) term.Roots.ForEach(x => num.Append(RootText(x, shown)));
        long n = Math.Abs(term.Coefficient.Numerator);
        // The magnitude 1 is printed only when nothing follows it, so 1·x is x and -1·x is -x,
        // while x⁻¹ alone gives 1/x.
        string text = (term.Coefficient.Numerator < 0L ? "-" : "") + (n != 1L || num.Length == 0 ? n.ToString() : "") + num;
        if (below == 0) return text;
        string d = (term.Coefficient.Denominator == 1L ? "" : term.Coefficient.Denominator.ToString()) + den;
        return text + "/" + (below > 1 ? "(" + d + ")" : d);
    }

    private static string RootText(Pair root, bool shown)
    {
        Expression p = root.Base, e = root.Exponent;
        // Only a non-negative whole base goes bare; any other base is bracketed.
        string power = p.IsRational() && p.Coefficient.Denominator == 1L && p.Coefficient.Numerator >= 0L ? p.Coefficient.Numerator.ToString() : "(" + p.Text(shown) + ")";
        // √ is used in both forms, but ∛ and ∜ only when shown, since Parse reads √ alone; plain
        // text writes 2^(1/3).
        if (e.IsRational() && e.Coefficient.Numerator == 1L && (e.Coefficient.Denominator == 2L || (shown && (e.Coefficient.Denominator == 3L || e.Coefficient.Denominator == 4L))))
            return "√∛∜"[(int)e.Coefficient.Denominator - 2] + power;
        return Raised(power, e, shown);
    }

    private static string Raised(string power, Expression exponent, bool shown)
    {
        bool whole = exponent.IsRational() && exponent.Coefficient.Denominator == 1L;
        if (whole && exponent.Coefficient.Numerator == 1L) return power;
        string e = exponent.Text(shown);
        if (shown && whole)
        {
            StringBuilder raised = new StringBuilder(power);
            // Whole exponent text holds only digits and '-', each mapped to its superscript, so
            // x^-2 shows as x⁻².
            foreach (char c in e) raised.Append(c == '-' ? '⁻' : "⁰¹²³⁴⁵⁶⁷⁸⁹"[c - '0']);
            return raised.ToString();
        }
        // Plain text brackets negative or fractional exponents, as in x^2, x^(-2) and x^(1/2).
        return power + "^" + (whole && exponent.Coefficient.Numerator > 0L ? e : "(" + e + ")");
    }
    #endregion
}
