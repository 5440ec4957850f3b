/*
 * Serializable description of one option button: its label term, optional click and hover sound
 * libraries, its click event and scripts to copy onto the button. The nested PerStateData holds
 * the look for one pointer state. Its defaults are unit scale, white border and fill, and full
 * text alpha.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class MultiOptionBoxButtonData{
    [SerializeField]
    AudioLibrary clickAudio;
    [SerializeField]
    AudioLibrary hoverAudio;

    [SerializeField]
    UnityEvent onClick;
    /// <summary>
    /// Holds a localisation term key; the button shows the term that LocaliseUtil.GetTerm returns
    /// for it.
    /// </summary>
    [SerializeField]
    string buttonText = string.Empty;

    /// <summary>
    /// The button disables each listed script and enables the component it gets back from copying
    /// it.
    /// </summary>
    [SerializeField]
    public List<MonoBehaviour> scripts = new List<MonoBehaviour>();

    public string ButtonText{
        get{
            return buttonText;
        }
    }

    public AudioLibrary ClickAudio{
        get{
            return clickAudio;
        }
    }

    public AudioLibrary HoverAudio{
        get{
            return hoverAudio;
        }
    }

    public UnityEvent OnClick{
        get{
            return onClick;
        }
    }

    [Serializable]
    public class PerStateData{
        [SerializeField]
        Vector3 scale = Vector3.one;
        [SerializeField]
        Color borderColour = Color.white;
        [SerializeField]
        Color fillColour = Color.white;
        [SerializeField]
        float textAlpha = 1f;

        public Vector3 Scale{
            get{
                return scale;
            }
        }
        public Color BorderColour{
            get{
                return borderColour;
            }
        }
        public Color FillColour{
            get{
                return fillColour;
            }
        }
        public float TextAlpha{
            get{
                return textAlpha;
            }
        }
    }
}
