/*
 * Turns the User's mech by driving the "MechRotation" float on the User's AnimatorController,
 * which is looked up once and then kept in aniCont. OnActivate runs the base activation, picks an
 * object to face from rotTarget, and turns toward it; with no object it turns back to angle 0. The
 * target angle is the signed angle between the User's forward and the direction to the object.
 * When the current and target angles have opposite signs and their sizes add up to more than 180,
 * the turn goes through the ±180 mark in two steps instead of sweeping back through 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Solnelix;

namespace Game.Abilities.Effects
{
	[AddComponentMenu("Ability Effect/Rotate Dickinham Mech Effect")]
	public class MechRotationEffect : AbilityEffect
	{
		public enum RotateTarget
		{ ResetToForward, FaceEnemy, FaceSound, FacePatrolPoint }
		private AnimatorController aniCont;
		public RotateTarget rotTarget = RotateTarget.ResetToForward;

		public override IEnumerator OnActivate(Target _target)
		{
			yield return StartCoroutine(base.OnActivate(_target));

			if (aniCont == null)
			{
				aniCont = User.GetComponentInChildren<AnimatorController>();
			}
			
			GameObject objToFace = GetGameObjectToFace();
			if (objToFace != null)
			{
				yield return StartCoroutine(RotateMechToFace(objToFace));
			}
			else
			{
				yield return StartCoroutine(RotateMechToFaceAngle(0));
			}
		}
		
		public IEnumerator RotateMechToFace(GameObject _objToFace)
		{
			//get the direction of the object to direction
			Vector3 vectorBetween = _objToFace.transform.position - User.transform.position;
			// Gives signed degrees in the range -180 to 180. For example, with forward (0,0,1) and
			// a direction of (-1,0,0), Vector3.Angle gives 90 and the cross product's y is -1, so
			// the result is -90.
			float angle = CalculateAngle(vectorBetween);
			yield return StartCoroutine(RotateMechToFaceAngle(angle));
		}
		
		private float CalculateAngle(Vector3 _vectorBetween)
		{
			//calculate angle
			float angle = Vector3.Angle(User.transform.forward, _vectorBetween);
			//calculate whether the angle is clockwise or counter clockwise
			float dir = Vector3.Cross(User.transform.forward, _vectorBetween).y;
			if (dir < 0)
			{
				angle = -angle;
			}
			return angle;
		}
		
		private IEnumerator RotateMechToFaceAngle(float _angle)
		{
			// If the User has no AnimatorController in its children, nothing rotates and the
			// coroutine ends at once.
			if (aniCont != null)
			{
				float startAngle = aniCont.GetFloat("MechRotation");
				if (CanRotatePast180(startAngle, _angle))
				{
					yield return StartCoroutine(RotateThrough180Mark(startAngle, _angle));
				}
				else
				{
					yield return StartCoroutine(RotationCode(_angle));
				}
			}
		}
		
		/// <summary>
		/// Sets a damped target of _angle with 180 as the damping argument, then yields one frame
		/// at a time until the parameter is approximately equal to _angle, so callers resume only
		/// once the turn has settled.
		/// </summary>
		private IEnumerator RotationCode(float _angle)
		{
			//set the float				
			aniCont.SetDampedFloat("MechRotation", _angle, 180);
			//wait while they are still rotating
			while (!Mathf.Approximately(aniCont.GetFloat("MechRotation"),_angle))
			{
				yield return null;		
			}
		}
		
		/// <summary>
		/// Returns null for ResetToForward, and also when the chosen source is missing or empty,
		/// which makes OnActivate turn back to 0.
		/// </summary>
		private GameObject GetGameObjectToFace()
		{
			switch (rotTarget)
			{
				case (RotateTarget.ResetToForward):
					return null;
				case (RotateTarget.FaceEnemy):
					if (User.Unit.CurrentAttackTarget != null)
						return (User.Unit.CurrentAttackTarget);
					break;
				case (RotateTarget.FaceSound):
					// FaceSound faces the first tile in the unit's investigate list.
					if (User.Unit.investigateTileList.Count > 0)
						return (User.Unit.investigateTileList[0].gameObject);
					break;
				case (RotateTarget.FacePatrolPoint):
					if (User.Unit.EPA != null && User.Unit.EPA.Next != null)
					{
                        return (User.Unit.EPA.Next.gameObject);
					}
					break;
				default :
					break;
			}
			return null;
		}
		
		/// <summary>
		/// Mathf.Sign returns 1 for 0, so a start angle of 0 counts as positive. For example, a
		/// start of 150 and a target of -100 have different signs and add up to 250, so the result
		/// is true; a start of 30 and a target of -40 add up to only 70, so the result is false.
		/// </summary>
		private bool CanRotatePast180(float _startAngle, float _targetAngle)
		{
			//if their signs are the same then we will go directly to the rotation code
			if (Mathf.Sign(_startAngle) == Mathf.Sign(_targetAngle))
			{
				return false;
			}
			else
			{
				if (Mathf.Abs(_startAngle) + Mathf.Abs(_targetAngle) > 180)
				{
					return true;
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// With a start of 150 and a target of -100, this turns to 180 and then sets the parameter
		/// to -180, which is the same heading. It then turns the remaining 80 degrees to -100
		/// instead of 250 degrees back through 0.
		/// </summary>
		private IEnumerator RotateThrough180Mark(float _startAngle, float _targetAngle)
		{
			float posNeg = Mathf.Sign(_startAngle);
			//we are rotating to plus or minus 180?
			float oneEighty = 180 * posNeg;
			//rotate to it
			yield return StartCoroutine(RotationCode(oneEighty));
			//set the angle manually to the posneg of the 180 we just hit
			aniCont.SetFloat("MechRotation", -oneEighty);
			yield return StartCoroutine(RotationCode(_targetAngle));
		}

		#region Plain English
		public override string PlainEnglish
		{
			get
			{
				string plainEnglish = string.Empty;
				string rotTargetDisplay= string.Empty;
				switch (rotTarget)
				{
					case RotateTarget.FaceEnemy:
						rotTargetDisplay = "their current attack target. ";
						break;
					case RotateTarget.FacePatrolPoint:
						rotTargetDisplay = "their next patrol point. ";
						break;
					case RotateTarget.FaceSound:
						rotTargetDisplay = "their current investigate tile. ";
						break;
					case RotateTarget.ResetToForward:
						rotTargetDisplay = "forward. ";
						break;
					default:
						break;
				}

				plainEnglish += this.DefaultDelayText + ", " + AoE.PlainEnglish() + " will rotate the top half of the mech to face " + rotTargetDisplay;
				return plainEnglish;
			}
		}
		#endregion
	}
}
