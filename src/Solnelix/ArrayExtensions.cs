using UnityEngine;

namespace Solnelix
{
	public static class ArrayExtensions 
	{
		public static bool ContainsObject(this System.Array _array, object _obj)
		{
			int length = _array.GetLength(0);
			for(int i = 0; i < length; i++)
			{
				// Object == compares references, so boxed values such as ints never match. Only
				// index 0 upward of the first dimension is read.
				if(_array.GetValue(i) == _obj)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Calls _action on every element, in index order, like List&lt;T&gt;.ForEach.
		/// </summary>
		public static void ForEach<T>(this T[] _array, System.Action<T> _action)
		{
			for(int i = 0; i < _array.Length; i++)
			{
				_action(_array[i]);
			}
		}
	}
}
