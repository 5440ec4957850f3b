/*
 * Stores a serializable 2D grid as a list of columns, each column a list of nullable cells, so
 * grid[x].Get(y) reaches one cell. SetSize trims or pads every column to the same length, using
 * new empty columns and null cells, and SizeY relies on that by reading only column 0. Get returns
 * null both for empty cells and for coordinates outside the grid, and Set ignores x or y at or
 * past the current size.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Solnelix {
	[Serializable]
	public class GenericGridColumn<T> where T : class {

		[GameSave]
		public List<T> data = new List<T>();

		public void Add(T _upgrade){
			data.Add (_upgrade);
		}

		public void RemoveAt(int _index){
			data.RemoveAt(_index);
		}

		public int Count{
			get{
				return data.Count;
			}
		}

		/// <summary>
		/// Null here means either an out-of-range index or an empty cell; callers cannot tell
		/// which.
		/// </summary>
		public T Get(int _index){
			if(_index >= 0 && _index < data.Count){
				return data[_index];
			}
			return null;
		}

		/// <summary>
		/// Unlike Get, there is no range check: the list indexer throws for an index outside
		/// 0..Count-1.
		/// </summary>
		public void Set(int _index, T _upgrade){
			data[_index] = _upgrade;
		}

	}

	[Serializable]
	public class GenericGrid<T1, T2> where T1 : class
	where T2 : GenericGridColumn<T1>, new(){

		[GameSave]
		public List<T2> grid = new List<T2>();

		public T1 Get(int _x, int _y){
			// A negative y passes this check and reaches Get, which returns null for it.
			if(_x >= 0 && grid.Count > 0 && grid.Count > _x){
				if(grid[_x].Count > 0 && grid[_x].Count > _y){
					return grid[_x].Get(_y);
				}
			}
			return null;
		}

		public void Set(int _x, int _y, T1 _data){
			if(grid.Count > 0 && grid.Count > _x){
				if(grid[_x].Count > 0 && grid[_x].Count > _y){
					grid[_x].Set(_y, _data);
				}
			}
		}

		/// <summary>
		/// Example: SetSize(2, 3) on an empty grid adds two columns of three null cells; a later
		/// SetSize(1, 1) drops the last column and trims the remaining one to a single cell.
		/// </summary>
		public void SetSize(int _x, int _y){
			while(grid.Count > _x){
				grid.RemoveAt(grid.Count-1);
			}
			while(grid.Count < _x){
				grid.Add(new T2());
			}

			foreach(T2 _column in grid){
				while(_column.Count > _y){
					_column.RemoveAt(_column.Count - 1);
				}
				while(_column.Count < _y){
					_column.Add(null);
				}
			}
		}

		public int SizeX{
			get{
				return grid.Count;
			}
		}

		public int SizeY{
			get{
				if(grid.Count > 0){
					return grid[0].Count;
				}
				else{
					return 0;
				}
			}
		}

		/// <summary>
		/// Flattens column by column, skipping null cells, into a new list on each read.
		/// </summary>
		public List<T1> All{
			get{

				List<T1> _list = new List<T1>();
				foreach(T2 _column in grid){
					_list.AddRange(new List<T1>(_column.data.FindAll(x => x != null)));
				}

				return _list;
			}
		}

		public void SetAll(T1 _value){
			for(int i = 0; i<SizeX; i++){
				for(int j = 0; j<SizeY; j++){
					Set(i, j, _value);
				}
			}
		}

	}
}
