using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spawns the lifeform stats bar above the entity and sets its transparency by faction.
/// </summary>
/// 

/// ****This script is to be attached to the GameObject that is  in charge of tracking health****

public class DisplayLifeformStatsBar : MonoBehaviour
{
    /// <summary>
    /// The value this field has at Start is kept in originalBackgroundCounter.
    /// </summary>
    public int expandBackgroundCounter;
    private Transform originalParent;

    public Text healthCounterText, armourCounterText, attackCounterText;

    private Entity entity;
    private GameObject lifeformStatsBar;

    private const string infinity = "∞";
    private int originalBackgroundCounter;

    /// If your top bar is jammed by GUI or is too far from you, change these values
    public Vector3 statBarOffset = new Vector3(-16, 7, 0);

    void Start()
    {
        originalBackgroundCounter = expandBackgroundCounter;

        // The bar goes under the first LifeformUIParentWorldCanvas found on this object or its
        // active children. Without one, it sits directly on this object.
        if (gameObject.GetComponentInChildren<LifeformUIParentWorldCanvas>())
            originalParent = gameObject.GetComponentInChildren<LifeformUIParentWorldCanvas>().transform;
        else
            originalParent = gameObject.transform;

        // With no Entity on this object or a parent, no bar is created.
        entity = gameObject.GetComponentInParent<Entity>();

        CreateNewEntityHealthBar();
    }

    /// <summary>
    /// Instantiates a new stats bar for the entity
    /// </summary>
    void CreateNewEntityHealthBar()
    {
        if (entity != null)
        {
            // The prefab must sit in a Resources folder under exactly this name.
            lifeformStatsBar = (GameObject)Instantiate(Resources.Load("LifeformStatsBar"));
            // SetParent keeps the world transform, so the local rotation, scale and position are
            // set again after it.
            lifeformStatsBar.transform.SetParent(originalParent);
            lifeformStatsBar.transform.localRotation = Quaternion.identity;
            lifeformStatsBar.transform.localScale = Vector3.one;
            lifeformStatsBar.transform.localPosition = new Vector3(statBarOffset.x, statBarOffset.y, statBarOffset.z);

            // Alien units show fully opaque, all other factions at half alpha.
            if (entity.Faction == Faction.Alien)
            {
                SetAlpha(1);
            }
            else
            {
                SetAlpha(0.5f);
            }
        }
    }

    /// <summary>
    /// Changes every active Transform under originalParent, including the parent itself, not just
    /// the stats bar.
    /// </summary>
    public void SetAlpha(float _alpha)
    {
        if (originalParent != null)
        {
            Transform[] ts = originalParent.GetComponentsInChildren<Transform>();
            foreach (Transform t in ts)
            {
                SetTextureAlpha(_alpha, t.gameObject);
            }
        }
    }

    /// <summary>
    /// Changes the alpha values of the Image and Text on the given game object.
    /// </summary>
    /// <param name="_a">The alpha of the target object.</param>
    /// <param name="_gameObject">The instance of the target object.</param>
    void SetTextureAlpha(float _a, GameObject _gameObject)
    {
        // Only Image and legacy Text are changed. TextMeshPro and other graphics keep their alpha.
        if (_gameObject.GetComponent<Image>() != null)
        {
            Color c = _gameObject.GetComponent<Image>().color;
            c.a = _a;
            _gameObject.GetComponent<Image>().color = c;
        }

        if (_gameObject.GetComponent<Text>() != null)
        {
            Color c = _gameObject.GetComponent<Text>().color;
            c.a = _a;
            _gameObject.GetComponent<Text>().color = c;
        }
    }
}
