/*
 * Scene component that holds references to shared prefabs and exposes them through a static
 * Instance.
 */
using UnityEngine;

namespace Game
{
    /// <summary>
    /// Global storage container used to acceess default prefabs 
    /// </summary>
    public class DefaultPrefabs : MonoBehaviour
    {
        public GameObject unitWorldspaceCanvas = null;

        public GameObject hidingUI = null;

        public GameObject visionCone = null;

        public GameObject floatyText = null;

        public GameObject speechBubble = null;

        public GameObject groupAttackTile = null;
        public GameObject overwatchTile = null;

        public InvestigateTileController investigateController = null;

        private static DefaultPrefabs instance = null;

        private void Awake()
        {
            // Instance is null until an instance wakes, and a later DefaultPrefabs that wakes
            // replaces it.
            instance = this;
        }

        public static DefaultPrefabs Instance
        {
            get { return instance; }
        }
    }
}
