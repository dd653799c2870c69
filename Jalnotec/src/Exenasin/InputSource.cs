using System.Collections.Generic;

namespace Exenasin
{
    /// <summary>
    /// A formula that the user types, such as a*b/2: each of its letters is an input.
    /// </summary>
    internal sealed class InputSource
    {
        private readonly Expression formula;
        private readonly List<char> letters = new List<char>();
        /// <summary>
        /// The letters' count.
        /// </summary>
        internal readonly int kt;
        /// <summary>
        /// The formula as typed.
        /// </summary>
        internal readonly string qp;
        /// <summary>
        /// The letters, one title per input.
        /// </summary>
        internal readonly string[] CS;
        /// <summary>
        /// The formula as shown, the result's title.
        /// </summary>
        internal readonly string PS;

        internal InputSource(string text)
        {
            formula = Expression.Parse(text);
            foreach (char c in text)
            {
                if (char.IsLetter(c) && c != 'π' && !letters.Contains(c)) letters.Add(c);
            }
            kt = letters.Count;
            qp = text;
            CS = letters.ConvertAll(c => c.ToString()).ToArray();
            PS = formula.Describe();
        }

        /// <summary>
        /// Puts the values in for the letters, in their order, and simplifies.
        /// </summary>
        internal Expression rb(Expression[] values)
        {
            Expression result = formula.Copy();
            for (int i = 0; i < kt; i++)
            {
                result.Substitute(letters[i], values[i]);
            }
            return result;
        }
    }
}
