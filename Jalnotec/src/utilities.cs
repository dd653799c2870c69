/*
 * Solves equations and inequalities in one or two letters, and provides helpers for integers and
 * comma-separated sets. Equation stores left minus right in Operand and keeps only the relation
 * text. Its solving methods first Expand() Operand, then strip the chosen letter's entry from each
 * term in place, collect the remaining terms and divide them, returning Expression results or
 * formatted text, or throwing DomainException. MathUtil supplies gcd, lcm, factorial and the
 * union, intersection and difference of comma-separated lists. Strings returns every relation text
 * and most message texts by integer id, reading each from an embedded resource through
 * StreamCipher once and caching it. Because the solving methods mutate Operand, an Equation is
 * left changed after a solve call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.IO;

/// <summary>
/// Holds one side of an equation or inequality. Operand is left minus right, and relation is the
/// looked-up text that separated the two sides.
/// </summary>
internal sealed class Equation
{
    /// <summary>
    /// Left side minus right side. Take, SplitTerms, FormatSolution and FormatRoots expand it,
    /// strip it and may replace it. The implicit Curve conversion shares this object with the
    /// Curve.
    /// </summary>
    internal Expression Operand;
    private string relation;

    /// <summary>
    /// Used by Copy and by the Curve conversion, which set the fields through object initializers.
    /// relation stays null unless an initializer sets it.
    /// </summary>
    private Equation() { }
    /// <summary>
    /// Called only from Parse. left is changed in place by adding right.Negate(), so the Expression
    /// the caller passed becomes Operand itself.
    /// </summary>
    private Equation(Expression left, Expression right, string relationText)
    {
        left.Add(right.Negate());
        Operand = left;
        relation = relationText;
    }

    /// <summary>
    /// Used by SolveSystem to equate two values. It makes the same in-place move of right into left
    /// and sets the default relation text, which FlipRelation leaves as it is.
    /// </summary>
    internal Equation(Expression left, Expression right)
    {
        left.Add(right.Negate());
        Operand = left;
        relation = Strings.Lookup((-1857878809));
    }

    /// <summary>
    /// Swaps relation for its partner within two fixed pairs of looked-up texts. The default text
    /// and any text outside the pairs stay unchanged. FormatSolution calls it when the coefficient
    /// it divides by is negative.
    /// </summary>
    private void FlipRelation()
    {
        if (relation == Strings.Lookup((-1857878809))) return;
        if (relation == Strings.Lookup((-1857872691)))
        {
            relation = Strings.Lookup((-1857872651));
        }
        else if (relation == Strings.Lookup((-1857872651)))
        {
            relation = Strings.Lookup((-1857872691));
        }
        else if (relation == Strings.Lookup((-1857872643)))
        {
            relation = Strings.Lookup((-1857872666));
        }
        else if (relation == Strings.Lookup((-1857872666)))
        {
            relation = Strings.Lookup((-1857872643));
        }
    }

    /// <summary>
    /// Splits text at the first match of the first relation text found, trying five looked-up texts
    /// in a fixed order. Only that first occurrence splits the text. Any later relation text stays
    /// in the right part and goes to Expression.Parse as it is.
    /// </summary>
    internal static Equation Parse(string text)
    {
        int i;
        string[] strArray = new string[2];
        string relationText;

        i = text.IndexOf(Strings.Lookup((-1857872643)));
        if (i != -1)
        {
            strArray[0] = text.Substring(0, i);
            // i + 2 skips the matched text. The first two texts searched are treated as two
            // characters long, and the last three as one character.
            strArray[1] = text.Substring(i + 2);
            relationText = Strings.Lookup((-1857872643));
        }
        else
        {
            i = text.IndexOf(Strings.Lookup((-1857872666)));
            if (i != -1)
            {
                strArray[0] = text.Substring(0, i);
                strArray[1] = text.Substring(i + 2);
                relationText = Strings.Lookup((-1857872666));
            }
            else
            {
                // The default relation is tried only after both two-character texts have failed,
                // and before the two remaining one-character texts.
                i = text.IndexOf(Strings.Lookup((-1857878809)));
                if (i != -1)
                {
                    strArray[0] = text.Substring(0, i);
                    strArray[1] = text.Substring(i + 1);
                    relationText = Strings.Lookup((-1857878809));
                }
                else
                {
                    i = text.IndexOf(Strings.Lookup((-1857872691)));
                    if (i != -1)
                    {
                        strArray[0] = text.Substring(0, i);
                        strArray[1] = text.Substring(i + 1);
                        relationText = Strings.Lookup((-1857872691));
                    }
                    else
                    {
                        // Text with no relation at all is refused as a DomainException.
                        i = text.IndexOf(Strings.Lookup((-1857872651)));
                        if (i == -1) throw new DomainException("没有等号或不等号", text);
                        strArray[0] = text.Substring(0, i);
                        strArray[1] = text.Substring(i + 1);
                        relationText = Strings.Lookup((-1857872651));
                    }
                }
            }
        }
        // Both parts go through Expression.Parse. The private constructor then folds the right
        // part into the left, so relationText is the only record of which side was which.
        return new Equation(Expression.Parse(strArray[0]), Expression.Parse(strArray[1]), relationText);
    }
    /// <summary>
    /// Strips variable from every term that has it and returns the other terms combined with
    /// Operand through DivideBy. Throws DomainException when no term holds variable or an entry for it
    /// fails Exponent.EqualsInteger(1L). Operand is consumed.
    /// </summary>
    internal Expression Take(char variable)
    {
        // The walk below looks only at Operand's own Factors or at the Factors of each
        // NumeratorTerms entry, so Operand is expanded first.
        Operand.Expand();
        // The text is captured before anything is stripped, so every exception below shows the
        // whole expression.
        string exp = Describe();
        // A zero Operand contains no variable to take.
        if (Operand.Coefficient.Numerator == 0L) throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);

        if (Operand.NumeratorTerms == null)
        {
            if (Operand.Factors == null)
                throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);

            // The scan stops at the first entry whose Letter is greater than variable, so it relies on
            // Factors being ordered by Letter.
            foreach (Entry e in Operand.Factors)
            {
                // Entries that carry a Constant are skipped. Only letter entries are compared with
                // variable.
                if (e.Constant == null)
                {
                    if (e.Letter == variable)
                    {
                        if (!(e.Exponent.EqualsInteger(1L))) throw new DomainException(string.Format(Strings.Lookup((-1857872894)), variable));
                        // A single product equal to zero gives the answer 0 here, whatever the
                        // other factors are.
                        return new Expression(0L);
                    }
                    else if (e.Letter > variable)
                    {
                        throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);
                    }
                }
            }
            throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);
        }

        bool found;
        bool success = false;

        List<Expression> retTmp = null;

        // pos does not advance when the current term is removed, because the next term then moves
        // into the same index.
        for (int pos = 0; pos < Operand.NumeratorTerms.Count; )
        {
            Expression term = Operand.NumeratorTerms[pos];
            found = false;

            if (term.Factors != null)
            {
                List<Entry> list = term.Factors;

                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].Constant == null)
                    {
                        if (list[i].Letter == variable)
                        {
                            if (!(list[i].Exponent.EqualsInteger(1L))) throw new DomainException(string.Format(Strings.Lookup((-1857872894)), variable));
                            success = found = true;
                            // The variable entry is removed from the term's own Factors list, so
                            // the term left in Operand becomes the coefficient of variable.
                            // Example: for 3x + 2y − 6 and x, the term 3x becomes 3, while 2y and
                            // −6 are negated and moved out.
                            list.RemoveAt(i);
                            break;
                        }
                        else if (list[i].Letter > variable)
                        {
                            // With Factors ordered by Letter, a larger letter means variable
                            // cannot appear later in this term.
                            break;
                        }
                    }
                }

                // An emptied Factors list is set to null. That is the form the null checks on
                // Factors elsewhere treat as a term with no letters.
                if (list.Count == 0)
                {
                    term.Factors = null;
                }
            }

            // A term without variable gets Negate() applied and moves from Operand.NumeratorTerms to the result
            // list.
            if (!found)
            {
                term.Negate();

                if (retTmp == null)
                {
                    retTmp = new List<Expression>(1);
                }
                retTmp.Add(term);

                Operand.NumeratorTerms.RemoveAt(pos);
            }
            else
            {
                pos++;
            }
        }

        // success is false when no term held variable. By this point every term has already been
        // negated and moved into retTmp.
        if (!success)
            throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);

        // A single coefficient term replaces the one-item sum, so DivideBy receives a plain term.
        if (Operand.NumeratorTerms.Count == 1) Operand = Operand.NumeratorTerms[0];

        Expression ret;
        if (retTmp == null)
        {
            // When every term held variable, nothing moves to the other side and it is 0.
            ret = new Expression(0L);
        }
        else if (retTmp.Count == 1)
        {
            ret = retTmp[0];
        }
        else
        {
            // Several terms are wrapped as an Expression whose NumeratorTerms is the list and whose DenominatorTerms holds
            // one Expression(1). The same shape is used for every multi-term result below.
            ret = new Expression();
            ret.NumeratorTerms = retTmp;
            ret.DenominatorTerms = new List<Expression>();
            ret.DenominatorTerms.Add(new Expression(1L));
        }
        // Divides the moved terms by the remaining coefficient. Example: 2x + 3xy − 5 with x
        // leaves Operand as 2 + 3y and gives 5 / (2 + 3y).
        ret.DivideBy(Operand);
        return ret;
    }

    /// <summary>
    /// Gives the two roots from the quadratic, linear and constant parts. It throws only when the
    /// discriminant passes IsRational() and its Coefficient.Numerator is negative.
    /// </summary>
    internal void SplitRoots(char variable, out Expression first, out Expression second)
    {
        Expression quadratic;
        Expression linear;
        Expression constant;
        Expression discriminant;

        // SplitTerms expands and strips Operand, so this call consumes the Equation.
        this.SplitTerms(variable, out quadratic, out linear, out constant, out discriminant);

        // Only a rational discriminant has its sign checked here. Any other discriminant goes to
        // Root(2L) unchecked.
        if (discriminant.IsRational())
        {
            if (discriminant.Coefficient.Numerator < 0L)
                throw new DomainException(Strings.Lookup((-1857872851)), discriminant.Describe());
        }

        Expression root = discriminant.Root(2L);

        // After these two steps linear holds −b and quadratic holds 2a, so the roots are (−b ±
        // root) / 2a. Example: x² − 5x + 6 gives 5, 2 and discriminant 1, so the roots are (5 + 1)
        // / 2 = 3 and (5 − 1) / 2 = 2.
        linear.Negate();
        quadratic.MultiplyBy(2L);
        // plus is built before minus. minus uses linear and quadratic themselves rather than their
        // Copy() results, so keep this order.
        Expression plus = linear.Copy();
        plus.Add(root.Copy());
        plus.DivideBy(quadratic.Copy());

        Expression minus = linear;
        // root.Negate() changes root itself. That is harmless here because plus received its own
        // Copy() and root is not read again.
        minus.Add(root.Negate());
        minus.DivideBy(quadratic);

        first = plus;
        second = minus;
    }

    /// <summary>
    /// Calls Expand() on Operand and then splits it. Operand is left stripped of the variable entries.
    /// </summary>
    internal void SplitTerms(char variable, out Expression quadratic, out Expression linear, out Expression constant, out Expression discriminant)
    {
        // Expansion is needed because SplitByVariable looks only one level into the terms.
        Operand.Expand();
        SplitByVariable(Operand, variable, out quadratic, out linear, out constant, out discriminant);
    }
    /// <summary>
    /// Sorts terms into quadratic, linear and constant by the Exponent of their variable entry. An Exponent that
    /// passes IsRational() with Coefficient.Denominator 1 and Coefficient.Numerator 1 is linear, and one with Coefficient.Numerator 2 is quadratic. Any other
    /// Exponent throws DomainException. Matched entries are removed from expression in place, and the
    /// outputs share its term objects.
    /// </summary>
    internal static void SplitByVariable(Expression expression, char variable, out Expression quadratic, out Expression linear, out Expression constant, out Expression discriminant)
    {
        // A zero expression gives 0 for all four outputs, discriminant included.
        if (expression.Coefficient.Numerator == 0L)
        {
            quadratic = new Expression(0L);
            linear = new Expression(0L);
            constant = new Expression(0L);
            discriminant = new Expression(0L);
            return;
        }

        int i;
        Entry entry;

        // Single term: the whole term is the quadratic, linear or constant part, depending on the
        // exponent of its variable entry.
        if (expression.NumeratorTerms == null)
        {
            if (expression.Factors == null)
            {
                quadratic = new Expression(0L);
                linear = new Expression(0L);
                // With no letter entries the term is all constant, and it is returned as the same
                // object.
                constant = expression;
                discriminant = new Expression(0L);
                return;
            }

            for (i = 0; i < expression.Factors.Count; i++)
            {
                entry = expression.Factors[i];
                if (entry.Constant == null)
                {
                    if (entry.Letter == variable)
                    {
                        if (entry.Exponent.Coefficient.Denominator == 1L && entry.Exponent.IsRational())
                        {
                            if (entry.Exponent.Coefficient.Numerator == 1L)
                            {
                                // The entry is removed from the caller's expression, and that
                                // expression object itself becomes the linear coefficient.
                                expression.Factors.RemoveAt(i);
                                if (expression.Factors.Count == 0) expression.Factors = null;
                                linear = expression;
                                quadratic = new Expression(0L);
                                constant = new Expression(0L);
                                discriminant = new Expression(0L);
                                return;
                            }
                            else if (entry.Exponent.Coefficient.Numerator == 2L)
                            {
                                expression.Factors.RemoveAt(i);
                                if (expression.Factors.Count == 0) expression.Factors = null;
                                quadratic = expression;
                                linear = new Expression(0L);
                                constant = new Expression(0L);
                                discriminant = new Expression(0L);
                                return;
                            }
                        }
                        // A variable entry that passes neither the exponent-1 test nor the
                        // exponent-2 test reaches this throw, for example x³.
                        throw new DomainException(variable + Strings.Lookup((-1857872776)));
                    }
                    else if (entry.Letter > variable)
                    {
                        // A larger letter means variable does not occur, so the single term is
                        // constant.
                        break;
                    }
                }
            }
            quadratic = new Expression(0L);
            linear = new Expression(0L);
            constant = expression;
            discriminant = new Expression(0L);
            return;
        }

        bool matched, isLinear;

        List<Expression> quadraticTerms = new List<Expression>();
        List<Expression> linearTerms = new List<Expression>();

        // Same in-place walk as in Take. pos advances only for terms that stay in expression.NumeratorTerms.
        for (int pos = 0; pos < expression.NumeratorTerms.Count; )
        {
            matched = false; isLinear = false;
            if (expression.NumeratorTerms[pos].Factors != null)
            {
                List<Entry> list = expression.NumeratorTerms[pos].Factors;

                // Per-term scan, the same as in Take: constant entries are skipped, the scan stops
                // at a larger letter, and at most one variable entry is removed.
                for (int m = 0; m < list.Count; m++)
                {
                    Entry item = list[m];
                    if (item.Constant == null)
                    {
                        if (item.Letter == variable)
                        {
                            if (item.Exponent.Coefficient.Denominator == 1L && item.Exponent.IsRational())
                            {
                                if (item.Exponent.Coefficient.Numerator == 1L)
                                {
                                    matched = isLinear = true;
                                    list.RemoveAt(m);
                                    break;
                                }
                                else if (item.Exponent.Coefficient.Numerator == 2L)
                                {
                                    matched = true;
                                    list.RemoveAt(m);
                                    break;
                                }
                            }
                            // A bad exponent ends the split here even if earlier terms were
                            // already removed from expression.NumeratorTerms, so the caller's
                            // expression is left partly split.
                            throw new DomainException(variable + Strings.Lookup((-1857872489)));
                        }
                        else if (item.Letter > variable)
                        {
                            break;
                        }
                    }
                }

                if (list.Count == 0)
                {
                    // An emptied Factors list becomes null, so a bare x leaves a term that stands
                    // for its numeric coefficient.
                    expression.NumeratorTerms[pos].Factors = null;
                }
            }

            if (matched)
            {
                if (isLinear == true)
                {
                    linearTerms.Add(expression.NumeratorTerms[pos]);
                }
                else
                {
                    quadraticTerms.Add(expression.NumeratorTerms[pos]);
                }

                // Matched terms leave expression.NumeratorTerms, so what stays in it is the
                // constant part gathered below.
                expression.NumeratorTerms.RemoveAt(pos);
            }
            else
            {
                pos++;
            }
        }

        // What is left in expression.NumeratorTerms is the constant part. It reuses that list rather than
        // copying it.
        int constantCount = expression.NumeratorTerms.Count;
        if (constantCount == 0)
        {
            constant = new Expression(0L);
        }
        else if (constantCount == 1)
        {
            // A single remaining term is used directly. With more terms, constant and expression
            // share one list, so later changes to either one show in the other.
            constant = expression.NumeratorTerms[0];
        }
        else
        {
            constant = new Expression();
            constant.NumeratorTerms = expression.NumeratorTerms;
            constant.DenominatorTerms = new System.Collections.Generic.List<Expression>();
            constant.DenominatorTerms.Add(new Expression(1L));
        }

        int quadraticCount = quadraticTerms.Count;
        if (quadraticCount == 0)
        {
            quadratic = new Expression(0L);
        }
        else if (quadraticCount == 1)
        {
            // Each output is 0, a single shared term, or a new sum wrapped in the multi-term
            // shape.
            quadratic = quadraticTerms[0];
        }
        else
        {
            quadratic = new Expression();
            quadratic.NumeratorTerms = quadraticTerms;
            quadratic.DenominatorTerms = new System.Collections.Generic.List<Expression>(1);
            quadratic.DenominatorTerms.Add(new Expression(1L));
        }

        int linearCount = linearTerms.Count;
        if (linearCount == 0)
        {
            linear = new Expression(0L);
        }
        else if (linearCount == 1)
        {
            linear = linearTerms[0];
        }
        else
        {
            linear = new Expression();
            linear.NumeratorTerms = linearTerms;
            linear.DenominatorTerms = new System.Collections.Generic.List<Expression>(1);
            linear.DenominatorTerms.Add(new Expression(1L));
        }

        // Computes b² − 4ac from the three parts before the sign change below. Negating a, b and c
        // together leaves it unchanged. Example: 2x² + 3x − 2 gives 9 + 16 = 25.
        discriminant = linear * linear - new Expression(4L) * quadratic * constant;
        // Applied only when quadratic is a single term. Its Coefficient.Numerator becomes positive, and linear and
        // constant get Negate().
        if (quadratic.NumeratorTerms == null && quadratic.Coefficient.Numerator < 0L)
        {
            // Example: −x² + 3x − 2 becomes x² − 3x + 2. quadratic is scaled in place through its
            // Coefficient, and the discriminant stays 1 either way.
            quadratic.Coefficient.Numerator *= -1L;

            linear.Negate();
            constant.Negate();
        }
    }

    /// <summary>
    /// Two-way form of SplitByVariable: coefficient holds the terms whose variable entry passes
    /// Exponent.EqualsInteger(1L), and rest holds the others. Any other entry for variable throws. Matched entries
    /// are removed from expression.
    /// </summary>
    internal static void RemoveVariable(Expression expression, char variable, out Expression coefficient, out Expression rest)
    {
        // A zero expression gives 0 for both outputs.
        if (expression.Coefficient.Numerator == 0L)
        {
            coefficient = new Expression(0L);
            rest = new Expression(0L);
            return;
        }

        int i;
        Entry entry;

        if (expression.NumeratorTerms == null)
        {
            // A term with no letters is all rest, and it is returned as the same object.
            if (expression.Factors == null)
            {
                coefficient = new Expression(0L);
                rest = expression;
                return;
            }

            for (i = 0; i < expression.Factors.Count; i++)
            {
                entry = expression.Factors[i];
                if (entry.Constant == null)
                {
                    if (entry.Letter == variable)
                    {
                        // Only exponent 1 is accepted here, so a term such as 5x² throws
                        // DomainException.
                        if (!(entry.Exponent.EqualsInteger(1L)))
                            throw new DomainException(variable + Strings.Lookup((-1857872498)));

                        expression.Factors.RemoveAt(i);
                        if (expression.Factors.Count == 0) expression.Factors = null;
                        // The single term is variable times the stripped expression, so all of it
                        // is coefficient and rest is 0.
                        coefficient = expression;
                        rest = new Expression(0L);
                        return;
                    }
                    else if (entry.Letter > variable)
                    {
                        break;
                    }
                }
            }
            coefficient = new Expression(0L);
            rest = expression;
            return;
        }

        bool matched;

        List<Expression> matchedTerms = new List<Expression>();

        // The same in-place walk as SplitByVariable, with one bucket: stripped terms go to
        // matchedTerms, and the others stay in expression.NumeratorTerms.
        for (int pos = 0; pos < expression.NumeratorTerms.Count; )
        {
            matched = false;
            if (expression.NumeratorTerms[pos].Factors != null)
            {
                List<Entry> list = expression.NumeratorTerms[pos].Factors;

                for (int m = 0; m < list.Count; m++)
                {
                    Entry item = list[m];
                    if (item.Constant == null)
                    {
                        if (item.Letter == variable)
                        {
                            if (!(item.Exponent.EqualsInteger(1L)))
                                throw new DomainException(variable + Strings.Lookup((-1857872455)));

                            matched = true;
                            list.RemoveAt(m);
                            break;
                        }
                        else if (item.Letter > variable)
                        {
                            break;
                        }
                    }
                }

                if (list.Count == 0)
                {
                    expression.NumeratorTerms[pos].Factors = null;
                }
            }

            if (matched)
            {
                matchedTerms.Add(expression.NumeratorTerms[pos]);
                expression.NumeratorTerms.RemoveAt(pos);
            }
            else
            {
                pos++;
            }
        }

        int restCount = expression.NumeratorTerms.Count;
        if (restCount == 0)
        {
            rest = new Expression(0L);
        }
        else if (restCount == 1)
        {
            // A single term is used as it is. For two or more, rest takes over
            // expression.NumeratorTerms without copying it.
            rest = expression.NumeratorTerms[0];
        }
        else
        {
            rest = new Expression();
            rest.NumeratorTerms = expression.NumeratorTerms;
            rest.DenominatorTerms = new System.Collections.Generic.List<Expression>(1);
            rest.DenominatorTerms.Add(new Expression(1L));
        }

        int matchedCount = matchedTerms.Count;
        if (matchedCount == 0)
        {
            coefficient = new Expression(0L);
        }
        else if (matchedCount == 1)
        {
            coefficient = matchedTerms[0];
        }
        else
        {
            coefficient = new Expression();
            coefficient.NumeratorTerms = matchedTerms;
            coefficient.DenominatorTerms = new System.Collections.Generic.List<Expression>(1);
            coefficient.DenominatorTerms.Add(new Expression(1L));
        }

        // The same single-term sign rule as in SplitByVariable, here applying Negate() to rest only.
        if (coefficient.NumeratorTerms == null && coefficient.Coefficient.Numerator < 0L)
        {
            // Example: −2x + 6 gives coefficient 2 and rest −6. This is the same equation as 2x −
            // 6, written with a positive coefficient.
            coefficient.Coefficient.Numerator *= -1L;
            rest.Negate();
        }
    }

    /// <summary>
    /// Isolates variable and returns a 1x2 array. Column 0 holds Describe() text and column 1 holds
    /// ToString() text. Operand is consumed and relation may be flipped.
    /// </summary>
    internal string[,] FormatSolution(char variable)
    {
        // Expand() and the capture of the text happen first for the same reasons as in Take.
        Operand.Expand();
        string exp = Describe();
        if (Operand.Coefficient.Numerator == 0L) throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);

        // Single-term case: Operand is one product, compared with 0 through relation.
        if (Operand.NumeratorTerms == null)
        {
            if (Operand.Factors == null)
                throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);

            foreach (Entry i in Operand.Factors)
            {
                if (i.Constant == null)
                {
                    if (i.Letter == variable)
                    {
                        // For the default relation, both columns hold variable followed by one
                        // fixed looked-up text.
                        if (relation == Strings.Lookup((-1857878809)))
                        {
                            return new string[1, 2] { { variable + Strings.Lookup((-1857872428)), variable + Strings.Lookup((-1857872428)) } };
                        }

                        // clean stays true only when every Roots pair passes IsRational() on both
                        // Base and Exponent and Factors holds nothing but the variable entry.
                        bool clean = true;

                        // unclean starts from the coefficient's sign. When it is true, the
                        // relation is reversed through FlipRelation before formatting, as when
                        // dividing by a negative number.
                        bool unclean = Operand.Coefficient.Numerator < 0L;

                        if (Operand.Roots != null)
                        {
                            foreach (Pair power in Operand.Roots)
                            {
                                if (!(power.Base.IsRational() && power.Exponent.IsRational()))
                                {
                                    clean = false;
                                    break;
                                }
                                else if (power.Exponent.Coefficient.Numerator < 0L)
                                {
                                    if (unclean)
                                    {
                                        unclean = true;
                                    }
                                    else unclean = false;
                                }
                            }
                        }

                        // Any other entry besides variable, whether a letter or a constant, rules
                        // out the short form.
                        if (Operand.Factors.Count > 1)
                        {
                            clean = false;
                        }

                        // This form is used only when every Pair in Roots has Base and Exponent passing IsRational()
                        // and Factors holds no other entry. Otherwise DomainException is thrown.
                        if (clean)
                        {
                            if (unclean) FlipRelation();
                            return new string[1, 2] { { variable + relation + Strings.Lookup((-1857872367)), variable + relation + Strings.Lookup((-1857872367)) } };
                        }

                        throw new DomainException(Strings.Lookup((-1857872419)) + variable + Strings.Lookup((-1857872434)), exp);
                    }
                    else if (i.Letter > variable)
                    {
                        // A larger letter means variable is absent from the single term.
                        throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);
                    }
                }
            }
            throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);
        }

        // anyFound records whether any term held variable. exponent records the power of the first
        // occurrence found.
        bool found, anyFound = false;
        Expression exponent = null;

        List<Expression> otherTerms = new List<Expression>();

        // Every occurrence of variable must carry the same Exponent under CompareTo, or DomainException
        // is thrown. exponent keeps the first one.
        for (int pos = 0; pos < Operand.NumeratorTerms.Count; )
        {
            Expression term = Operand.NumeratorTerms[pos];
            found = false;
            if (term.Factors != null)
            {
                List<Entry> list = term.Factors;

                for (int k = 0; k < list.Count; k++)
                {
                    if (list[k].Constant == null)
                    {
                        if (list[k].Letter == variable)
                        {
                            if (exponent == null)
                            {
                                // The Entry is removed from its list just below, but exponent
                                // still refers to that entry's Exponent object.
                                exponent = list[k].Exponent;
                            }
                            else if (exponent.CompareTo(list[k].Exponent) != 0)
                            {
                                throw new DomainException(Strings.Lookup((-1857872617)), exp);
                            }
                            anyFound = found = true;
                            list.RemoveAt(k);
                            break;
                        }
                        else if (list[k].Letter > variable)
                        {
                            break;
                        }
                    }
                }

                if (list.Count == 0)
                {
                    term.Factors = null;
                }
            }

            // Terms without variable are collected after Negate(). They become the value the remaining
            // Operand divides into.
            if (!found)
            {
                // The term is negated as it moves across, so it is correct on the right-hand side.
                term.Negate();

                otherTerms.Add(term);
                Operand.NumeratorTerms.RemoveAt(pos);
            }
            else
            {
                pos++;
            }
        }

        // When no term held variable, every term has been moved to otherTerms, and the call fails.
        if (!anyFound) throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);
        // A single remaining coefficient term replaces the one-item sum before dividing.
        if (Operand.NumeratorTerms.Count == 1) Operand = Operand.NumeratorTerms[0];

        Expression isolated;
        if (otherTerms.Count == 0)
        {
            isolated = new Expression(0L);
        }
        else if (otherTerms.Count == 1)
        {
            // isolated is 0, the single moved term, or the moved terms wrapped as a sum.
            isolated = otherTerms[0];
        }
        else
        {
            isolated = new Expression();
            isolated.NumeratorTerms = otherTerms;
            isolated.DenominatorTerms = new System.Collections.Generic.List<Expression>();
            isolated.DenominatorTerms.Add(new Expression(1L));
        }

        bool flip = false;
        // Inequalities need Operand to pass IsConstant(). When its Coefficient.Numerator is negative the relation is
        // flipped after DivideBy, and the default relation never flips.
        if (relation != Strings.Lookup((-1857878809)))
        {
            if (!Operand.IsConstant())
                throw new DomainException(Strings.Lookup((-1857872419)) + variable + Strings.Lookup((-1857872434)), exp);

            if (Operand.Coefficient.Numerator < 0L)
                flip = true;
        }

        string shownText, plainText;
        string[,] r = new string[1, 2];

        // Example: 2x + 4 = 0 leaves Operand as 2 and isolated as −4, so the quotient is −2. The
        // flip for a negative divisor is applied only after this division.
        isolated.DivideBy(Operand);
        if (flip) FlipRelation();
        Expression number = new Expression();
        bool evenRoot = false;
        // Exponent 1 uses the quotient as it is. Any other exponent takes the matching root of the
        // quotient through AssignRoot.
        if (exponent.IsRational() && exponent.Coefficient.Denominator == 1L && exponent.Coefficient.Numerator == 1L)
        {
            number = isolated;
        }
        else
        {
            // Only an even integer exponent sets evenRoot. Those cases are formatted below as
            // two-sided answers.
            if (exponent.IsRational() && exponent.Coefficient.Denominator == 1L && exponent.Coefficient.Numerator % 2L == 0L)
            {
                evenRoot = true;
            }
            number.AssignRoot(isolated, exponent);
        }
        shownText = number.Describe();
        plainText = number.ToString();
        if (evenRoot)
        {
            if (relation == Strings.Lookup((-1857878809)))
            {
                // Equality with an even power: columns 0 and 1 put different looked-up texts
                // between relation and the root text.
                r[0, 0] = variable + relation + Strings.Lookup((-1857872604)) + shownText;
                r[0, 1] = variable + relation + Strings.Lookup((-1857872593)) + plainText;
            }
            else if (relation[0] == '<')
            {
                r[0, 0] = Strings.Lookup((-1857872359)) + shownText + relation + variable + relation + shownText;
                r[0, 1] = Strings.Lookup((-1857872359)) + plainText + relation + variable + relation + plainText;
            }
            else
            {
                // opposite is chosen by relation.Length: a one-character relation takes one
                // looked-up text, and longer ones take another. The answer is two pieces joined by
                // a looked-up separator.
                string opposite = (relation.Length == 1 ? Strings.Lookup((-1857872651)) : Strings.Lookup((-1857872666)));
                r[0, 0] = variable + opposite + Strings.Lookup((-1857872359)) + shownText + Strings.Lookup((-1857872560)) + variable + relation + shownText;
                r[0, 1] = variable + opposite + Strings.Lookup((-1857872359)) + plainText + Strings.Lookup((-1857872560)) + variable + relation + plainText;
            }
        }
        else
        {
            // Odd or non-integer exponents give variable, relation and the value in a single
            // piece.
            r[0, 0] = variable + relation + number.Describe();
            r[0, 1] = variable + relation + number.ToString();
        }
        return r;
    }

    /// <summary>
    /// Formats the solution of a quadratic equation or inequality as a 1x2 array with Describe() text
    /// first and ToString() text second. Operand is consumed.
    /// </summary>
    internal string[,] FormatRoots(char variable)
    {
        Expression quadratic, linear, constant, discriminant;
        // SplitTerms consumes Operand, so the Equation cannot be solved again afterwards.
        this.SplitTerms(variable, out quadratic, out linear, out constant, out discriminant);
        if (discriminant.IsRational())
        {
            // Only equalities stop here on a negative rational discriminant. Inequalities go on to
            // the sign cases below, which throw their own messages.
            if (discriminant.Coefficient.Numerator < 0L && relation == Strings.Lookup((-1857878809)))
                throw new DomainException(Strings.Lookup((-1857872851)), discriminant.Describe());
        }

        Expression root = discriminant.Root(2L);

        linear.Negate();
        quadratic.MultiplyBy(2L);
        // Built in the same order as in SplitRoots, for the same reason: minus reuses linear and
        // quadratic themselves.
        Expression plus = linear.Copy();
        plus.Add(root.Copy());
        plus.DivideBy(quadratic.Copy());

        Expression minus = linear;
        minus.Add(root.Negate());
        minus.DivideBy(quadratic);

        string[,] r = new string[1, 2];
        string plusDisplay, plusText, minusDisplay, minusText;

        // Both text forms of each root are captured once, and every answer form below reuses them.
        plusDisplay = plus.Describe();
        plusText = plus.ToString();
        minusDisplay = minus.Describe();
        minusText = minus.ToString();
        // r[0, 0] is filled first because it is also the message passed to the exception after the
        // equality branch.
        r[0, 0] = variable + Strings.Lookup((-1857872524)) + plusDisplay + Strings.Lookup((-1857872514)) + variable + Strings.Lookup((-1857873261)) + minusDisplay;
        if (relation == Strings.Lookup((-1857878809)))
        {
            // For an equality, column 1 uses a different looked-up separator between the two roots
            // than column 0.
            r[0, 1] = variable + Strings.Lookup((-1857872524)) + plusText + Strings.Lookup((-1857873275)) + variable + Strings.Lookup((-1857873261)) + minusText;
            return r;
        }

        // Inequalities need quadratic to pass IsRational(), because its sign picks the answer form.
        if (!quadratic.IsRational()) throw new DomainException(Strings.Lookup((-1857873265)), r[0, 0]);

        // A zero discriminant gives a double root. Whether the inequality holds anywhere depends
        // on the sign of quadratic and on the relation's first character and length.
        if (discriminant.Coefficient.Numerator == 0L)
        {
            if (quadratic.Coefficient.Numerator < 0L)
            {
                if (relation[0] == '>')
                    throw new DomainException(variable + Strings.Lookup((-1857873204)));
                else if (relation.Length == 1)
                {
                    // Here the answer is given in terms of the single root: variable, one
                    // looked-up text, then the root.
                    r[0, 0] = variable + Strings.Lookup((-1857873387)) + plusDisplay;
                    r[0, 1] = variable + Strings.Lookup((-1857873387)) + plusText;
                    return r;
                }
                else
                    throw new DomainException(variable + Strings.Lookup((-1857873378)));
            }
            else
            {
                if (relation[0] == '<')
                    throw new DomainException(variable + Strings.Lookup((-1857873361)));
                else if (relation.Length == 1)
                {
                    r[0, 0] = variable + Strings.Lookup((-1857873387)) + plusDisplay;
                    r[0, 1] = variable + Strings.Lookup((-1857873387)) + plusText;
                    return r;
                }
                else
                    throw new DomainException(variable + Strings.Lookup((-1857873296)));
            }
        }
        else if (discriminant.Coefficient.Numerator < 0L)
        {
            if (quadratic.Coefficient.Numerator < 0L)
            {
                if (relation[0] == '>')
                    throw new DomainException(variable + Strings.Lookup((-1857873023)));
                else
                    throw new DomainException(variable + Strings.Lookup((-1857872978)));
            }
            else
            {
                if (relation[0] == '<')
                    throw new DomainException(variable + Strings.Lookup((-1857872909)));
                else
                    throw new DomainException(variable + Strings.Lookup((-1857873128)));
            }
        }

        string largerRoot = String.Empty;
        string smallerRoot = String.Empty;
        string largerText = String.Empty;
        string smallerText = String.Empty;
        // largerRoot takes the root whose Coefficient compares greater and smallerRoot takes the other. The range texts
        // below rely on this order.
        if (plus.Coefficient > minus.Coefficient)
        {
            largerRoot = plusDisplay;
            smallerText = minusText;
            smallerRoot = minusDisplay;
            largerText = plusText;
        }
        else
        {
            largerRoot = minusDisplay;
            smallerText = plusText;
            smallerRoot = plusDisplay;
            largerText = minusText;
        }

        // Negative quadratic: relations starting with '>' give the range between the roots, and
        // the others give the two outer pieces. A positive quadratic mirrors this with '<'.
        if (quadratic.Coefficient.Numerator < 0L)
        {
            if (relation[0] == '>')
            {
                // Example: with roots 3 and 2 this reads 3, relation, variable, relation, 2.
                r[0, 0] = largerRoot + relation + variable + relation + smallerRoot;
                r[0, 1] = largerText + relation + variable + relation + smallerText;
            }
            else if (relation.Length == 1)
            {
                // Outer pieces: variable with one looked-up text and smallerRoot, then a
                // separator, then variable with another looked-up text and largerRoot.
                // relation.Length chooses between the one-character and two-character texts.
                r[0, 0] = variable + Strings.Lookup((-1857872651)) + smallerRoot + Strings.Lookup((-1857872560)) + variable + Strings.Lookup((-1857872691)) + largerRoot;
                r[0, 1] = variable + Strings.Lookup((-1857872651)) + smallerText + Strings.Lookup((-1857873275)) + variable + Strings.Lookup((-1857872691)) + largerText;
            }
            else
            {
                r[0, 0] = variable + Strings.Lookup((-1857872666)) + smallerRoot + Strings.Lookup((-1857872560)) + variable + Strings.Lookup((-1857872643)) + largerRoot;
                r[0, 1] = variable + Strings.Lookup((-1857872666)) + smallerText + Strings.Lookup((-1857873275)) + variable + Strings.Lookup((-1857872643)) + largerText;
            }
        }
        else
        {
            if (relation[0] == '<')
            {
                r[0, 0] = smallerRoot + relation + variable + relation + largerRoot;
                r[0, 1] = smallerText + relation + variable + relation + largerText;
            }
            else if (relation.Length == 1)
            {
                r[0, 0] = variable + Strings.Lookup((-1857872651)) + smallerRoot + Strings.Lookup((-1857872560)) + variable + Strings.Lookup((-1857872691)) + largerRoot;
                r[0, 1] = variable + Strings.Lookup((-1857872651)) + smallerText + Strings.Lookup((-1857873275)) + variable + Strings.Lookup((-1857872691)) + largerText;
            }
            else
            {
                r[0, 0] = variable + Strings.Lookup((-1857872666)) + smallerRoot + Strings.Lookup((-1857872560)) + variable + Strings.Lookup((-1857872643)) + largerRoot;
                r[0, 1] = variable + Strings.Lookup((-1857872666)) + smallerText + Strings.Lookup((-1857873275)) + variable + Strings.Lookup((-1857872643)) + largerText;
            }
        }
        return r;
    }

    /// <summary>
    /// Solves two equations in variable and otherVariable. The result is 2x2: row 0 for variable
    /// and row 1 for otherVariable, with Describe() text in column 0 and ToString() text in column 1.
    /// Both equations are changed.
    /// </summary>
    internal static string[,] SolveSystem(char variable, char otherVariable, Equation first, Equation second)
    {
        // Expanded before Copy, so the copy already holds the expanded form.
        first.Operand.Expand();
        Expression firstValue, secondValue;
        // Copied after Expand() and before Take, because Take strips first's Operand. The copy is used
        // later to find variable.
        Equation copy = first.Copy();
        // Each Take expresses variable in terms of the other letter. Setting the two values equal
        // eliminates variable. Example: x + y = 3 and x − y = 1 give 3 − y and y + 1.
        firstValue = first.Take(variable);
        secondValue = second.Take(variable);
        // The public constructor folds secondValue into firstValue, so firstValue itself becomes
        // the new Operand.
        Equation combined = new Equation(firstValue, secondValue);
        // Example continued: 3 − y = y + 1 gives y = 1.
        Expression otherValue = combined.Take(otherVariable);
        // Puts otherValue into the copy through Substitute before taking variable from it.
        copy.Operand.Substitute(otherVariable, otherValue.Copy());
        Expression value = copy.Take(variable);
        string[,] r = new string[2, 2];
        r[0, 0] = value.Describe();
        r[1, 0] = otherValue.Describe();
        r[0, 1] = value.ToString();
        r[1, 1] = otherValue.ToString();
        return r;
    }
    /// <summary>
    /// Gives a new Equation whose Operand is the Copy() result of this one. relation is not set.
    /// </summary>
    private Equation Copy()
    {
        return new Equation() { Operand = Operand.Copy() };
    }
    /// <summary>
    /// Replaces variable throughout Operand by value. relation is not touched.
    /// </summary>
    internal void Substitute(char variable, Expression value)
    {
        Operand.Substitute(variable, value);
    }
    /// <summary>
    /// Operand's display text, then relation, then a fixed looked-up suffix. ToString below builds
    /// the same with the plain form.
    /// </summary>
    internal string Describe()
    {
        return Operand.Describe() + relation + Strings.Lookup((-1857872367));
    }
    public override string ToString()
    {
        return Operand.ToString() + relation + Strings.Lookup((-1857872367));
    }
    /// <summary>
    /// The Equation shares curve.Operand, so Take or FormatSolution on it also changes the curve's
    /// expression.
    /// </summary>
    public static implicit operator Equation(Curve curve)
    {
        return new Equation() { Operand = curve.Operand, relation = Strings.Lookup((-1857878809)) };
    }
}

/// <summary>
/// Integer arithmetic helpers, plus set operations on comma-separated lists of items.
/// </summary>
internal static class MathUtil
{
    /// <summary>
    /// Gcd by repeated remainders on the absolute values. The result is negative only when both
    /// inputs are negative: Gcd(−12, 18) is 6 and Gcd(−12, −18) is −6. A zero input returns the
    /// magnitude of the other, and Gcd(0, 0) is 0.
    /// </summary>
    internal static long Gcd(long first, long second)
    {
        bool firstNegative = false;
        bool secondNegative = false;
        if (first < 0L)
        {
            first *= -1L;
            firstNegative = true;
        }
        if (second < 0L)
        {
            second *= -1L;
            secondNegative = true;
        }

        // Each pass reduces the larger value modulo the smaller, until one of them is 0. Example
        // 12, 18: 18 % 12 = 6, then 12 % 6 = 0, leaving 6.
        while (first != 0L && second != 0L)
        {
            if (first > second)
            {
                first %= second;
            }
            else
            {
                second %= first;
            }
        }

        if (first == 0L)
        {
            if (firstNegative)
            {
                if (secondNegative)
                    return second * -1L;
            }
            return second;
        }
        if (firstNegative)
        {
            if (secondNegative)
                return first * -1L;
        }
        return first;
    }

    /// <summary>
    /// Product divided by the gcd, e.g. 4 and 6 give 24 / 2 = 12. The sign follows the product and
    /// Gcd's sign rule, and Lcm(0, 0) divides by zero.
    /// </summary>
    internal static long Lcm(long first, long second)
    {
        return (first * second) / Gcd(first, second);
    }

    /// <summary>
    /// Joins both lists with a looked-up text, splits the result on commas, sorts it and keeps an
    /// item only where it differs from the next one. Example: "b,a" with "a" gives a and b. An
    /// empty result returns a fixed looked-up text.
    /// </summary>
    internal static string Union(string first, string second)
    {
        string tmp = first + Strings.Lookup((-1857879964)) + second;
        string[] strArray = tmp.Split(',');
        Array.Sort(strArray);
        int i = 0, len; len = strArray.Length;
        tmp = String.Empty;
        while (i < len - 1)
        {
            if (strArray[i] != strArray[i + 1])
            {
                tmp += strArray[i] + Strings.Lookup((-1857879964));
            }
            i++;
        }
        tmp += strArray[len - 1];
        if (tmp == String.Empty)
            return Strings.Lookup((-1857873107));
        return tmp;
    }

    /// <summary>
    /// Sorts and deduplicates both lists, then walks them together like a merge. The smaller item
    /// advances its own side, and equal items are kept. Example: "c,a,b" and "b,d,c" give b and c.
    /// </summary>
    internal static string Intersect(string first, string second)
    {
        string[] firstItems = first.Split(','), secondItems = second.Split(',');
        int i = 0, j = 0;

        // A single-item list is already sorted and distinct, so both steps are skipped. Distinct
        // is only called with two or more items.
        if (firstItems.Length > 1)
        {
            Array.Sort(firstItems);
            firstItems = Distinct(firstItems);
        }

        if (secondItems.Length > 1)
        {
            Array.Sort(secondItems);
            secondItems = Distinct(secondItems);
        }

        int c, firstCount = firstItems.Length;
        int secondCount = secondItems.Length;
        string common = null;
        while (i < firstCount && j < secondCount)
        {
            // Array.Sort on strings and String.Compare both use the current culture's comparison,
            // so the merge order matches the sort order.
            c = String.Compare(firstItems[i], secondItems[j]);
            if (c < 0)
            {
                i++;
                continue;
            }
            if (c > 0)
            {
                j++;
                continue;
            }
            if (common != null)
                common += Strings.Lookup((-1857879964)) + firstItems[i];
            else
                common = firstItems[i];
            i++;
            j++;
        }
        // No common item returns the same looked-up text that Union uses for an empty result.
        if (common == null)
            return Strings.Lookup((-1857873107));
        return common;
    }

    /// <summary>
    /// Removes second's items from first. Every distinct item of second must appear in first, or
    /// DomainException is thrown. Example: "a,b,c" minus "b" gives a and c.
    /// </summary>
    internal static string Subtract(string first, string second)
    {
        string[] firstItems = first.Split(','), secondItems = second.Split(',');
        int i = 0, j;
        int k = 0;

        if (firstItems.Length > 1)
        {
            Array.Sort(firstItems);
            firstItems = Distinct(firstItems);
        }
        if (secondItems.Length > 1)
        {
            Array.Sort(secondItems);
            secondItems = Distinct(secondItems);
        }

        int firstCount = firstItems.Length, secondCount = secondItems.Length;
        string difference = null;
        string exception = Strings.Lookup((-1857873072));

        // When second has more distinct items than first, they cannot all be in first, so it
        // throws before merging.
        if (secondCount > firstCount)
            throw new DomainException(Strings.Lookup((-1857873039)));
        while (i < secondCount)
        {
            if (k >= firstCount)
                throw new DomainException(exception);
            j = String.Compare(secondItems[i], firstItems[k]);
            // An item of second that sorts before first's current item is missing from first.
            if (j < 0)
                throw new DomainException(exception);
            else if (j > 0)
            {
                if (difference != null)
                    difference += Strings.Lookup((-1857879964)) + firstItems[k];
                else
                    difference += firstItems[k];
                k++;
            }
            else
            {
                i++;
                k++;
            }
        }
        // Items of first after the last match have no counterpart in second, so they are all kept.
        while (k < firstCount)
        {
            if (difference != null)
                difference += Strings.Lookup((-1857879964)) + firstItems[k];
            else
                difference += firstItems[k];
            k++;
        }
        if (difference == null)
            return Strings.Lookup((-1857873107));
        return difference;
    }

    /// <summary>
    /// Keeps each item that differs from the next one, and always keeps the last item. It needs
    /// sorted input so that repeats sit next to each other. Example: a,a,b gives a,b.
    /// </summary>
    private static string[] Distinct(string[] sorted)
    {
        List<string> result = new List<string>();
        int last = sorted.Length - 1;
        for (int i = 0; i < last; i++)
        {
            if (sorted[i] != sorted[i + 1])
                result.Add(sorted[i]);
        }
        result.Add(sorted[last]);
        return result.ToArray();
    }

    /// <summary>
    /// Recursive. Any value of 1 or less, negatives included, gives 1. Example: 4 gives 4·3·2·1 =
    /// 24. Inputs above 20 overflow long.
    /// </summary>
    internal static long Factorial(long value)
    {
        return value <= 1L ? 1L : value * Factorial(value - 1);
    }
}
/// <summary>
/// Maps integer ids to texts read from an embedded resource. Each entry is decoded once, interned
/// and cached, and the resource is released when the cache holds 281 entries.
/// </summary>
internal static class Strings
{
    /// <summary>
    /// Open reader over the resource. It is created on the first lookup and closed and set to null
    /// once the cache is full.
    /// </summary>
    private static System.IO.BinaryReader reader;
    /// <summary>
    /// A key read from the header when its length field is nonzero. It is then used for every
    /// entry.
    /// </summary>
    private static byte[] sharedKey;
    /// <summary>
    /// The per-entry key length, read from the header when there is no shared key. −1 means each
    /// entry stores its own key length.
    /// </summary>
    private static short keyLength;
    /// <summary>
    /// When true, the returned text becomes a hex number computed from id and length, and the token
    /// condition below is inverted.
    /// </summary>
    private static bool placeholderMode;
    /// <summary>
    /// The assembly's public key token, or null if it has none. Its first eight bytes, rotated, are
    /// XORed over each entry's data.
    /// </summary>
    private static byte[] token;
    /// <summary>
    /// Set once the cache is full. After that, Lookup reads the dictionary without taking the lock.
    /// </summary>
    private static bool complete;
    /// <summary>
    /// Decoded texts keyed by id. The capacity matches the entry count at which loading completes.
    /// </summary>
    private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(281);

    /// <summary>
    /// Returns the text for id. After loading completes, an id not in the cache returns null from
    /// TryGetValue.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string Lookup(int id)
    {
        string tmp;
        if (complete)
        {
            cache.TryGetValue(id, out tmp);
            return tmp;
        }

        // The second TryGetValue inside the lock catches a text that another thread added while
        // this one was waiting.
        lock (cache)
        {
            if (cache.TryGetValue(id, out tmp))
                return tmp;

            byte[] location;
            short i;
            // On the first call, opens the resource stream and reads the header that chooses
            // between a shared key and per-entry keys.
            if (reader == null)
            {
                Assembly startAssembly = Assembly.GetExecutingAssembly();
                placeholderMode = false;
                reader = new System.IO.BinaryReader(startAssembly.GetManifestResourceStream("\u2001\u2000\u2009\u200B\u2000\u200A\u2007\u2003\u2002\u200A\u2002\u2006"));
                // A header value of 0, after the XOR, means there is no shared key, and the next
                // field gives keyLength.
                i = (short)(reader.ReadInt16() ^ (-2115));
                if (i == 0)
                {
                    keyLength = (short)(reader.ReadInt16() ^ (-17772));
                }
                else
                {
                    sharedKey = reader.ReadBytes(i);
                }
                AssemblyName name = startAssembly.GetName();
                token = name.GetPublicKeyToken();
                // An empty token array is treated the same as having no token.
                if ((token != null) && (token.Length == 0))
                {
                    token = null;
                }
            }

            // The id, XORed with a fixed value, gives the entry's byte offset in the resource.
            int position = id ^ (-1857876332);
            reader.BaseStream.Position = position;
            if (sharedKey != null)
            {
                location = sharedKey;
            }
            else
            {
                if (keyLength == -1)
                {
                    i = (short)(reader.ReadInt16() ^ 14719 ^ position);
                }
                else
                {
                    i = keyLength;
                }
                // A key length of 0 leaves location null.
                if (i == 0)
                    location = null;
                else
                    location = reader.ReadBytes(i);
            }

            // The length field is masked with the entry position. Its top bit flags an entry
            // stored as single-byte characters and is cleared before reading the data.
            int len = reader.ReadInt32() ^ position ^ 116102983;
            bool encoded = (len & int.MinValue) != 0;
            if (encoded) len &= 0x7fffffff;
            byte[] data = StreamCipher.Apply(location, reader.ReadBytes(len));

            // Applies the token XOR when a token exists and placeholderMode is false, or when
            // neither holds.
            if ((token != null) != placeholderMode)
            {
                for (int i2 = 0; i2 < len; i2++)
                {
                    byte key = token[i2 & 7];
                    // Each key byte is rotated left by three bits before the XOR.
                    key = (byte)((key << 3) | (key >> (8 - 3)));
                    data[i2] = (byte)(data[i2] ^ key);
                }
            }

            // Flagged entries map each byte to one char. All others are decoded as UTF-16
            // little-endian through Encoding.Unicode.
            if (encoded && (placeholderMode == false))
            {
                char[] tmpString = new char[len];
                for (int i2 = 0; i2 < len; i2++)
                    tmpString[i2] = (char)data[i2];
                tmp = new string(tmpString);
            }
            else
            {
                tmp = System.Text.Encoding.Unicode.GetString(data, 0, data.Length);
            }

            if (placeholderMode)
                tmp = ((id + len) ^ 936568).ToString("X");

            // Interning makes repeated ids return the same instance. The == comparisons in
            // Equation still compare content.
            tmp = string.Intern(tmp);
            cache.Add(id, tmp);

            // When the cache reaches 281 entries, the reader and key material are released, and
            // later calls only read the cache.
            if (cache.Count == 281)
            {
                reader.Close();

                reader = null;
                token = null;
                sharedKey = null;
                complete = true;
            }

            return tmp;
        }
    }
}

/// <summary>
/// Byte-wise XOR transform used by Strings.Lookup. It works in place on data and returns the same
/// array.
/// </summary>
internal static class StreamCipher
{
    public static byte[] Apply(byte[] key, byte[] data)
    {
        // Only key[0], key[1] and key[2] are read, so key needs at least three bytes.
        byte salt = key[1];
        int length = data.Length;
        // The starting feedback byte depends on the data length and key[1], so the same bytes
        // decode differently at different lengths.
        byte previous = (byte)((length + 11) ^ (salt + 7));
        uint state = ((uint)key[0] | ((uint)key[2] << 8)) + ((uint)previous << 3);
        ushort bits = 0;
        byte mask;
        for (int i = 0; i < length; i++)
        {
            if ((i & 1) == 0)
            {
                // A multiply-and-add step on state runs every second byte. Its upper 16 bits
                // supply the masks for two bytes, low byte first.
                state = ((state * 214013u) + 2531011u);
                bits = (ushort)(state >> 16);
            }
            mask = (byte)bits;
            bits >>= 8;
            byte current = data[i];
            // Each output byte mixes the input byte with key[1], the previous input byte plus 3,
            // and the mask. previous keeps the input byte from before the overwrite, so the chain
            // follows the stored bytes.
            data[i] = (byte)(current ^ salt ^ (previous + 3) ^ mask);
            previous = current;
        }
        return data;
    }
}
