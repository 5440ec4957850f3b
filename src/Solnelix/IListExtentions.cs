/*
 * In-place helpers for lists and dictionaries: null-returning access, random picks, shuffling,
 * searching, reordering, replacing, deduplication, sorting by a key, and summing. Several build on
 * one another: Rand reads through GetSafe, Shuffle uses Swap, Lowest negates scores and calls
 * Highest, and the one-argument RemoveDuplicates calls the predicate version with null. Most
 * methods change the caller's list directly rather than returning a copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random=UnityEngine.Random;

namespace Solnelix
{
    public static class IListExtentions
    {
        /// <summary>
        /// An empty list gives default(T) instead of throwing; for value types that cannot be told
        /// apart from a stored default value. Last behaves the same way.
        /// </summary>
        public static T First<T>( this IList<T> _list)
        {
            if (_list.Count > 0)
            {
                return _list[0];
            }

            return default(T);
        }

        public static T Last<T>( this IList<T> _list)
        {
            if(_list.Count > 0)
            {
                return _list[_list.Count - 1];
            }

            return default(T);
        }

        public static void Shuffle<T>(this IList<T> _list)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                // Each index swaps with a random index from itself to the end of the list. Unity's
                // int Random.Range excludes its upper bound, so the index stays in range.
                _list.Swap(i, Random.Range(i, _list.Count));
            }
        }

        public static void Swap<T>( this IList<T> _list, int _one, int _two)
        {
            T temp = _list[_one];
            _list[_one] = _list[_two];
            _list[_two] = temp;
        }

        public static List<T> ToList<T>( this T[] _array)
        {
            return new List<T>(_array);
        }

        public static T Rand<T>(this List<T> _list) where T : class
        {
            // Unity's int Random.Range(0, Count) picks 0 to Count-1; on an empty list Range(0, 0)
            // returns 0, and GetSafe then returns null.
            return _list.GetSafe<T>(Random.Range(0, _list.Count), false);
        }

        public static void Filter<T>(this List<T> _list, Predicate<T> _filter) where T : class
        {
            if(_filter == null)
            {
                return;
            }

            // Elements the predicate accepts are kept and the rest removed; a null filter leaves
            // the list unchanged.
            _list.RemoveAll( (T _obj) => { return _filter(_obj) == false; } );
        }

        public static int IndexOf<T>( this List<T> _list, Predicate<T> _match)
        {
            for (int i = 0; i < _list.Count; i++)
            {
                if(_match(_list[i]) == true)
                {
                    return i;
                }
            }

            return -1;
        }

        public static T GetSafe<T>(this List<T> _list, int _index, bool _loop = false) where T : class
        {
            // Wrapping is not modulo: any negative index becomes the last index and any index at
            // or past Count becomes 0. With Count 3, -1 and -5 both give 2, and 7 gives 0.
            if (_loop == true)
            {
                if (_index < 0)
                {
                    _index = _list.Count - 1;
                }
                else if (_index >= _list.Count)
                {
                    _index = 0;
                }
            }

            if (_index >= 0 && _list.Count > _index)
            {
                return _list[_index];
            }

            return null;
        }

        public static Type GetElementType<T>( List<T> someList)
        {
            return typeof(T);
        }

        /// <summary>
        /// With _allowReplace false an existing key keeps its old value; with true the new value
        /// overwrites it.
        /// </summary>
        public static void AddIfNew<T1,T2>( this Dictionary<T1,T2> _dict, T1 _key, T2 _value, bool _allowReplace = true)
        {
            if(!_dict.ContainsKey(_key))
            {
                _dict.Add(_key, _value);
            }
            else
            {
                if(_allowReplace == true)
                {
                    _dict[_key] = _value;
                }
            }
        }

        /// <summary>
        /// The factory is called only when a value is actually stored, so an existing key with
        /// _allowReplace false never invokes it.
        /// </summary>
        public static void AddIfNew<T1, T2>(this Dictionary<T1, T2> _dict, T1 _key, Func<T2> _value, bool _allowReplace = true)
        {
            if (!_dict.ContainsKey(_key))
            {
                _dict.Add(_key, _value());
            }
            else
            {
                if (_allowReplace == true)
                {
                    _dict[_key] = _value();
                }
            }
        }

        public static bool Replace<T>( this List<T> _list, T _search, T _replace)
        {
            bool replaced = false;
            int index = 0;

            // Each search starts past the last replacement, so replacing with an equal value
            // cannot loop forever. For [a, b, a] searching a: index 0 is replaced, the search from
            // 1 finds 2, then index 3 ends the loop and true is returned.
            do
            {
                index = _list.IndexOf(_search, index);
                if (index >= 0)
                {
                    _list[index] = _replace;
                    replaced = true;
                    index++;
                }
            }
            while (index >= 0 && index < _list.Count);

            return replaced;
        }

        public static void MoveTo<T>( this List<T> _list, int _from, int _to)
        {
            // The _from == _to test runs before _to is clamped, so MoveTo(3, 10) on four elements
            // clamps _to to 3 and removes and reinserts the same element. MoveTo(0, 2) on [A, B,
            // C, D] gives [B, C, A, D]. An out-of-range _from leaves the list unchanged.
            if (_from != _to)
            {
                if(_to < 0)
                {
                    _to = 0;
                }

                if(_to >= _list.Count)
                {
                    _to = (_list.Count - 1);
                }

                if (_to >= 0 && _to < _list.Count &&
                    _from >= 0 && _from < _list.Count)
                {
                    T remove = _list[_from];
                    _list.RemoveAt(_from);

                    // Inserting at _to after the removal leaves the element at index _to in the final
                    // list, in either direction.
                    _list.Insert(_to, remove);
                }
            }
        }

        /// <summary>
        /// Not an extension method; Contains uses the default equality, so an element already
        /// present by that equality is skipped.
        /// </summary>
        public static void AddIfNew<T>(List<T> _this, T _element)
        {
            if (!_this.Contains(_element))
            {
                _this.Add(_element);
            }
        }

        public static void SortByOrder<T>(this List<T> _list, Func<T, int> _orderBy )
        {
            _list.Sort( (T x, T y) => {
                // The key difference is clamped to -1, 0 or 1: keys 5 and 2 give 3, which becomes
                // 1. List.Sort is not stable, so equal keys may change order.
                return Mathf.Clamp(_orderBy(x) - _orderBy(y), -1, 1);
            } );
        }

        public static void SortByOrder<T>(this List<T> _list, Func<T, float> _orderBy)
        {
            _list.Sort((T x, T y) => {
                var result = _orderBy(x) - _orderBy(y);
                if(result > 0)
                {
                    return 1;
                }
                else if(result < 0)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            });
        }

        public static int Total<T>( this List<T> _this, T _element)
        {
            int total = 0;
            for (int i = 0; i < _this.Count; i++) {
                // Counts matches by calling Equals on each list element against _element.
                if(_this[i].Equals(_element) == true)
                {
                    total++;
                }
            }
            return total;
        }

        // Find the element with the highest score from _evaluator.
        public static T Highest<T>( this List<T> _this, Func<T, float> _evaluator)
        {            
            float value = float.MinValue;
            T best = default(T);
            
            foreach (var e in _this)
            {
                float eval = _evaluator(e);

                // The strict comparison keeps the earliest of tied elements. An empty list returns
                // default(T), and an element is chosen only if its score is above float.MinValue.
                if (eval > value)
                {
                    value = eval;
                    best = e;
                }
            }
            return best;
        }

        // Find the element with the lowest score from _evaluator.
        public static T Lowest<T>( this List<T> _this, Func<T, float> _evaluator)
        {
            // Negating each score turns the smallest into the largest, so ties again resolve to
            // the earliest element.
            return Highest(_this, (T x) => { return -_evaluator(x); } );
        }

        public static void RemoveDuplicates<T>(this List<T> _this)
        {
            _this.RemoveDuplicates(null);
        }

        public static void RemoveDuplicates<T>(this List<T> _this, Predicate<T> _condition)
        {
            HashSet<T> set = new HashSet<T>();

            // The first occurrence of each value is always kept; a later duplicate is removed only
            // when _condition is null or returns true for it. With a null condition [a, b, a, a]
            // becomes [a, b]. Adding a kept duplicate to the set changes nothing.
            for (int i = 0; i < _this.Count; i++)
            {
                if (set.Contains(_this[i]))
                {
                    if(_condition == null || _condition.Invoke(_this[i]) == true)
                    {
                        _this.RemoveAt(i);
                        i--;
                        continue;
                    }
                }

                set.Add(_this[i]);
            }
        }

        public static int SumInt<T>(this List<T> _this, Func<T,int> _getInt)
        {
            // A null list or null selector yields 0 rather than throwing; Sum below follows the
            // same rule.
            if(_this == null || _getInt == null)
            {
                return 0;
            }

            int total = 0;
            _this.ForEach(x => {
                total += _getInt(x);
            });
            return total;
        }

        public static float Sum<T>(this List<T> _this, Func<T, float> _getFloat)
        {
            if (_this == null || _getFloat == null)
            {
                return 0;
            }

            float total = 0;
            _this.ForEach(x => {
                total += _getFloat(x);
            });
            return total;
        }
    }
}
