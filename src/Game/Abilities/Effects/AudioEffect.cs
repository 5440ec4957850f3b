/*
 * Plays a clip from an audio library at the position of each target in the effect's area,
 * optionally through a premade AudioSource, and can hold the ability until all clips end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Audio Effect")]
    public class AudioEffect : AbilityEffect
    {
	    [ObjectPicker(new []{ "Assets/Game/Audio/Libraries" }, .7f)]
	    [SerializeField] private AudioLibrary library;

	    [ObjectPicker(new[] { "Assets/Game/Audio/AudioPrefabs" }, .7f)]
	    [SerializeField] private AudioSource premadeAudioSource;

        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));
            
            // Without a library nothing plays, and the effect ends right after the base
            // activation.
            if (this.library == null) yield break;

            var effectTargets = AoE.Targets(User, _target.targetGO.transform);

            var createdSources = new List<AudioSource>();
            foreach (var effectTarget in effectTargets)
            {
	            if(effectTarget == null) continue;
	            
	            // Each returned source is kept so the wait below can watch it.
	            createdSources.Add(library.PlayClip(effectTarget.transform.position, this.premadeAudioSource));
            }

            if (waitForFinish)
            {
	            var allSourcesStopped = false;
	            // Polls once per frame, and a source counts as stopped when it is destroyed or no
	            // longer playing. The yield comes after the check, so the loop ends one frame
	            // after the last source stops.
	            while (!allSourcesStopped)
	            {
		            bool tempAllStopped = true;

		            foreach (var source in createdSources)
		            {
			            if(source != null && source.isPlaying)
				            tempAllStopped = false;
		            }

		            allSourcesStopped = tempAllStopped;

		            yield return null;
	            }
            }
        }

	    public override string PlainEnglish
	    {
		    get
		    {
			    if (!this.library) return $"<warning>Warning: No library selected. No audio will play!</warning>";
			    
			    var s = string.Empty;
			    var audioSourceString = !this.premadeAudioSource ? "through a newly generated AudioSource" : " through a generated " + this.premadeAudioSource.name + " ";
			    s += DefaultDelayText + ", the ability will play a clip from " + this.library.name + " " + audioSourceString + " at " +
			         AoE.PlainEnglish("and") + ".";
			    return s;
		    }
	    }
    }
}
