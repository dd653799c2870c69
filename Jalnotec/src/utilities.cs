using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.IO;

/// <summary>
/// Holds an equation as a single Operand plus a relation text. The right side is folded into
/// Operand when the equation is built and is not kept apart. Take, SplitTerms and FormatSolution
/// change Operand in place, so a second call works on the altered state.
/// </summary>
internal sealed class Equation
{
    internal Expression Operand;
    private string relation;

    /// <summary>
    /// Used by Copy and the Curve conversion, which set the fields themselves.
    /// </summary>
    private Equation() { }
    private Equation(Expression left, Expression right, string relationText)
    {
        // Only the result of combining the two sides is stored in Operand.
        left.df(right.ka());
        Operand = left;
        relation = relationText;
    }

    /// <summary>
    /// Uses the default relation, the one FlipRelation leaves unchanged.
    /// </summary>
    internal Equation(Expression left, Expression right)
    {
        left.df(right.ka());
        Operand = left;
        relation = Strings.Lookup((-1857878809));
    }

    /// <summary>
    /// Swaps each relation with its partner. The default relation and any text not listed stay as
    /// they are.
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
    /// Splits text at the first relation found and builds an Equation from the two sides.
    /// </summary>
    internal static Equation Parse(string text)
    {
        int i;
        string[] strArray = new string[2];
        string relationText;

        // Relations are tried in a fixed order. The first two are taken as two characters long, so
        // the right side starts at i + 2. The other three are taken as one character long. Only
        // the first occurrence of the matched relation splits the text, and anything after a
        // second one stays in the right side.
        i = text.IndexOf(Strings.Lookup((-1857872643)));
        if (i != -1)
        {
            strArray[0] = text.Substring(0, i);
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
        return new Equation(Expression.dd(strArray[0]), Expression.dd(strArray[1]), relationText);
    }
    /// <summary>
    /// Strips variable from every term that has it and returns the other terms combined with
    /// Operand through dh. Throws DomainException when no term holds variable or an entry for it
    /// fails cp.dd(1L). Operand is consumed.
    /// </summary>
    internal Expression Take(char variable)
    {
        Operand.jy();
        // Taken before any change so that error messages show the equation as it was given.
        string exp = Describe();
        if (Operand.cy.ew == 0L) throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);

        if (Operand.db == null)
        {
            if (Operand.cz == null)
                throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);

            // The scan stops at the first entry whose cn is greater than variable, so it relies on
            // cz being ordered by cn.
            foreach (Entry e in Operand.cz)
            {
                if (e.co == null)
                {
                    if (e.cn == variable)
                    {
                        if (!(e.cp.dd(1L))) throw new DomainException(string.Format(Strings.Lookup((-1857872894)), variable));
                        return new Expression(0L);
                    }
                    else if (e.cn > variable)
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

        // pos moves on only when the term stays. RemoveAt shifts the next term into pos, so
        // incrementing there would skip it.
        for (int pos = 0; pos < Operand.db.Count; )
        {
            Expression term = Operand.db[pos];
            found = false;

            if (term.cz != null)
            {
                List<Entry> list = term.cz;

                for (int i = 0; i < list.Count; i++)
                {
                    if (list[i].co == null)
                    {
                        if (list[i].cn == variable)
                        {
                            if (!(list[i].cp.dd(1L))) throw new DomainException(string.Format(Strings.Lookup((-1857872894)), variable));
                            success = found = true;
                            list.RemoveAt(i);
                            break;
                        }
                        else if (list[i].cn > variable)
                        {
                            break;
                        }
                    }
                }

                if (list.Count == 0)
                {
                    term.cz = null;
                }
            }

            // A term without variable gets ka() applied and moves from Operand.db to the result
            // list.
            if (!found)
            {
                term.ka();

                if (retTmp == null)
                {
                    retTmp = new List<Expression>(1);
                }
                retTmp.Add(term);

                Operand.db.RemoveAt(pos);
            }
            else
            {
                pos++;
            }
        }

        if (!success)
            throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);

        // A single remaining term replaces the list wrapper.
        if (Operand.db.Count == 1) Operand = Operand.db[0];

        Expression ret;
        if (retTmp == null)
        {
            ret = new Expression(0L);
        }
        else if (retTmp.Count == 1)
        {
            ret = retTmp[0];
        }
        else
        {
            // Several terms are wrapped as an Expression whose db is the list and whose dc holds
            // one Expression(1). The same shape is used for every multi-term result below.
            ret = new Expression();
            ret.db = retTmp;
            ret.dc = new List<Expression>();
            ret.dc.Add(new Expression(1L));
        }
        ret.dh(Operand);
        return ret;
    }

    /// <summary>
    /// Gives the two roots from the quadratic, linear and constant parts. It throws only when the
    /// discriminant passes df() and its cy.ew is negative.
    /// </summary>
    internal void SplitRoots(char variable, out Expression first, out Expression second)
    {
        Expression quadratic;
        Expression linear;
        Expression constant;
        Expression discriminant;

        this.SplitTerms(variable, out quadratic, out linear, out constant, out discriminant);

        if (discriminant.df())
        {
            if (discriminant.cy.ew < 0L)
                throw new DomainException(Strings.Lookup((-1857872851)), discriminant.jz());
        }

        Expression root = discriminant.dg(2L);

        linear.ka();
        quadratic.kc(2L);
        // plus is built before minus. minus uses linear and quadratic themselves rather than their
        // jx() results, so keep this order.
        Expression plus = linear.jx();
        plus.df(root.jx());
        plus.dh(quadratic.jx());

        Expression minus = linear;
        minus.df(root.ka());
        minus.dh(quadratic);

        first = plus;
        second = minus;
    }

    /// <summary>
    /// Calls jy() on Operand and then splits it. Operand is left stripped of the variable entries.
    /// </summary>
    internal void SplitTerms(char variable, out Expression quadratic, out Expression linear, out Expression constant, out Expression discriminant)
    {
        Operand.jy();
        SplitByVariable(Operand, variable, out quadratic, out linear, out constant, out discriminant);
    }
    /// <summary>
    /// Sorts terms into quadratic, linear and constant by the cp of their variable entry. A cp that
    /// passes df() with cy.ex 1 and cy.ew 1 is linear, and one with cy.ew 2 is quadratic. Any other
    /// cp throws DomainException. Matched entries are removed from expression in place, and the
    /// outputs share its term objects.
    /// </summary>
    internal static void SplitByVariable(Expression expression, char variable, out Expression quadratic, out Expression linear, out Expression constant, out Expression discriminant)
    {
        // A zero expression gives four zero parts.
        if (expression.cy.ew == 0L)
        {
            quadratic = new Expression(0L);
            linear = new Expression(0L);
            constant = new Expression(0L);
            discriminant = new Expression(0L);
            return;
        }

        int i;
        Entry entry;

        if (expression.db == null)
        {
            if (expression.cz == null)
            {
                quadratic = new Expression(0L);
                linear = new Expression(0L);
                constant = expression;
                discriminant = new Expression(0L);
                return;
            }

            for (i = 0; i < expression.cz.Count; i++)
            {
                entry = expression.cz[i];
                if (entry.co == null)
                {
                    if (entry.cn == variable)
                    {
                        // Only the first entry for variable is examined, because both paths leave
                        // the loop.
                        if (entry.cp.cy.ex == 1L && entry.cp.df())
                        {
                            if (entry.cp.cy.ew == 1L)
                            {
                                expression.cz.RemoveAt(i);
                                if (expression.cz.Count == 0) expression.cz = null;
                                linear = expression;
                                quadratic = new Expression(0L);
                                constant = new Expression(0L);
                                discriminant = new Expression(0L);
                                return;
                            }
                            else if (entry.cp.cy.ew == 2L)
                            {
                                expression.cz.RemoveAt(i);
                                if (expression.cz.Count == 0) expression.cz = null;
                                quadratic = expression;
                                linear = new Expression(0L);
                                constant = new Expression(0L);
                                discriminant = new Expression(0L);
                                return;
                            }
                        }
                        throw new DomainException(variable + Strings.Lookup((-1857872776)));
                    }
                    else if (entry.cn > variable)
                    {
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

        // Same in-place walk as in Take. pos advances only for terms that stay in expression.db.
        for (int pos = 0; pos < expression.db.Count; )
        {
            matched = false; isLinear = false;
            if (expression.db[pos].cz != null)
            {
                List<Entry> list = expression.db[pos].cz;

                for (int m = 0; m < list.Count; m++)
                {
                    Entry item = list[m];
                    if (item.co == null)
                    {
                        if (item.cn == variable)
                        {
                            if (item.cp.cy.ex == 1L && item.cp.df())
                            {
                                if (item.cp.cy.ew == 1L)
                                {
                                    matched = isLinear = true;
                                    list.RemoveAt(m);
                                    break;
                                }
                                else if (item.cp.cy.ew == 2L)
                                {
                                    matched = true;
                                    list.RemoveAt(m);
                                    break;
                                }
                            }
                            throw new DomainException(variable + Strings.Lookup((-1857872489)));
                        }
                        else if (item.cn > variable)
                        {
                            break;
                        }
                    }
                }

                if (list.Count == 0)
                {
                    expression.db[pos].cz = null;
                }
            }

            if (matched)
            {
                if (isLinear == true)
                {
                    linearTerms.Add(expression.db[pos]);
                }
                else
                {
                    quadraticTerms.Add(expression.db[pos]);
                }

                expression.db.RemoveAt(pos);
            }
            else
            {
                pos++;
            }
        }

        // What is left in expression.db is the constant part. It reuses that list rather than
        // copying it.
        int cntA = expression.db.Count;
        if (cntA == 0)
        {
            constant = new Expression(0L);
        }
        else if (cntA == 1)
        {
            constant = expression.db[0];
        }
        else
        {
            constant = new Expression();
            constant.db = expression.db;
            constant.dc = new System.Collections.Generic.List<Expression>();
            constant.dc.Add(new Expression(1L));
        }

        int cntx = quadraticTerms.Count;
        if (cntx == 0)
        {
            quadratic = new Expression(0L);
        }
        else if (cntx == 1)
        {
            quadratic = quadraticTerms[0];
        }
        else
        {
            quadratic = new Expression();
            quadratic.db = quadraticTerms;
            quadratic.dc = new System.Collections.Generic.List<Expression>(1);
            quadratic.dc.Add(new Expression(1L));
        }

        int cntac = linearTerms.Count;
        if (cntac == 0)
        {
            linear = new Expression(0L);
        }
        else if (cntac == 1)
        {
            linear = linearTerms[0];
        }
        else
        {
            linear = new Expression();
            linear.db = linearTerms;
            linear.dc = new System.Collections.Generic.List<Expression>(1);
            linear.dc.Add(new Expression(1L));
        }

        // Computed before the sign change below, so it uses the parts as found. For example
        // quadratic 1, linear -3 and constant 2 give 9 - 8 = 1.
        discriminant = linear * linear - new Expression(4L) * quadratic * constant;
        // Applied only when quadratic is a single term. Its cy.ew becomes positive, and linear and
        // constant get ka().
        if (quadratic.db == null && quadratic.cy.ew < 0L)
        {
            quadratic.cy.ew *= -1L;

            linear.ka();
            constant.ka();
        }
    }

    /// <summary>
    /// Two-way form of SplitByVariable: coefficient holds the terms whose variable entry passes
    /// cp.dd(1L), and rest holds the others. Any other entry for variable throws. Matched entries
    /// are removed from expression.
    /// </summary>
    internal static void RemoveVariable(Expression expression, char variable, out Expression coefficient, out Expression rest)
    {
        if (expression.cy.ew == 0L)
        {
            coefficient = new Expression(0L);
            rest = new Expression(0L);
            return;
        }

        int i;
        Entry entry;

        if (expression.db == null)
        {
            if (expression.cz == null)
            {
                coefficient = new Expression(0L);
                rest = expression;
                return;
            }

            for (i = 0; i < expression.cz.Count; i++)
            {
                entry = expression.cz[i];
                if (entry.co == null)
                {
                    if (entry.cn == variable)
                    {
                        if (!(entry.cp.dd(1L)))
                            throw new DomainException(variable + Strings.Lookup((-1857872498)));

                        expression.cz.RemoveAt(i);
                        if (expression.cz.Count == 0) expression.cz = null;
                        coefficient = expression;
                        rest = new Expression(0L);
                        return;
                    }
                    else if (entry.cn > variable)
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

        for (int pos = 0; pos < expression.db.Count; )
        {
            matched = false;
            if (expression.db[pos].cz != null)
            {
                List<Entry> list = expression.db[pos].cz;

                for (int m = 0; m < list.Count; m++)
                {
                    Entry item = list[m];
                    if (item.co == null)
                    {
                        if (item.cn == variable)
                        {
                            if (!(item.cp.dd(1L)))
                                throw new DomainException(variable + Strings.Lookup((-1857872455)));

                            matched = true;
                            list.RemoveAt(m);
                            break;
                        }
                        else if (item.cn > variable)
                        {
                            break;
                        }
                    }
                }

                if (list.Count == 0)
                {
                    expression.db[pos].cz = null;
                }
            }

            if (matched)
            {
                matchedTerms.Add(expression.db[pos]);
                expression.db.RemoveAt(pos);
            }
            else
            {
                pos++;
            }
        }

        int cntA = expression.db.Count;
        if (cntA == 0)
        {
            rest = new Expression(0L);
        }
        else if (cntA == 1)
        {
            rest = expression.db[0];
        }
        else
        {
            rest = new Expression();
            rest.db = expression.db;
            rest.dc = new System.Collections.Generic.List<Expression>(1);
            rest.dc.Add(new Expression(1L));
        }

        int cntx = matchedTerms.Count;
        if (cntx == 0)
        {
            coefficient = new Expression(0L);
        }
        else if (cntx == 1)
        {
            coefficient = matchedTerms[0];
        }
        else
        {
            coefficient = new Expression();
            coefficient.db = matchedTerms;
            coefficient.dc = new System.Collections.Generic.List<Expression>(1);
            coefficient.dc.Add(new Expression(1L));
        }

        // The same single-term sign rule as in SplitByVariable, here applying ka() to rest only.
        if (coefficient.db == null && coefficient.cy.ew < 0L)
        {
            coefficient.cy.ew *= -1L;
            rest.ka();
        }
    }

    /// <summary>
    /// Isolates variable and returns a 1x2 array. Column 0 holds jz() text and column 1 holds
    /// ToString() text. Operand is consumed and relation may be flipped.
    /// </summary>
    internal string[,] FormatSolution(char variable)
    {
        Operand.jy();
        string exp = Describe();
        if (Operand.cy.ew == 0L) throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);

        if (Operand.db == null)
        {
            if (Operand.cz == null)
                throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);

            foreach (Entry i in Operand.cz)
            {
                if (i.co == null)
                {
                    if (i.cn == variable)
                    {
                        // With the default relation a lone term for variable gives the variable
                        // alone in both columns.
                        if (relation == Strings.Lookup((-1857878809)))
                        {
                            return new string[1, 2] { { variable + Strings.Lookup((-1857872428)), variable + Strings.Lookup((-1857872428)) } };
                        }

                        bool clean = true;

                        bool unclean = Operand.cy.ew < 0L;

                        if (Operand.da != null)
                        {
                            foreach (Pair shred in Operand.da)
                            {
                                if (!(shred.dr.df() && shred.ds.df()))
                                {
                                    clean = false;
                                    break;
                                }
                                else if (shred.ds.cy.ew < 0L)
                                {
                                    if (unclean)
                                    {
                                        unclean = true;
                                    }
                                    else unclean = false;
                                }
                            }
                        }

                        if (Operand.cz.Count > 1)
                        {
                            clean = false;
                        }

                        // This form is used only when every Pair in da has dr and ds passing df()
                        // and cz holds no other entry. Otherwise DomainException is thrown.
                        if (clean)
                        {
                            if (unclean) FlipRelation();
                            return new string[1, 2] { { variable + relation + Strings.Lookup((-1857872367)), variable + relation + Strings.Lookup((-1857872367)) } };
                        }

                        throw new DomainException(Strings.Lookup((-1857872419)) + variable + Strings.Lookup((-1857872434)), exp);
                    }
                    else if (i.cn > variable)
                    {
                        throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);
                    }
                }
            }
            throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);
        }

        bool found, anyFound = false;
        Expression exponent = null;

        List<Expression> retTmpForInject = new List<Expression>();

        // Every occurrence of variable must carry the same cp under CompareTo, or DomainException
        // is thrown. exponent keeps the first one.
        for (int pos = 0; pos < Operand.db.Count; )
        {
            Expression term = Operand.db[pos];
            found = false;
            if (term.cz != null)
            {
                List<Entry> list = term.cz;

                for (int k = 0; k < list.Count; k++)
                {
                    if (list[k].co == null)
                    {
                        if (list[k].cn == variable)
                        {
                            if (exponent == null)
                            {
                                exponent = list[k].cp;
                            }
                            else if (exponent.CompareTo(list[k].cp) != 0)
                            {
                                throw new DomainException(Strings.Lookup((-1857872617)), exp);
                            }
                            anyFound = found = true;
                            list.RemoveAt(k);
                            break;
                        }
                        else if (list[k].cn > variable)
                        {
                            break;
                        }
                    }
                }

                if (list.Count == 0)
                {
                    term.cz = null;
                }
            }

            // Terms without variable are collected after ka(). They become the value the remaining
            // Operand divides into.
            if (!found)
            {
                term.ka();

                retTmpForInject.Add(term);
                Operand.db.RemoveAt(pos);
            }
            else
            {
                pos++;
            }
        }

        if (!anyFound) throw new DomainException(Strings.Lookup((-1857872657)) + variable, exp);
        if (Operand.db.Count == 1) Operand = Operand.db[0];

        Expression retInject;
        if (retTmpForInject.Count == 0)
        {
            retInject = new Expression(0L);
        }
        else if (retTmpForInject.Count == 1)
        {
            retInject = retTmpForInject[0];
        }
        else
        {
            retInject = new Expression();
            retInject.db = retTmpForInject;
            retInject.dc = new System.Collections.Generic.List<Expression>();
            retInject.dc.Add(new Expression(1L));
        }

        bool error = false;
        // Inequalities need Operand to pass dg(). When its cy.ew is negative the relation is
        // flipped after dh, and the default relation never flips.
        if (relation != Strings.Lookup((-1857878809)))
        {
            if (!Operand.dg())
                throw new DomainException(Strings.Lookup((-1857872419)) + variable + Strings.Lookup((-1857872434)), exp);

            if (Operand.cy.ew < 0L)
                error = true;
        }

        string denom, num;
        string[,] r = new string[1, 2];

        retInject.dh(Operand);
        if (error) FlipRelation();
        Expression number = new Expression();
        bool evenRoot = false;
        // exponent is not null here, because anyFound being true means it was set. An integer
        // exponent of 1 uses the value directly.
        if (exponent.df() && exponent.cy.ex == 1L && exponent.cy.ew == 1L)
        {
            number = retInject;
        }
        else
        {
            // An even integer exponent gives two-sided answers below.
            if (exponent.df() && exponent.cy.ex == 1L && exponent.cy.ew % 2L == 0L)
            {
                evenRoot = true;
            }
            number.dd(retInject, exponent);
        }
        denom = number.jz();
        num = number.ToString();
        // Even exponent: the default relation gives two answers, a relation starting with '<'
        // gives a bounded range, and any other relation gives two outer ranges joined by a fixed
        // text.
        if (evenRoot)
        {
            if (relation == Strings.Lookup((-1857878809)))
            {
                r[0, 0] = variable + relation + Strings.Lookup((-1857872604)) + denom;
                r[0, 1] = variable + relation + Strings.Lookup((-1857872593)) + num;
            }
            else if (relation[0] == '<')
            {
                r[0, 0] = Strings.Lookup((-1857872359)) + denom + relation + variable + relation + denom;
                r[0, 1] = Strings.Lookup((-1857872359)) + num + relation + variable + relation + num;
            }
            else
            {
                // The one-character relation pairs with one opposite and the two-character one
                // with the other.
                string opposite = (relation.Length == 1 ? Strings.Lookup((-1857872651)) : Strings.Lookup((-1857872666)));
                r[0, 0] = variable + opposite + Strings.Lookup((-1857872359)) + denom + Strings.Lookup((-1857872560)) + variable + relation + denom;
                r[0, 1] = variable + opposite + Strings.Lookup((-1857872359)) + num + Strings.Lookup((-1857872560)) + variable + relation + num;
            }
        }
        else
        {
            r[0, 0] = variable + relation + number.jz();
            r[0, 1] = variable + relation + number.ToString();
        }
        return r;
    }

    /// <summary>
    /// Formats the solution of a quadratic equation or inequality as a 1x2 array with jz() text
    /// first and ToString() text second. Operand is consumed.
    /// </summary>
    internal string[,] FormatRoots(char variable)
    {
        Expression quadratic, linear, constant, discriminant;
        this.SplitTerms(variable, out quadratic, out linear, out constant, out discriminant);
        if (discriminant.df())
        {
            // A negative discriminant is rejected here only for the default relation. Inequalities
            // reach the case checks further down.
            if (discriminant.cy.ew < 0L && relation == Strings.Lookup((-1857878809)))
                throw new DomainException(Strings.Lookup((-1857872851)), discriminant.jz());
        }

        Expression root = discriminant.dg(2L);

        linear.ka();
        quadratic.kc(2L);
        Expression plus = linear.jx();
        plus.df(root.jx());
        plus.dh(quadratic.jx());

        Expression minus = linear;
        minus.df(root.ka());
        minus.dh(quadratic);

        string[,] r = new string[1, 2];
        string plusDisplay, plusText, minusDisplay, minusText;

        plusDisplay = plus.jz();
        plusText = plus.ToString();
        minusDisplay = minus.jz();
        minusText = minus.ToString();
        r[0, 0] = variable + Strings.Lookup((-1857872524)) + plusDisplay + Strings.Lookup((-1857872514)) + variable + Strings.Lookup((-1857873261)) + minusDisplay;
        if (relation == Strings.Lookup((-1857878809)))
        {
            r[0, 1] = variable + Strings.Lookup((-1857872524)) + plusText + Strings.Lookup((-1857873275)) + variable + Strings.Lookup((-1857873261)) + minusText;
            return r;
        }

        // Inequalities need quadratic to pass df(), because its sign picks the answer form.
        if (!quadratic.df()) throw new DomainException(Strings.Lookup((-1857873265)), r[0, 0]);

        // A zero discriminant gives one root. For the default relation or a one-character relation
        // this root is the answer, and the other sign and relation cases throw.
        if (discriminant.cy.ew == 0L)
        {
            if (quadratic.cy.ew < 0L)
            {
                if (relation[0] == '>')
                    throw new DomainException(variable + Strings.Lookup((-1857873204)));
                else if (relation.Length == 1)
                {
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
        else if (discriminant.cy.ew < 0L)
        {
            // A negative discriminant never returns for an inequality. Only the message differs.
            if (quadratic.cy.ew < 0L)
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

        string num = String.Empty;
        string den = String.Empty;
        string numAlt = String.Empty;
        string denAlt = String.Empty;
        // num takes the root whose cy compares greater and den takes the other. The range texts
        // below rely on this order.
        if (plus.cy > minus.cy)
        {
            num = plusDisplay;
            denAlt = minusText;
            den = minusDisplay;
            numAlt = plusText;
        }
        else
        {
            num = minusDisplay;
            denAlt = plusText;
            den = plusDisplay;
            numAlt = minusText;
        }

        // Whether the answer is the range between the roots or the two outer ranges depends on
        // both the sign of quadratic and the relation.
        if (quadratic.cy.ew < 0L)
        {
            if (relation[0] == '>')
            {
                r[0, 0] = num + relation + variable + relation + den;
                r[0, 1] = numAlt + relation + variable + relation + denAlt;
            }
            else if (relation.Length == 1)
            {
                r[0, 0] = variable + Strings.Lookup((-1857872651)) + den + Strings.Lookup((-1857872560)) + variable + Strings.Lookup((-1857872691)) + num;
                r[0, 1] = variable + Strings.Lookup((-1857872651)) + denAlt + Strings.Lookup((-1857873275)) + variable + Strings.Lookup((-1857872691)) + numAlt;
            }
            else
            {
                r[0, 0] = variable + Strings.Lookup((-1857872666)) + den + Strings.Lookup((-1857872560)) + variable + Strings.Lookup((-1857872643)) + num;
                r[0, 1] = variable + Strings.Lookup((-1857872666)) + denAlt + Strings.Lookup((-1857873275)) + variable + Strings.Lookup((-1857872643)) + numAlt;
            }
        }
        else
        {
            if (relation[0] == '<')
            {
                r[0, 0] = den + relation + variable + relation + num;
                r[0, 1] = denAlt + relation + variable + relation + numAlt;
            }
            else if (relation.Length == 1)
            {
                r[0, 0] = variable + Strings.Lookup((-1857872651)) + den + Strings.Lookup((-1857872560)) + variable + Strings.Lookup((-1857872691)) + num;
                r[0, 1] = variable + Strings.Lookup((-1857872651)) + denAlt + Strings.Lookup((-1857873275)) + variable + Strings.Lookup((-1857872691)) + numAlt;
            }
            else
            {
                r[0, 0] = variable + Strings.Lookup((-1857872666)) + den + Strings.Lookup((-1857872560)) + variable + Strings.Lookup((-1857872643)) + num;
                r[0, 1] = variable + Strings.Lookup((-1857872666)) + denAlt + Strings.Lookup((-1857873275)) + variable + Strings.Lookup((-1857872643)) + numAlt;
            }
        }
        return r;
    }

    /// <summary>
    /// Solves two equations in variable and otherVariable. The result is 2x2: row 0 for variable
    /// and row 1 for otherVariable, with jz() text in column 0 and ToString() text in column 1.
    /// Both equations are changed.
    /// </summary>
    internal static string[,] SolveSystem(char variable, char otherVariable, Equation first, Equation second)
    {
        first.Operand.jy();
        Expression firstValue, secondValue;
        // Copied after jy() and before Take, because Take strips first's Operand. The copy is used
        // later to find variable.
        Equation copy = first.Copy();
        firstValue = first.Take(variable);
        secondValue = second.Take(variable);
        // Sets the two values of variable equal to each other, which leaves only otherVariable to
        // take.
        Equation combined = new Equation(firstValue, secondValue);
        Expression otherValue = combined.Take(otherVariable);
        // Puts otherValue into the copy through dd before taking variable from it.
        copy.Operand.dd(otherVariable, otherValue.jx());
        Expression value = copy.Take(variable);
        string[,] r = new string[2, 2];
        r[0, 0] = value.jz();
        r[1, 0] = otherValue.jz();
        r[0, 1] = value.ToString();
        r[1, 1] = otherValue.ToString();
        return r;
    }
    /// <summary>
    /// Gives a new Equation whose Operand is the jx() result of this one. relation is not set.
    /// </summary>
    private Equation Copy()
    {
        Expression operand = Operand.jx();
        return new Equation() { Operand = operand };
    }
    internal void Substitute(char variable, Expression value)
    {
        Operand.dd(variable, value);
    }
    internal string Describe()
    {
        return Operand.jz() + relation + Strings.Lookup((-1857872367));
    }
    public override string ToString()
    {
        return Operand.ToString() + relation + Strings.Lookup((-1857872367));
    }
    /// <summary>
    /// The Equation shares curve.aa, so Take or FormatSolution on it also changes the curve's
    /// expression.
    /// </summary>
    public static implicit operator Equation(Curve curve)
    {
        return new Equation() { Operand = curve.aa, relation = Strings.Lookup((-1857878809)) };
    }
}

/// <summary>
/// Integer helpers and comma-split set operations on strings.
/// </summary>
internal static class MathUtil
{
    /// <summary>
    /// Euclid's algorithm on absolute values. The result is negative only when both inputs are
    /// negative. Gcd(-12, 18) is 6 and Gcd(-12, -18) is -6. When one input is 0 the result is the
    /// other one's absolute value, and Gcd(0, 0) is 0.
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

        // Each % step makes the larger value smaller than the other, so the loop ends once one of
        // them reaches 0.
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
    /// Lcm(4, 6) = 24 / 2 = 12. Lcm(0, 0) divides by zero and throws DivideByZeroException. first *
    /// second is formed before dividing, so it can overflow long even when the result would fit.
    /// </summary>
    internal static long Lcm(long first, long second)
    {
        return (first * second) / Gcd(first, second);
    }

    /// <summary>
    /// Both lists are joined and split on ','. After sorting, duplicates sit next to each other and
    /// only the last of each run is kept.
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
        // The final element has no neighbour to compare with, so it is always appended.
        tmp += strArray[len - 1];
        if (tmp == String.Empty)
            return Strings.Lookup((-1857873107));
        return tmp;
    }

    /// <summary>
    /// Sorted-merge walk over both lists after removing duplicates. String.Compare uses the same
    /// culture order as Array.Sort, which the walk depends on. An empty intersection returns a
    /// fixed text.
    /// </summary>
    internal static string Intersect(string first, string second)
    {
        string[] arrA = first.Split(','), arrS = second.Split(',');
        int i = 0, j = 0;

        // A single-element array is already sorted, and Distinct needs at least one element.
        if (arrA.Length > 1)
        {
            Array.Sort(arrA);
            arrA = Distinct(arrA);
        }

        if (arrS.Length > 1)
        {
            Array.Sort(arrS);
            arrS = Distinct(arrS);
        }

        int c, lenA = arrA.Length;
        int lenS = arrS.Length;
        string er = null;
        while (i < lenA && j < lenS)
        {
            c = String.Compare(arrA[i], arrS[j]);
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
            if (er != null)
                er += Strings.Lookup((-1857879964)) + arrA[i];
            else
                er = arrA[i];
            i++;
            j++;
        }
        if (er == null)
            return Strings.Lookup((-1857873107));
        return er;
    }

    /// <summary>
    /// Removes second's items from first. Every item of second must be present in first, or
    /// DomainException is thrown.
    /// </summary>
    internal static string Subtract(string first, string second)
    {
        string[] arrA = first.Split(','), arrS = second.Split(',');
        int i = 0, j;
        int k = 0;

        if (arrA.Length > 1)
        {
            Array.Sort(arrA);
            arrA = Distinct(arrA);
        }
        if (arrS.Length > 1)
        {
            Array.Sort(arrS);
            arrS = Distinct(arrS);
        }

        int lenA = arrA.Length, lenS = arrS.Length;
        string er = null;
        string exception = Strings.Lookup((-1857873072));

        // After removing duplicates, second cannot be a subset if it has more items.
        if (lenS > lenA)
            throw new DomainException(Strings.Lookup((-1857873039)));
        while (i < lenS)
        {
            if (k >= lenA)
                throw new DomainException(exception);
            j = String.Compare(arrS[i], arrA[k]);
            // The current item of second sorts before the current item of first, so it is absent
            // from first.
            if (j < 0)
                throw new DomainException(exception);
            else if (j > 0)
            {
                if (er != null)
                    er += Strings.Lookup((-1857879964)) + arrA[k];
                else
                    er += arrA[k];
                k++;
            }
            else
            {
                i++;
                k++;
            }
        }
        // Items of first after second's last match are kept.
        while (k < lenA)
        {
            if (er != null)
                er += Strings.Lookup((-1857879964)) + arrA[k];
            else
                er += arrA[k];
            k++;
        }
        if (er == null)
            return Strings.Lookup((-1857873107));
        return er;
    }

    /// <summary>
    /// Expects a sorted, non-empty array, and keeps the last element of each run of equal strings.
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
    /// Any value of 1 or less, negatives included, gives 1. 20! is the largest that fits in long,
    /// and recursion depth equals value.
    /// </summary>
    internal static long Factorial(long value)
    {
        return value <= 1L ? 1L : value * Factorial(value - 1);
    }
}
/// <summary>
/// Reads texts by id from an embedded resource, decodes them and caches each one.
/// </summary>
internal static class Strings
{
    private static System.IO.BinaryReader reader;
    private static byte[] sharedKey;
    private static short keyLength;
    private static bool placeholderMode;
    private static byte[] token;
    private static bool complete;
    /// <summary>
    /// 281 is also the count at which the table counts as fully read, so both must match the number
    /// of entries in the resource.
    /// </summary>
    private static readonly Dictionary<int, string> cache = new Dictionary<int, string>(281);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    internal static string Lookup(int id)
    {
        string tmp;
        // Once every entry is cached the dictionary is no longer written, so lookups skip the
        // lock. An id missing then yields null.
        if (complete)
        {
            cache.TryGetValue(id, out tmp);
            return tmp;
        }

        lock (cache)
        {
            if (cache.TryGetValue(id, out tmp))
                return tmp;

            byte[] location;
            short i;
            // The header is read once. A nonzero first value is the length of one key shared by
            // all entries. A zero means a key length follows, where -1 means each entry stores its
            // own length.
            if (reader == null)
            {
                Assembly startAssembly = Assembly.GetExecutingAssembly();
                placeholderMode = false;
                reader = new System.IO.BinaryReader(startAssembly.GetManifestResourceStream("\u2001\u2000\u2009\u200B\u2000\u200A\u2007\u2003\u2002\u200A\u2002\u2006"));
                i = (short)(reader.ReadInt16() ^ (-2115));
                if (i == 0)
                {
                    keyLength = (short)(reader.ReadInt16() ^ (-17772));
                }
                else
                {
                    sharedKey = reader.ReadBytes(i);
                }
                Assembly tmpAssem = startAssembly;
                AssemblyName name = tmpAssem.GetName();
                // An unsigned assembly gives an empty token, which is stored as null.
                token = name.GetPublicKeyToken();
                if ((token != null) && (token.Length == 0))
                {
                    token = null;
                }
            }

            // Each id maps to its byte offset in the resource by XOR with a fixed value.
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
                if (i == 0)
                    location = null;
                else
                    location = reader.ReadBytes(i);
            }

            // The high bit of the stored length is a flag and is cleared before use.
            int len = reader.ReadInt32() ^ position ^ 116102983;
            bool encoded = (len & int.MinValue) != 0;
            if (encoded) len &= 0x7fffffff;
            byte[] data = StreamCipher.Apply(location, reader.ReadBytes(len));

            // With placeholderMode false, this layer is applied only when the assembly has a
            // public key token. token[i2 & 7] cycles through its 8 bytes.
            if ((token != null) != placeholderMode)
            {
                for (int i2 = 0; i2 < len; i2++)
                {
                    byte key = token[i2 & 7];
                    // Rotates left by 3 bits within a byte, so 0x81 becomes 0x0C.
                    key = (byte)((key << 3) | (key >> (8 - 3)));
                    data[i2] = (byte)(data[i2] ^ key);
                }
            }

            // When the flag is set each byte is one char. Otherwise the bytes are UTF-16
            // little-endian.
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

            // Interned, so repeated lookups of an id share one instance.
            tmp = string.Intern(tmp);
            cache.Add(id, tmp);

            // After the last entry the stream and key material are released and the lock-free path
            // takes over.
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
/// Decodes data in place and returns the same array. key needs at least three bytes.
/// </summary>
internal static class StreamCipher
{
    public static byte[] Apply(byte[] key, byte[] data)
    {
        byte salt = key[1];
        int length = data.Length;
        // Computed in int and truncated to a byte. With length 5 and salt 1 it is 16 ^ 8 = 24.
        byte previous = (byte)((length + 11) ^ (salt + 7));
        uint state = ((uint)key[0] | ((uint)key[2] << 8)) + ((uint)previous << 3);
        ushort bits = 0;
        byte mask;
        for (int i = 0; i < length; i++)
        {
            if ((i & 1) == 0)
            {
                // Linear congruential step. uint arithmetic wraps modulo 2^32.
                state = ((state * 214013u) + 2531011u);
                bits = (ushort)(state >> 16);
            }
            // Each step yields 16 bits: the low byte masks even positions and the high byte masks
            // the next odd one.
            mask = (byte)bits;
            bits >>= 8;
            byte current = data[i];
            data[i] = (byte)(current ^ salt ^ (previous + 3) ^ mask);
            // previous takes the input byte, not the output, so each mask depends on the byte read
            // before it.
            previous = current;
        }
        return data;
    }
}
