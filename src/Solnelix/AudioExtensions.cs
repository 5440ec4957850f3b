/*
 * Plays a clip from an AudioLibrary at a world position and scales its volume by the fog-of-war
 * state of the grid tile there: silent under blackout, half volume with an added low-pass filter
 * under shroud, and full volume when visible. The tile is looked up before playing, so
 * Grid.Instance must exist.
 */
using UnityEngine;

namespace Solnelix
{
	public static class AudioExtensions 
	{
		/// <summary>
		/// Play the random clip.
		/// </summary>
		/// <param name="audioLib"> Lib.</param>
		/// <param name="_audioPosition"> Audio position.</param>
		/// <param name="_audSource"> Aud source.</param>
		public static AudioSource PlayWithEffects(this AudioLibrary audioLib, Vector3 _audioPosition, AudioSource _audSource = null)
		{
			float _effectsAmount = 1f;
			IntVector2 _gridPosition = Grid.Instance.WorldToGridSpace(_audioPosition);
			Tile _tile = Grid.Instance.GetGridObjectsWithComponent<Tile>(_gridPosition).First();

			AudioSource src = audioLib.PlayClip(_audioPosition, _audSource);
			if(src != null)
			{
				if(audioLib.ignoreFOW == false)
				{
					if(_tile != null && _tile.TileFOW != null)
					{
						switch(_tile.TileFOW.FOWState)
						{
							case TileVisibilityState.Blackout:
								_effectsAmount = 0f;
								break;
							case TileVisibilityState.Shroud:
								_effectsAmount = .5f;
								src.gameObject.AddComponent<AudioLowPassFilter>();
								break;
							case TileVisibilityState.Visible:
								_effectsAmount = 1f;
								break;
						}
					}
				}

				// With no tile, no fog data or ignoreFOW set, the factor stays 1 and the volume is
				// unchanged.
				src.volume *= _effectsAmount;
			}
			
			return src;
		}
	}
}
