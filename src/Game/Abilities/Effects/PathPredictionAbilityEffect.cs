/*
 * Shows predicted movement while a pick target is being chosen. Each change of pick target works
 * out the path the User would take to attack that entity with its main attack. PathPrediction is
 * then asked to show movement to the path's last node. A null target or the end of target picking
 * hides the prediction. The last computed path is kept and exposed through Path.
 */
using UnityEngine;
using System.Collections;
using Solnelix;
using System.Collections.Generic;
using Game.Actions;

namespace Game.Abilities.Effects
{
	[AddComponentMenu("Ability Effect/Path Predicition Effect")]
	public class PathPredictionAbilityEffect : AbilityEffect
    {
        List<PathNode> path = new List<PathNode>();

        public override IEnumerator OnActivate(Target _target)
		{
			// Hands back the base coroutine unchanged, so activation adds nothing of its own.
			return base.OnActivate(_target);
		}

        public override void OnChangePickTarget(GameObject _target)
        {
            base.OnChangePickTarget(_target);

            if (_target == null)
            {
                PathPrediction.HidePath();
                return;
            }


            //figure out the path the unit would take to attack the target... and then predict the movement
            Entity target = _target.GetComponent<Entity>();
            path = Attack.PathToAttack(User, target, User.MainAttack);                 
            // A null path, or a path of a single node, asks for no new prediction and leaves any
            // prediction already showing as it is.
            if(path != null && path.Count > 1)
            {
                PathPrediction.Instance.PredictPath(User, path.Last());
            }
            
        }

        public override void OnEndPickTargets()
        {
            
            base.OnEndPickTargets();
            PathPrediction.HidePath();           
        }

		#region Plain English
		public override string PlainEnglish 
		{
			get
			{
				string plainEnglish = string.Empty;
				plainEnglish += "When an ability with this effect is activated, and it requires a pick target, this effect will predict a path between the User and the " + AoE.AoEOrigin.ToString()+".";
				return plainEnglish;
			}
		}
		#endregion

        public List<PathNode> Path
        {
            get
            {
                return path;
            }
        }       
	}
}
