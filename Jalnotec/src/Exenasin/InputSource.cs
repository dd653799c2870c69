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
        internal readonly int LetterCount;
        /// <summary>
        /// The formula as typed.
        /// </summary>
        internal readonly string TypedText;
        /// <summary>
        /// The letters, one title per input.
        /// </summary>
        internal readonly string[] LetterTitles;
        /// <summary>
        /// The formula as shown, the result's title.
        /// </summary>
        internal readonly string ResultTitle;

        internal InputSource(string text)
        {
            formula = Expression.Parse(text);
            foreach (char c in text)
            {
                if (char.IsLetter(c) && c != 'π' && !letters.Contains(c)) letters.Add(c);
            }
            LetterCount = letters.Count;
            TypedText = text;
            LetterTitles = letters.ConvertAll(c => c.ToString()).ToArray();
            ResultTitle = formula.Describe();
        }

        /// <summary>
        /// Puts the values in for the letters, in their order, and simplifies.
        /// </summary>
        internal Expression Evaluate(Expression[] values)
        {
            Expression result = formula.Copy();
            for (int i = 0; i < LetterCount; i++)
            {
                result.Substitute(letters[i], values[i]);
            }
            return result;
        }
    }
}
