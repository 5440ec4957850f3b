/*
 * Saves and restores an Animator: the current state hash, normalized time and weight of each
 * layer, and every bool, int and float parameter by name hash. OnPostLoadFirst creates one zeroed
 * slot per layer and per parameter of each type. The GameSave getters overwrite those slots with
 * live values each time they are read, and OnPostLoad writes the stored values back when loading
 * from a slot. The getters only fill slots that already exist, so the lists capture nothing until
 * OnPostLoadFirst has sized them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

public class AnimatorSave : GameBehaviour
{
	/// <summary>
	/// Null when no Animator is found in Awake; ValidAnimator then turns every other member into a
	/// no-op.
	/// </summary>
	Animator anim;
	#region Hash and Data attributes for saving all animator data
	#region State related animator data
	/// <summary>Stores the hash of the clip that each layer is playing</summary>
	[HideInInspector, SerializeField]
	private List<Int32> stateHashes = new List<Int32>();
	/// <summary>Stores the normalizedTime of the clips to start at</summary>
	[HideInInspector, SerializeField]
	private List<float> startTimes = new List<float>();
	/// <summary>Stores the weight of the layers of the Animator</summary>
	[HideInInspector, SerializeField]
	private List<float> layerWeights = new List<float>();
	#endregion
	#region Stored Bools
	/// <summary>Stores the hashes of the bools that the animator contains (in order)</summary>
	[HideInInspector, SerializeField]
	private List<Int32> boolHashes = new List<Int32>();
	/// <summary>Stores the values of the bools that the animator contains (in order)</summary>
	[HideInInspector, SerializeField]
	private List<bool> animatorBools = new List<bool>();
	#endregion
	#region Stored Ints
	/// <summary>Stores the values of the ints that the animator contains (in order)</summary>
	[HideInInspector, SerializeField]
	private List<int> animatorInts = new List<int>();
	/// <summary>Stores the hashes of the ints that the animator contains (in order)</summary>
	[HideInInspector, SerializeField]
	private List<int> intHashes = new List<int>();
	#endregion
	#region Stored Floats
	/// <summary>Stores the values of the floats that the animator contains (in order)</summary>
	[HideInInspector, SerializeField]
	private List<float> animatorFloats = new List<float>();
	/// <summary>Stores the hashes of the floats that the animator contains (in order)</summary>
	[HideInInspector, SerializeField]
	private List<int> floatHashes = new List<int>();
	#endregion
	#endregion
	/// <summary>
	/// Initialization function
	/// </summary>
	protected override void Awake()
	{
		base.Awake ();
		// Passing true also finds an Animator on an inactive child object.
		this.anim = GetComponentInChildren<Animator>(true);
	}
	#region Setup saving lists
	/// <summary>
	/// Setups the saving lists, one entry per layer and per bool, int and float parameter of the animator.
	/// </summary>
	public override void OnPostLoadFirst()
	{
		base.OnPostLoadFirst ();
		if (!this.ValidAnimator)
			return;
		// Without a runtimeAnimatorController no slots are added, so every later loop runs zero
		// times.
		for (int i = 0; this.anim.runtimeAnimatorController != null && i < this.anim.layerCount; ++i) 
		{
			this.stateHashes.Add (0);
			this.startTimes.Add (0);
			this.layerWeights.Add (0);
		}
		for (int i = 0; this.anim.runtimeAnimatorController != null && i < this.anim.parameterCount; ++i) 
		{
			// Each parameter adds one slot to the pair that matches its type, and Trigger
			// parameters get none. For example, Bool, Float, Trigger, Bool gives two bool slots
			// and one float slot.
			if(this.anim.parameters[i].type == AnimatorControllerParameterType.Bool)
			{
				this.boolHashes.Add(0);
				this.animatorBools.Add(false);
			}
			if(this.anim.parameters[i].type == AnimatorControllerParameterType.Int)
			{
				this.intHashes.Add(0);
				this.animatorInts.Add(0);
			}
			if(this.anim.parameters[i].type == AnimatorControllerParameterType.Float)
			{
				this.floatHashes.Add(0);
				this.animatorFloats.Add(0);
			}
		}
	}
	#endregion
	#region Load the game
	/// <summary>
	/// Sets up the Animator based on the loaded data
	/// </summary>
	public override void OnPostLoad()
	{
		base.OnPostLoad ();
		if (!ValidAnimator)
			return;
		// The saved values are applied only when loading from a slot onto an active object;
		// otherwise the Animator keeps its current state.
		if (LoadLevel.LoadingFromSlot && this.anim.gameObject.activeInHierarchy) 
		{
			// The hash and value lists are parallel, so boolHashes[i] names the parameter for
			// animatorBools[i]. The value list's Count bounds the loop, so the hash list must be
			// at least as long.
			for (int i = 0; i < this.animatorBools.Count; ++i) 
			{
				this.anim.SetBool (this.boolHashes [i], this.animatorBools [i]);
			}
			for (int i = 0; i < this.animatorInts.Count; ++i) 
			{
				this.anim.SetInteger (this.intHashes [i], this.animatorInts [i]);
			}
			for (int i = 0; i < this.animatorFloats.Count; ++i) 
			{
				this.anim.SetFloat (this.floatHashes [i], this.animatorFloats [i]);
			}
			// Layer i gets its saved weight and replays its saved state at the saved normalized
			// time. For example, 0.5 resumes the state halfway through.
			for (int i = 0; i < this.layerWeights.Count; ++i) 
			{
				this.anim.SetLayerWeight (i, this.layerWeights [i]);
				this.anim.Play (this.stateHashes [i], i, this.startTimes[i]);
			}
			// This runs after the saved floats are restored, so it overrides any saved MoveSpeed
			// and the object starts without movement.
			if (this.anim.HasParam ("MoveSpeed")) 
			{
				this.anim.SetFloat ("MoveSpeed", 0);
			}
		}
	}
	#endregion
	#region Getters and Setters
	#region State getters and setters
	[GameSave]
	protected List<Int32> StateHashes 
	{
		get
		{
			// The loop stops at the smaller of the layer count and the list length, so it never
			// grows the list.
			if(this.ValidAnimator)
				for (int i = 0; i < anim.layerCount && i < this.stateHashes.Count; i++) 
				{
					this.stateHashes [i] = this.anim.GetCurrentAnimatorStateInfo (i).fullPathHash;
				}
			return this.stateHashes;
		}
		set{ this.stateHashes = value; }
	}
	[GameSave]
	protected List<float> StateTimes 
	{
		get
		{
			if(this.ValidAnimator)
				for (int i = 0; i < anim.layerCount && i < this.startTimes.Count; i++) 
				{
					this.startTimes [i] = this.anim.GetCurrentAnimatorStateInfo (i).normalizedTime;
				}
			return this.startTimes;
		}
		set{ this.startTimes = value; }
	}
	#endregion
	#region LayerWeight getters and setters
	[GameSave]
	protected List<float> LayerWeights
	{
		get 
		{
			if (ValidAnimator) 
			{
				for (int i = 0; i < this.anim.layerCount && i < this.layerWeights.Count; i++) 
				{
					this.layerWeights [i] = this.anim.GetLayerWeight (i);
				}
			}
			return this.layerWeights;
		}
		set{ this.layerWeights = value; }
	}
	#endregion
	#region Bool getters and setters
	[GameSave]
	protected List<int> BoolHashes
	{
		get 
		{
			int boolSize = 0;
			if(ValidAnimator)
				for (int i = 0; i < this.anim.parameterCount && boolSize < this.boolHashes.Count; i++) 
				{
					if (this.anim.parameters [i].type == AnimatorControllerParameterType.Bool) 
					{
						this.boolHashes [boolSize] = this.anim.parameters [i].nameHash;
						boolSize++;
					}
				}
			return this.boolHashes;
		}
		set { this.boolHashes = value; }
	}
	[GameSave]
	protected List<bool> AnimatorBools
	{
		get 
		{
			int boolSize = 0;
			if (ValidAnimator) 
			{
				for (int i = 0; i < this.anim.parameterCount && boolSize < this.animatorBools.Count; i++) 
				{
					if (this.anim.parameters [i].type == AnimatorControllerParameterType.Bool) 
					{
						// The value is read by the same name hash that BoolHashes stores, which
						// keeps the two lists aligned.
						this.animatorBools [boolSize] = this.anim.GetBool (this.anim.parameters [i].nameHash);
						boolSize++;
					}
				}
			}
			return this.animatorBools;
		}
		set { this.animatorBools = value; }
	}
	#endregion
	#region Int getters and setters
	[GameSave]
	protected List<int> IntHashes
	{
		get 
		{
			int intSize = 0;
			if(ValidAnimator)
				for (int i = 0; i < this.anim.parameterCount && intSize < this.intHashes.Count; ++i) 
				{
					if (this.anim.parameters [i].type == AnimatorControllerParameterType.Int) 
					{
						this.intHashes [intSize] = this.anim.parameters [i].nameHash;
						intSize++;
					}
				}
			return this.intHashes;
		}
		set { this.intHashes = value; }
	}
	[GameSave]
	protected List<int> AnimatorInts
	{
		get 
		{
			int intSize = 0;
			if (ValidAnimator)
				for (int i = 0; i < this.anim.parameterCount && intSize < this.animatorInts.Count; i++) 
				{
					if (this.anim.parameters [i].type == AnimatorControllerParameterType.Int) 
					{
						this.animatorInts [intSize] = this.anim.GetInteger (this.anim.parameters [i].nameHash);
						intSize++;
					}
				}
			return this.animatorInts;
		}
		set { this.animatorInts = value; }
	}
	#endregion
	#region Float getters and setters
	[GameSave]
	protected List<int> FloatHashes
	{
		get 
		{
			int floatSize = 0;
			if(ValidAnimator)
				for (int i = 0; i < this.anim.parameterCount && floatSize < this.floatHashes.Count; i++) 
				{
					if (this.anim.parameters [i].type == AnimatorControllerParameterType.Float) 
					{
						this.floatHashes [floatSize] = this.anim.parameters [i].nameHash;
						floatSize++;
					}
				}
			return this.floatHashes;
		}
		set { this.floatHashes = value; }
	}
	[GameSave]
	protected List<float> AnimatorFloats
	{
		get 
		{
			int floatSize = 0;
			if (ValidAnimator) 
			{
				for (int i = 0; i < this.anim.parameterCount && floatSize < this.animatorFloats.Count; ++i) 
				{
					if (this.anim.parameters [i].type == AnimatorControllerParameterType.Float) 
					{
						this.animatorFloats [floatSize] = this.anim.GetFloat (this.anim.parameters [i].nameHash);
						floatSize++;
					}
				}
			}
			return this.animatorFloats;
		}
		set { this.animatorFloats = value; }
	}
	#endregion
	#endregion
	#region Function for validating the animator type
	private bool ValidAnimator
	{
		// A Unity Object converts to false when it is null or destroyed, so a destroyed Animator
		// also counts as invalid.
		get{ return this.anim; }
	}
	#endregion
}
