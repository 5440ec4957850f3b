// Number formatting for the math types' ToString (plain engine stand-in: real math, no engine).
using System.Globalization;

namespace UnityEngine
{
    internal static class MathFormat
    {
        private static readonly char[] nonZeroDigits = "123456789".ToCharArray();

        /// <summary>
        /// Invariant-culture text of f; a value that rounds to zero prints without a minus sign,
        /// as in Unity's runtime ("0.0", not "-0.0").
        /// </summary>
        internal static string F(float f, string format)
        {
            string s = f.ToString(format, CultureInfo.InvariantCulture);
            if (s.Length > 1 && s[0] == '-' && char.IsDigit(s[1]) && s.IndexOfAny(nonZeroDigits) < 0)
                return s.Substring(1);
            return s;
        }
    }
}
