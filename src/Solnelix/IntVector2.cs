/*
 * Integer 2D vector stored in a hidden Vector2, with x and y properties that cast to int on read.
 * It adds arithmetic, distances, equality and the string form "(x,y)". IntVector2Converter parses
 * that form back, and IntVector2Comparer gives hashing and equality that match the struct's own.
 * The operators fill one shared static temp and return it by value.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;

namespace Solnelix{
    [Serializable]
    [System.ComponentModel.TypeConverter(typeof(IntVector2Converter))]
    [AdvancedInspectorAttribute(false)]
    public struct IntVector2{
        [SerializeField, HideInInspector]
        Vector2 position;

        public IntVector2(int _x, int _y){
            // A struct constructor must assign every field before its property setters can be
            // used, so position is zeroed first.
            position = Vector2.zero;
            x = _x;
            y = _y;
        }

        [Inspect]
        public int x{
            get{
                // Reads cast the stored float back to int; writes store the int in the float
                // field.
                return (int)position.x;
            }
            set{
                position.x = value;
            }
        }
        [Inspect]
        public int y{
            get{
                return (int)position.y;
            }
            set{
                position.y = value;
            }
        }

        // Addition.
        public static IntVector2 operator+(IntVector2 a, IntVector2 b){
            // The returned struct is a copy, so each caller gets its own value even though temp is
            // shared.
            temp.x = a.x + b.x;
            temp.y = a.y + b.y;

            return temp;
        }
        public static IntVector2 operator+(IntVector2 a, Vector2 b){
            // Vector2 components are truncated toward zero first, so (1,1) + (2.7,-0.5) gives
            // (3,1).
            temp.x = a.x + (int)b.x;
            temp.y = a.y + (int)b.y;

            return temp;
        }

        // Subtraction.
        public static IntVector2 operator-(IntVector2 a, IntVector2 b){
            temp.x = a.x - b.x;
            temp.y = a.y - b.y;

            return temp;
        }
        public static IntVector2 operator-(IntVector2 a, Vector2 b){
            temp.x = a.x - (int)b.x;
            temp.y = a.y - (int)b.y;

            return temp;
        }

        // Multiplication.
        public static IntVector2 operator*(IntVector2 a, int b){
            // Each component is multiplied, so (2,-3) * 4 gives (8,-12).
            temp.x = a.x * b;
            temp.y = a.y * b;

            return temp;
        }

        public static float Distance(IntVector2 a, IntVector2 b){
            // Euclidean distance; (0,0) to (3,4) gives sqrt(9 + 16) = 5.
            return Mathf.Sqrt(Mathf.Pow(Mathf.Abs(a.x - b.x), 2) + Mathf.Pow(Mathf.Abs(a.y - b.y), 2));
        }

        public static IntVector2 Scale(IntVector2 a, IntVector2 b){
            // Component-wise product; (2,3) scaled by (4,-1) gives (8,-3).
            return new IntVector2(a.x * b.x, a.y * b.y);
        }

        // Magnitude calculation.
        [Inspect(InspectorLevel.Debug)]
        public int sqrMagnitude{
            get{
                return (x * x) + (y * y);
            }
        }

        [Inspect(InspectorLevel.Debug)]
        public float magnitude{
            get{
                // A zero vector returns 0 directly. Otherwise the result equals
                // sqrt(sqrMagnitude), so (3,4) gives 5.
                if(sqrMagnitude != 0){
                    return Mathf.Sqrt(Mathf.Pow(x, 2) + Mathf.Pow(y, 2));
                }
                return 0;
            }
        }

        public override bool Equals(object _obj){
            // If parameter is null return false.
            if(_obj == null){
                return false;
            }

            // Unboxing has no type check, so a non-null object that is not an IntVector2 throws
            // InvalidCastException.
            IntVector2 obj = (IntVector2)_obj;
            return (x == obj.x) && (y == obj.y);
        }

        public static bool operator ==(IntVector2 _one, IntVector2 _two){
            return (_one.x == _two.x) && (_one.y == _two.y);
        }
        public static bool operator !=(IntVector2 _one, IntVector2 _two){
            return !((_one.x == _two.x) && (_one.y == _two.y));
        }

        public override int GetHashCode(){
            // XOR of the components: equal vectors hash alike, while (1,2) and (2,1) both hash to
            // 3 yet stay unequal.
            return x ^ y;
        }

        public override string ToString(){
            return "(" + x.ToString() + "," + y.ToString() + ")";
        }

        public static IntVector2 zero{
            get{
                return new IntVector2(0, 0);
            }
        }

        /// <summary>
        /// Shared scratch value; every operator overwrites both components before returning it.
        /// </summary>
        static IntVector2 temp = new IntVector2();

        public static int Manhatten(IntVector2 _one, IntVector2 _two) {
            // Grid distance as the sum of axis differences; (1,2) to (4,-2) gives 3 + 4 = 7.
            int distance = Mathf.Abs(_one.x - _two.x) + Mathf.Abs(_one.y - _two.y);
            return distance;
        }
    }

    public class IntVector2Converter : System.ComponentModel.TypeConverter {
        public override bool CanConvertFrom(System.ComponentModel.ITypeDescriptorContext context, Type sourceType){
            if(sourceType == typeof(string)){
                return true;
            }
            return false;
        }

        public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType) {
            // Conversion to other types is left to the base TypeConverter.
            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(System.ComponentModel.ITypeDescriptorContext _context, System.Globalization.CultureInfo _culture, object _value){
            if(_value.GetType() == typeof(string)){
                string str = _value as string;
                // Splitting on commas and brackets turns "(3,-4)" into "3" and "-4". Any result
                // other than two parts returns null.
                string[] split = str.Split(new string[] { ",", "(", ")" }, StringSplitOptions.RemoveEmptyEntries);
                if(split.Length == 2){
                    IntVector2 vec2 = IntVector2.zero;
                    int num;
                    // A part that fails to parse leaves that component at 0, so "(a,5)" gives
                    // (0,5).
                    bool x = int.TryParse(split[0], out num);
                    if(x){
                        vec2.x = num;
                    }
                    bool y = int.TryParse(split[1], out num);
                    if (y) {
                        vec2.y = num;
                    }
                    return vec2;
                }
            }
            return null;
        }
    }

    public class IntVector2Comparer : IEqualityComparer<IntVector2> {
        public bool Equals(IntVector2 _one, IntVector2 _two){
            return (_one.x == _two.x) && (_one.y == _two.y);
        }

        public int GetHashCode(IntVector2 _one){
            // Same XOR hash as the struct, so collections using this comparer agree with ==.
            return _one.x ^ _one.y;
        }
    }
}
