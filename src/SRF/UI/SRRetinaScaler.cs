/*
 * Switches the sibling CanvasScaler to a fixed pixel scale on high-density screens, once at start.
 */
using SRF;
using UnityEngine;
using UnityEngine.UI;

namespace SRF.UI
{
    [RequireComponent(typeof(CanvasScaler))]
    [AddComponentMenu("SRF/UI/Retina Scaler")]
    public class SRRetinaScaler : SRMonoBehaviour
    {
        [SerializeField]
        private float _retinaScale = 2f;

        [SerializeField]
        private int _thresholdDpi = 250;

        public int ThresholdDpi
        {
            get { return _thresholdDpi; }
        }

        public float RetinaScale
        {
            get { return _retinaScale; }
        }


        void Start()
        {
            float dpi = Screen.dpi;
            // A dpi of zero or less gives nothing to compare against, so the scaler keeps its
            // configured mode.
            if (dpi <= 0)
            {
                return;
            }

            // With the defaults, 326 dpi exceeds 250, so the UI is drawn at constant pixel size
            // doubled; exactly 250 dpi leaves it unchanged.
            if (dpi > ThresholdDpi)
            {
                var scaler = GetComponent<CanvasScaler>();
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ConstantPixelSize;
                scaler.scaleFactor = RetinaScale;
            }
        }
    }
}
