// Stand-in for SRF's SRMonoBehaviour: a MonoBehaviour that keeps its own GameObject at hand.
using UnityEngine;

namespace SRF
{
    public abstract class SRMonoBehaviour : MonoBehaviour
    {
        public GameObject CachedGameObject { get { return gameObject; } }
    }
}
