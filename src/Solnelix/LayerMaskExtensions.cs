/*
 * Extension methods that treat a LayerMask as a set of layer bits. Each one turns a layer name
 * into its index with NameToLayer, then sets, clears, flips or tests that one bit.
 */
using UnityEngine;

namespace Solnelix
{
	public static class LayerMaskExtensions
	{
        /// <summary>
        /// LayerMask is a struct, so each method returns a new mask and the caller must assign it,
        /// as in mask = mask.Show(name).
        /// </summary>
        public static LayerMask Show( this LayerMask _mask, string _layerName )
        {
            _mask = _mask | ( 1<<LayerMask.NameToLayer( _layerName ) );
            return _mask;
        }

        public static LayerMask Hide( this LayerMask _mask, string _layerName )
        {
            _mask = _mask & ~( 1<<LayerMask.NameToLayer( _layerName ) );
            return _mask;
        }
        
        public static LayerMask Toggle( this LayerMask _mask, string _layerName )
        {
            _mask = _mask ^ ( 1<<LayerMask.NameToLayer( _layerName ) );
            return _mask;
        }

        /// <summary>
        /// True only when the named layer's bit is set in the mask.
        /// </summary>
        public static bool GetLayer( this LayerMask _mask, string _layerName )
        {
            _mask = _mask & ( 1<<LayerMask.NameToLayer( _layerName ) );
            return (int)_mask != 0;
        }
    }
}
