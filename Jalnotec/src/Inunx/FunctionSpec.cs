using System;
using System.Collections.Generic;

namespace Inunx
{
    /// <summary>
    /// Called with the state of the "show decimals" switch.
    /// </summary>
    internal delegate void BoolHandler(bool value);

    internal static class Options
    {
        /// <summary>
        /// Numbers are shown by their decimal value.
        /// </summary>
        internal static bool ShowDecimals;
    }

    /// <summary>
    /// The characters that each kind of input may hold. Relations are the texts that
    /// Equation.Parse splits on.
    /// </summary>
    internal static class Operators
    {
        /// <summary>
        /// Plain numbers.
        /// </summary>
        internal static readonly string Numbers = "0123456789./";
        /// <summary>
        /// Expressions, and comma-separated set items.
        /// </summary>
        internal static readonly string Expressions = Numbers + "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZπ√+-*^()!, ";
        /// <summary>
        /// Equations, and integers.
        /// </summary>
        internal static readonly string Equations = Expressions + Strings.Lookup(-1857878809);
        /// <summary>
        /// Inequalities.
        /// </summary>
        internal static readonly string Inequalities = Expressions + Strings.Lookup(-1857872691) + Strings.Lookup(-1857872651) + Strings.Lookup(-1857872643) + Strings.Lookup(-1857872666);
        /// <summary>
        /// Points "(x,y)".
        /// </summary>
        internal static readonly string Points = Expressions;
    }

    /// <summary>
    /// Refuses an empty input, or one with a character outside its set.
    /// </summary>
    internal class ValueInputRule
    {
        private readonly string allowed;

        internal ValueInputRule(string operators)
        {
            allowed = operators;
        }

        /// <summary>
        /// Why the input is refused, or null when it passes.
        /// </summary>
        internal string Check(string input)
        {
            if (string.IsNullOrEmpty(input)) return "请填写";
            foreach (char c in input)
            {
                if (allowed.IndexOf(c) < 0) return "不能有“" + c + "”";
            }
            return null;
        }
    }

    internal sealed class TextInputRule : ValueInputRule
    {
        internal TextInputRule(string operators) : base(operators) { }
    }

    /// <summary>
    /// What a window needs to show and run any spec: its inputs, each followed by its title, then
    /// the letter fields, the hint and the result rows, each with its title.
    /// </summary>
    internal abstract class FunctionBase
    {
        internal readonly int Inputs;
        /// <summary>
        /// 0 none; 1 or 2 letter fields after the inputs; -2 the letters x and y; 3 one free-text field.
        /// </summary>
        internal readonly int Letters;
        internal readonly int Rows;
        internal readonly string Hint;
        internal readonly string[] Titles;

        protected FunctionBase(int inputs, int letters, int rows, string hint, string[] titles)
        {
            Inputs = inputs;
            Letters = letters;
            Rows = rows;
            Hint = hint;
            Titles = titles;
        }

        /// <summary>
        /// The refusal of the first input that its rule refuses, or null when all pass.
        /// </summary>
        internal string Check(string[] s)
        {
            for (int i = 0; i < Inputs; i++)
            {
                string refusal = Rule(i).Check(s[i]);
                if (refusal != null) return Titles[i] + "：" + refusal;
            }
            return null;
        }

        protected abstract ValueInputRule Rule(int input);

        /// <summary>
        /// Each result row: the text shown and the plain text.
        /// </summary>
        internal abstract string[,] Run(string[] s);
    }

    internal sealed class FunctionSpec : FunctionBase
    {
        internal ValueInputRule[] Rules;
        internal Func<string[], string[,]> Calculate;
        internal BoolHandler SwitchDecimals;

        /// <summary>
        /// titles holds one per input, then one per result row (rows + extraRows).
        /// </summary>
        internal FunctionSpec(int inputs, int letters, int rows, int extraRows, string hint, string[] titles)
            : base(inputs, letters, rows + extraRows, hint, titles)
        {
            Rules = new ValueInputRule[inputs];
        }

        /// <summary>
        /// One result row for a typed formula: its text as the hint, its letters' titles, and the
        /// result's title.
        /// </summary>
        internal FunctionSpec(int inputs, string hint, string[] inputTitles, string resultTitle)
            : this(inputs, 0, 1, 0, hint, new List<string>(inputTitles) { resultTitle }.ToArray())
        {
        }

        protected override ValueInputRule Rule(int input)
        {
            return Rules[input];
        }

        internal override string[,] Run(string[] s)
        {
            return Calculate(s);
        }
    }

    internal sealed class TextFunctionSpec : FunctionBase
    {
        internal TextInputRule[] Rules;
        internal Func<string[], string[]> Calculate;

        internal TextFunctionSpec(int inputs, int rows, string hint, string[] titles)
            : base(inputs, 0, rows, hint, titles)
        {
            Rules = new TextInputRule[inputs];
        }

        protected override ValueInputRule Rule(int input)
        {
            return Rules[input];
        }

        internal override string[,] Run(string[] s)
        {
            string[] texts = Calculate(s);
            string[,] rows = new string[texts.Length, 2];
            for (int i = 0; i < texts.Length; i++)
            {
                rows[i, 0] = rows[i, 1] = texts[i];
            }
            return rows;
        }
    }
}
