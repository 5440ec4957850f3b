// Stand-in for Digital Ruby's LightningBoltScript: a lightning bolt drawn between two objects,
// drawn nothing here; keeps the two ends.
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
    public class LightningBoltScript : MonoBehaviour
    {
        /// <summary>The object the bolt starts at.</summary>
        public GameObject StartObject;

        /// <summary>The object the bolt ends at.</summary>
        public GameObject EndObject;
    }
}
