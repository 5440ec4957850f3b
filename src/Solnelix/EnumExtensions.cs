using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Solnelix
{
    public static class EnumExtensions
    {
        /// <summary>
        /// Builds an English list of the set flags, e.g. flags A, B and C with "and" give "A, B,
        /// and C", while two flags give "A and B". Output goes through ParseIndefiniteArticles
        /// before returning.
        /// </summary>
        public static string Format( this Enum _enum, string _conjunction, string[] _swap = null, string[] _indefinites = null, string[] _definites = null)
        {
            string returnResult = string.Empty;

            // Get array of all flags.
            var flagArray = Enum.GetValues(_enum.GetType());
            var swappedFlags = new List<string>();
            var flags = new List<string>();
            long data = Convert.ToInt64(_enum);

            // A zero-valued member is listed only when no other flag is set.
            for (int i = 0; i < flagArray.Length; i++)
            {
                var flag = flagArray.GetValue(i);
                long flagValue = Convert.ToInt64(flag);
                var flagName = flag.ToString();

                // Get a string version of the flag representation.
                if ((flagValue != 0 || data == 0) && (data & flagValue) == flagValue)
                {
                    flags.Add(flagName);

                    // Swap the flag for the swapped names (if any).
                    if (_swap != null && i < _swap.Length)
                    {
                        swappedFlags.Add(_swap[i]);
                    }
                }
            }

            for (int i = 0; i < flags.Count; i++)
            {
                var text = flags[i];

                // Make sure the ordering of the swap names lines up.
                if (_swap != null && swappedFlags.Count > i)
                {
                    text = swappedFlags[i];
                }

                // Add indefinite words and definites.
                if (i == 0 || i == flags.Count - 1)
                {
                    if (_indefinites != null && _indefinites.Contains(flags[i]))
                    {
                        text = "a " + text;
                    }
                }
                if (_definites != null && _definites.Contains(flags[i]))
                {
                    text = "the " + text;
                }

                // Add a comma to all elements up to the conjunction if there are more then two elements.
                if (i <= flags.Count - 2 && flags.Count > 2)
                {
                    text += ",";
                }

                // Add a space to the end of every element up to the conjunction.
                if (i < flags.Count - 1)
                {
                    text += " ";
                }

                // Add conjunction to end of the string.
                if (i == flags.Count - 1 && flags.Count >= 2)
                {
                    text = _conjunction + " " + text;
                }

                returnResult += text;
            }

            return returnResult.ParseIndefiniteArticles();
        }

        public static bool HasFlag(this Enum _enum, Enum _flag)
        {
            if (_enum == null) { return false; }
            // A null mask reads as having no flags, but a null flag is treated as a caller error.
            if (_flag == null) { throw new ArgumentNullException("value"); }

            _enum = EnumExtensions.ForcePositive(_enum);
            _flag = EnumExtensions.ForcePositive(_flag);

            long flagValue = Convert.ToInt64(_flag);
            // Zero skips the type check, and since (mask & 0) == 0, a zero flag is reported
            // as present on any mask.
            if (flagValue != 0 && _flag.GetType() != _enum.GetType())
            {
                throw new ArgumentException(string.Format(
                    "Enumeration type mismatch.  The flag is of type '{0}', was expecting '{1}'.",
                    _flag.GetType(), _enum.GetType()));
            }

            long mask = Convert.ToInt64(_enum);
            return (mask & flagValue) == flagValue;
        }

        /// <summary>
        /// A zero-valued member is not counted as a set flag.
        /// </summary>
        public static bool HasAnyFlag(this Enum _enum)
        {
            var flags = Enum.GetValues(_enum.GetType());
            long data = Convert.ToInt64(_enum);

            for (int i = 0; i < flags.Length; i++)
            {
                var flag = flags.GetValue(i);
                long flagValue = Convert.ToInt64(flag);

                if (flagValue != 0 && (data & flagValue) == flagValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Members are returned in Enum.GetValues order, and combined members are included when all
        /// of their bits are set.
        /// </summary>
        public static List<Enum> GetFlags(this Enum _enum)
        {
            var flags = new List<Enum>();

            // Get array of all flags.
            var flagArray = Enum.GetValues(_enum.GetType());

            long data = Convert.ToInt64(_enum);

            for (int i = 0; i < flagArray.Length; i++)
            {
                var flag = flagArray.GetValue(i);
                long flagValue = Convert.ToInt64(flag);

                // Flag is in the enum.
                if ((data & flagValue) == flagValue)
                {
                    flags.Add((Enum)flag);
                }
            }

            return flags;
        }

        public static Enum ForcePositive(Enum _value)
        {
            // Convert.ToInt32 throws an OverflowException for values outside the int range, such
            // as large long- or uint-backed enums.
            int x = Convert.ToInt32(_value);

            if (x < 0)
            {
                // For a byte-sized type this gives 8 bits and clears bit 7. Because x is an int, a
                // sign bit below bit 31 leaves x negative.
                int bitCount = Marshal.SizeOf(Enum.GetUnderlyingType(_value.GetType())) * 8;
                int signBit = bitCount - 1;

                // Clear the sign bit.
                int mask = x & ~(1 << signBit);

                return (Enum)Enum.ToObject(_value.GetType(), mask);
            }

            return _value;
        }
    }
}
