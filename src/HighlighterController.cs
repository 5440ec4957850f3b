using UnityEngine;
using Solnelix;
using System.Collections.Generic;

//
// Highlighter controller.
//
// Used to invoke glow and enable visual effects.
//
public class OverrideColour{//The lowest priority will be overwritten by higher priorities.
    public int priority;
    public Color color = Color.clear;
}

/// <summary>
/// The glow colour comes from several state flags, resolved in a fixed priority order by GlowColor.
/// </summary>
public class HighlighterController : GameBehaviour, ISelectable, IInteractable, IValidTarget {

	public bool allowHighlightInShroud;

    [SerializeField]
    bool isObjectiveGradientHighlight;
    public Gradient objectiveGradient;
    public float pulseSpeed = 3;

    public bool seeThrough = true;

    [SerializeField]
    private bool highlightTransition = true;

    public Color hoverColor = Color.red;
    public Color selectionColor = Color.red;

    public Renderer foggedRenderer;

    [HideInInspector]
    public List<OverrideColour> overrideColours = new List<OverrideColour>();

    public Color originalColor;

    //The highlighter that effects the object.
    protected HighlightingSystem.Highlighter h;

    bool isSelected;
    bool isHovered;
    bool isValidTarget;

    bool isPreviewed;

    protected bool _seeThrough = true;

	
	// Use this for initialization
    protected override void Awake () {
        base.Awake();

        //Start by assigning the colours.
        originalColor = hoverColor;
		
		//Get the highlighter component and safety.
        h = GetComponent<HighlightingSystem.Highlighter>();
        // Adds a highlighter if none is present, so h is never null after Awake.
        if (!h) {
            h = gameObject.AddComponent<HighlightingSystem.Highlighter>();
        }

        // The layer index is static and shared by every controller.
        foggedLayer = LayerMask.NameToLayer("Fogged");
       
    } //End of start.

    protected override void OnEnable()
    {
        base.OnEnable();

        _seeThrough = seeThrough;
        if (seeThrough)
        {
            h.SeeThroughOn();
        }
        else
        {
            h.SeeThroughOff();
        }
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();

		h.ReinitMaterials();

		// Registers once per load; nothing shown ever removes it from the manager.
		HighlighterControllerManager.Instance.HighlightControllers.Add(this);
    }

    // Update is called once per frame
    protected void Update () {

        //Safety to prevent issues when not required.
        if (_seeThrough != seeThrough)
        {
            _seeThrough = seeThrough;
            if (_seeThrough)
            {
                h.SeeThroughOn();
            }
            else
            {
                h.SeeThroughOff();
            }
        }

        // Objective gradients pulse, so their colour is recomputed every frame.
        if(isObjectiveGradientHighlight){
            UpdateColor();
        }
		
	} //End of update.

    public bool IsObjectiveGradientHighlight
    {
        get { return isObjectiveGradientHighlight;}
        set {
            isObjectiveGradientHighlight = value;
            UpdateColor();
        }
    }

    public virtual void OnTurnEnd() { }

    public virtual void OnHoverEnter()
    {
        isHovered = true;

        UpdateColor();
    }

    public virtual void OnHoverExit()
    {
        isHovered = false;

        UpdateColor(false);
    }

    public virtual void OnClick() { }

    public virtual void OnSelect()
    {
        isSelected = true;

        UpdateColor();
    }

    public virtual void OnDeselect()
    {
        isSelected = false;

        UpdateColor();
    }

    public void OnBecomeValidTarget(TargetConfig.EffectTargetTypes _targetTypes)
    {
        isValidTarget = true;

        UpdateColor();
    }

    public void OnEndValidTarget()
    {
        isValidTarget = false;


        UpdateColor();
    }

    /// <summary>
    /// A clear glow with _AllowImmediate false fades out instead of switching off at once.
    /// </summary>
    public void UpdateColor(bool _AllowImmediate = true)
    {

        Color glowColor = GlowColor;

        //Check to see if we should display.
        if (glowColor.a > 0)
        {
            //Turn on.
            GlowOn(glowColor);
        }
        else if (_AllowImmediate)
        {
            //Turn off.
            GlowOff();
        }
        else
        {
            FadeGlowOff();
        }
    } //End of Update Color.

    public void OnPreview()
    {
        isPreviewed = true;

        UpdateColor();
    }

