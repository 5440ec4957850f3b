/*
 * MecanimAction holds one serialized animator instruction: a parameter type and name, a value
 * field for each type, a trigger reset time, and the state, layer and cross-fade time used for a
 * direct state change. PlayAnimationEffect applies that instruction to each AoE target whose
 * Entity has an animation controller. For each such target it can pan the camera to the User, sets
 * the parameter, can wait for the animation to end, and then ends the camera tracking. Because the
 * waits happen inside the loop, the targets are animated one after another, not all at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Solnelix;

namespace Game.Abilities.Effects
{
	[System.Serializable]
	public class MecanimAction
	{
		public MecanimActionType parameterType;
		public string parameterName = string.Empty;
		public int intValue = 0;
		public float floatValue = 0;
		public bool boolValue = false;
		public float floatSmooth = float.PositiveInfinity;

		/// <summary>
		/// Passed with the trigger name to SetTrigger; it is only read for Trigger actions.
		/// </summary>
		public float triggerResetTime = float.PositiveInfinity;

		/// <summary>
		/// stateName, layerName and crossFadeDuration are only read for State actions, where
		/// layerName is turned into a layer index.
		/// </summary>
		public string stateName = string.Empty;
		public string layerName = string.Empty;
		public float crossFadeDuration = 1;
	}

	[AddComponentMenu("Ability Effect/Play Animation Effect")]
	public class PlayAnimationEffect : AbilityEffect
	{
		[UnityEngine.SerializeField, ShowAsParent(false)]
		private MecanimAction mecanimAction = new MecanimAction();
		[UnityEngine.SerializeField]
		private bool waitForAnimationEnd = true;

		public override IEnumerator OnActivate(Target _target)
		{
			yield return StartCoroutine(base.OnActivate(_target));

			if (_target.targetGO == null)
			{
				yield break;
			}

			List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);
			foreach (GameObject effectTarget in effectTargets)
			{
				Entity entity = effectTarget.GetComponent<Entity>();
				if (entity != null && entity.AniController != null)
				{
					TrackTarget track = null;
					if (CameraPanEnabled)
					{
						// Tracking follows the User, not the target, and nothing is set until the
						// pan has finished.
						track = BeginTracking(User.transform);
						while (IsPanning(track))
						{
							yield return null;
						}
					}
					 
					// Only the value field that matches parameterType is read; the other fields
					// are ignored.
					switch (mecanimAction.parameterType)
					{
						case (MecanimActionType.Trigger):
							entity.AniController.SetTrigger(mecanimAction.parameterName, mecanimAction.triggerResetTime);
							break;
						case (MecanimActionType.Float):
							entity.AniController.SetDampedFloat(mecanimAction.parameterName, mecanimAction.floatValue, mecanimAction.floatSmooth);
							break;
						case (MecanimActionType.Int):
							entity.AniController.SetInt(mecanimAction.parameterName, mecanimAction.intValue);
							break;
						case (MecanimActionType.Bool):
							entity.AniController.SetBool(mecanimAction.parameterName, mecanimAction.boolValue);
							break;
						case (MecanimActionType.State):
							entity.AniController.SetState(mecanimAction.stateName, entity.AniController.GetLayerIndex(mecanimAction.layerName), mecanimAction.crossFadeDuration);
							break;
					}

					if (waitForAnimationEnd)
					{
						yield return StartCoroutine(entity.AniController.WaitForAniEnd());
					}

					// Tracking ends only after any wait for the animation, so the camera stays on
					// the User for the whole clip.
					if (track != null)
					{
						EndTracking(track);
					}
				}
			}
		}

		/// <summary>
		/// Returns true; the camera pan is started and ended inside OnActivate.
		/// </summary>
		public override bool HasManualCameraPan
		{
            get
            {
                return true;
            }
        }

        #region Plain English
        public override string PlainEnglish
		{
			get
			{
				string plainEnglish = string.Empty;

				string suffix = "tile";
				if (AoE.Radius != 1)
					suffix += "s";

				// For State actions the text names the state, not a parameter.
				string parameterName = mecanimAction.parameterType == MecanimActionType.State ? mecanimAction.stateName : mecanimAction.parameterName;

				plainEnglish += this.DefaultDelayText + ", the ability sets the \"" + parameterName + "\" " + mecanimAction.parameterType.ToString().ToLower() + " in mecanim for " + AoE.PlainEnglish();
				
				if (!AoE.TargetConfig.targettypes.HasAnyFlag())
				{
					plainEnglish += "  <warning>Warning: You have not selected any target types to play animations for.  It won't play animations for anything!</warning>";
				}
				return plainEnglish;
			}
        }
        #endregion

    }
}
