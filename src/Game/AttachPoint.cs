/*
 * Exposes an inspector-set attach point position as a read-only property.
 */
using UnityEngine;

namespace Game{
	public class AttachPoint : MonoBehaviour {

		[SerializeField]
		private AttachPointPosition pointPosition;
		public AttachPointPosition PointPosition {
			get{ 
				return pointPosition;
			}
		}
	}
}