    public void OnEndPreview()
    {
        isPreviewed = false;

        UpdateColor(false);
    }

    public void GlowOn()
    {
        GlowOn(GlowColor);
    }

    public void GlowOn(Color _glowColour)
    {
        h.ConstantOn(_glowColour, highlightTransition);
    }

    public void GlowOff()
    {
        h.Off();
    }

    public void FadeGlowOff()
    {
        h.ConstantOff();
    }

    public virtual void OnCommand(GameObject _gameObject) { }

    public Color GlowColor
    {
        get
        {
            //Validity safety.
            if(!AllowHighlight)
            {
                return Color.clear;
            }

            //Shroud.
            if (IsFogged)
            {
                return Color.clear;
            }

            if (isObjectiveGradientHighlight){
                return LerpGradientHighlight();
            }

            if (overrideColours.Count > 0){
                // Overrides are dimmed to 75% unless hovered. For example, a red of 1 becomes
                // 0.75; alpha is scaled too.
                return overrideColours.Highest(x => x.priority).color * (isHovered ? 1.0f : 0.75f);
            }

            //Highlight as hover when being previewed by the highlight button.
            if (isPreviewed)
            {
                return hoverColor;
            }

            //Selection.
            if (isSelected)
            {
                return selectionColor;
            }

            //Hover.
            if (isHovered)
            {
                return hoverColor;
            }

            //Valid target check.
            if (isValidTarget)
            {
                return (hoverColor * 0.75f);
            }

            //Nothing to glow.
            return Color.clear;
        }
    }

    /// <summary>
    /// An override with an already-used priority is ignored, even if its colour differs.
    /// </summary>
    public void AddOverrideColour(OverrideColour _oc){
        if(!overrideColours.Exists(x => x.priority == _oc.priority)){
            overrideColours.Add(_oc);
        }
    }

    public void RemoveOverrideColour(OverrideColour _oc){
        // Removal needs both priority and colour to match.
        overrideColours.RemoveAll(x => x.priority == _oc.priority && x.color == _oc.color);
    }

    Color LerpGradientHighlight(){

        //Create a new color using the gradient and the relation to time to make it change continuously.
        float gradientNumber = (Mathf.Sin(Time.time * pulseSpeed)+ 1) / 2;
        return objectiveGradient.Evaluate(gradientNumber);

    }

    public bool Selected{ get { return isSelected; } }
    public bool Hovered{ get { return isHovered; } }

    //Fogged Properties.
    private static int foggedLayer;
    private bool IsFogged
    {
        get {

            //Safety.
            if (!foggedRenderer)
            {
                return false;
            }

            return foggedRenderer.gameObject.layer == foggedLayer;
        }
    }
	

    //Highlight Validity.
    public bool AllowHighlight
    {

        get {

            //Don't allow when disabled.
            if (!enabled)
            {
                return false;
            }

            //Check the menu desired to be highlighted (used for in menu only only).
            if(isMenu){
				return true;
			}

            //Find all grid objects parented by this object.
			List<GridObject> gridObjects = GetComponentsInParent<GridObject>().ToList();
            // Looks for grid objects in parents first and only falls back to children when none
            // are found.
            if (gridObjects.Count == 0)
            {
                gridObjects = GetComponentsInChildren<GridObject>().ToList();
            }

            //Check to see if there are not occupied tiles.
            if(gridObjects.Count == 0 || !gridObjects.Exists( x => x.tile))
            {
                return false;
            }

            //Check cutscene and enemy turn.
			if (CutsceneManager.Instance.Current == null && TurnManager.Instance.CurrentTurn != TurnManager.TurnType.Alien)
            {
                return false;
            }

            //Check if it's in blackout.
            if (gridObjects.Exists(x => x.tile && x.tile.TileFOW.FOWState == TileVisibilityState.Blackout))
            {
                return false;
            }

            //Check shroud settings.
            if (gridObjects.Exists(x => x.tile && x.tile.TileFOW.FOWState == TileVisibilityState.Shroud) && !allowHighlightInShroud)
            {
                return false;
            }

            return true;
        }
    }

    public bool isMenu = false;

    private void SetObjectiveHighlightTrue(){
        IsObjectiveGradientHighlight = true;
    }

    private void SetObjectiveHighlightFalse(){
        IsObjectiveGradientHighlight = false;
    }

}//End of HighlighterController class.
