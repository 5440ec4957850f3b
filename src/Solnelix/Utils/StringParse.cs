/*
 * Extension methods turn strings into bools, numbers, enums, Unity vectors and quaternions.
 * ToObject picks among them by target type and falls back to a TypeConverter. The number and bool
 * parsers return the type's default instead of throwing. The vector parsers build on ToFloat and
 * fill missing components with zero. Two trimming helpers strip a repeated character from either
 * end.
 */
using System;
using System.ComponentModel;
using UnityEngine;

namespace Solnelix.Utils
{
    public static class StringParse
    {
        public static Enum ToEnum(this string _data, Type _enumType)
        {
            // Matching ignores case, and Enum.Parse throws on a name that fits no member.
            return (Enum)Enum.Parse(_enumType, _data, true);
        }

        public static bool ToBool(this string _data)
        {
            bool value = false;
            bool.TryParse(_data, out value);
            return value;
        }

        public static int ToInt(this string _data)
        {
            int value = 0;
            int.TryParse(_data, out value);
            return value;
        }

        public static float ToFloat(this string _data)
        {
            // Parsing uses the current culture, so the decimal separator follows it, and a failure
            // yields 0.
            float value = 0f;
            float.TryParse(_data, out value);
            return value;
        }

        public static Vector2 ToVector2(this string _data, char[] _sep)
        {
            // Empty entries are dropped, so "1,,2" split on ',' gives x 1 and y 2. Components
            // beyond the vector's size are ignored.
            string[] dataSplit = _data.Split(_sep, StringSplitOptions.RemoveEmptyEntries);

            Vector2 result = Vector2.zero;
            if (dataSplit.Length > 0)
                result.x = dataSplit[0].ToFloat();
            if (dataSplit.Length > 1)
                result.y = dataSplit[1].ToFloat();
            return result;
        }

        public static Vector3 ToVector3(this string _data, char[] _sep)
        {
            string[] dataSplit = _data.Split(_sep, StringSplitOptions.RemoveEmptyEntries);

            Vector3 result = Vector3.zero;
            if (dataSplit.Length > 0)
                result.x = dataSplit[0].ToFloat();
            if (dataSplit.Length > 1)
                result.y = dataSplit[1].ToFloat();
            if (dataSplit.Length > 2)
                result.z = dataSplit[2].ToFloat();
            return result;
        }

        public static Vector4 ToVector4(this string _data, char[] _sep)
        {
            string[] dataSplit = _data.Split(_sep, StringSplitOptions.RemoveEmptyEntries);

            Vector4 result = Vector4.zero;
            if (dataSplit.Length > 0)
                result.x = dataSplit[0].ToFloat();
            if (dataSplit.Length > 1)
                result.y = dataSplit[1].ToFloat();
            if (dataSplit.Length > 2)
                result.z = dataSplit[2].ToFloat();
            if (dataSplit.Length > 3)
                result.w = dataSplit[3].ToFloat();
            return result;
        }

        public static Quaternion ToQuaternion(this string _data, char[] _sep)
        {
            var v4 = _data.ToVector4(_sep);
            // All four components are overwritten, so an empty string gives (0,0,0,0) rather than
            // identity. The values are not normalized.
            Quaternion q = Quaternion.identity;
            q.x = v4.x;
            q.y = v4.y;
            q.z = v4.z;
            q.w = v4.w;
            return q;
        }

        /// <summary>
        /// Checks run in this order: null type, then bool, int and float, then the Unity vector and
        /// quaternion types, then enums, then any TypeConverter that accepts strings. _sep is used
        /// only by the vector and quaternion branches. A type with no string converter returns
        /// null.
        /// </summary>
        public static object ToObject(this string _data, char[] _sep, Type _type)
        {
            if (_type == null)
                return null;

            // Primative types
            if (_type == typeof(bool))
            {
                return _data.ToBool();
            }
            else if (_type == typeof(int))
            {
                return _data.ToInt();
            }
            else if (_type == typeof(float))
            {
                return _data.ToFloat();
            }

            // Unity types
            if (_type == typeof(Vector2))
            {
                return _data.ToVector2(_sep);
            }
            else if (_type == typeof(Vector3))
            {
                return _data.ToVector3(_sep);
            }
            else if (_type == typeof(Vector4))
            {
                return _data.ToVector4(_sep);
            }
            else if (_type == typeof(Quaternion))
            {
                return _data.ToQuaternion(_sep);
            }

            // Generic types
            else if (_type.IsEnum)
            {
                return _data.ToEnum(_type);
            }

            TypeConverter tc = TypeDescriptor.GetConverter(_type);
            if (tc.CanConvertFrom(typeof(string)))
            {
                // The converter may throw on text it cannot parse.
                return tc.ConvertFromString(_data);
            }
            return null;
        }

        /// <summary>
        /// Removes all instances of packaged characters in the beginning of the string.
        /// Will not end until a character is found that is not included in the string.
        /// </summary>
        public static string RemoveLeading(this string _data, char _leading)
        {
            // Counts matching characters from the start, so "000123" with '0' gives "123". A
            // string made only of that character gives an empty string.
            int charCount = 0;
            for (; charCount < _data.Length; charCount++)
            {
                if (_data[charCount] != _leading)
                {
                    break;
                }
            }

            return _data.Substring(charCount);
        }

        /// <summary>
        /// Removes all instances of packaged characters at the end of the string.
        /// Will not end until a character is found that is not included in the string.
        /// </summary>
        public static string RemoveEnding(this string _data, char _leading)
        {
            // Walks back from the last index to the first non-matching character, so "1.500" with
            // '0' becomes "1.5". If every character matches, the index reaches -1 and an empty
            // string is returned, as it is for empty input.
            int charCount = _data.Length - 1;
            for (; charCount >= 0 && _data.Length > charCount; charCount--)
            {
                if (_data[charCount] != _leading)
                {
                    break;
                }
            }

            if (charCount >= 0 && charCount < _data.Length)
            {
                return _data.Substring(0, charCount + 1);
            }

            return string.Empty;
        }
    }
}
