/*
 * Receives animation events fired by clips on this object and routes each one to a handler. Most
 * handlers call into the Cutscene found on this object or a parent during Awake. The rest call
 * singleton managers for the camera, music, sound effects and roof. Handlers that take an
 * AnimationEvent read several of its fields, so one event can carry an object, a string, an int
 * and a float together.
 */
using UnityEngine;

/// <summary>
/// Directly attached to animation clip animations. Each method name should correspond to a registered event in an
/// animation or tied to direct animation settings. As an example visibility can be toggled using renderers if those renderers
/// are added to the list in Cutscene.cs
/// </summary>
public class CutsceneEvents : MonoBehaviour
{
	/// <summary>
	/// Cached once in Awake. If no Cutscene exists in the parent chain, this stays null, and every
	/// handler that checks it does nothing.
	/// </summary>
	private Cutscene cutscene;

	private void Awake()
	{
		// GetComponentInParent also searches this object itself, so the Cutscene can sit on the
		// same object or on any ancestor.
		cutscene = GetComponentInParent<Cutscene>();
	}

	public void BeginCameraOverride()
	{
		CutsceneCam.Instance.SetCutsceneTransform(cutscene.CameraOverride);
	}

	public void EndCameraOverride()
	{
		if (cutscene != null)
		{
			cutscene.EndOverride();
		}
	}

	public void ResetCameraTransform()
	{
		if(cutscene != null)
		{
			cutscene.ResetCameraTransform();
		}
	}

	public void LerpFOV(float _FOVAngle)
	{
		// The zoom coroutine runs on this component, so it stops early if this object is disabled
		// or destroyed mid-zoom.
		StartCoroutine(CameraManager.Instance.FOVZoom(_FOVAngle, 1f));
	}

	public void SetFOV(float _FOVAngle)
	{
		// Applies the angle instantly, with no interpolation, unlike LerpFOV.
		CameraManager.Instance.Cam.fieldOfView = _FOVAngle;
	}

	public void SetTargetZoom(float _DistanceZoom)
	{
		CutsceneCam.Instance.SetTargetZoom(_DistanceZoom);
	}

    public void SetCameraRotation(float _YAngle)
    {
        // Subtracts 45 from the event value before passing it on; for example, an event value of
        // 90 sets a Y rotation of 45.
        CutsceneCam.Instance.SetRotationY(_YAngle - 45);
    }

    public void SetFocusPoint(string _name)
	{
		if(cutscene != null)
		{
			cutscene.SetFocusPoint(_name);
		}
	}

	public void PlayAudio(AnimationEvent _event)
	{
		if(cutscene != null)
		{
			// Passes the event's object reference, string and int parameters, in that order, so a
			// single clip event carries all three arguments.
			cutscene.PlayAudio(_event.objectReferenceParameter, _event.stringParameter, _event.intParameter);
		}
	}

	public void StopAudio(string _nameRef)
	{
		if(SFXAudioManager.Instance != null)
		{
			SFXAudioManager.Instance.StopSFX(_nameRef);
		}
	}

	public void StopMusic()
	{
		// Uses FadeOutBGM, while StopMusicImmediate uses StopBGM.
		BackgroundMusicManager.Instance.FadeOutBGM(true);
	}

	public void StopMusicImmediate()
	{
		BackgroundMusicManager.Instance.StopBGM(true);
	}

	public void StartMusic(Object _musicLibrary)
	{
		// Accepts either an AudioLibrary asset or a GameObject that carries one. Each `as` cast
		// yields null for any other type, so an unrelated object starts nothing.
		AudioLibrary audioLib = _musicLibrary as AudioLibrary;
		GameObject gameObj = _musicLibrary as GameObject;

		if (audioLib == null && gameObj != null)
		{
			audioLib = gameObj.GetComponent<AudioLibrary>();
		}

		// Libraries not marked as Music are ignored without any message.
		if (audioLib != null && audioLib.musicSFX == AudioLibrary.MusicSFX.Music)
		{
			BackgroundMusicManager.Instance.StartBGM(audioLib, 0, 1);
		}
	}

	public void FadeInMusic(AnimationEvent _event)
	{
		if (BackgroundMusicManager.Instance != null)
		{
			// Resolves the library the same way StartMusic does, but from the event's object
			// reference.
			AudioLibrary audioLib = _event.objectReferenceParameter as AudioLibrary;
			GameObject gameObj = _event.objectReferenceParameter as GameObject;

			if (audioLib == null && gameObj != null)
			{
				audioLib = gameObj.GetComponent<AudioLibrary>();
			}

			if (audioLib != null && audioLib.musicSFX == AudioLibrary.MusicSFX.Music)
			{
				// The int parameter is read as a percentage; an event int of 75 becomes 0.75,
				// while the float parameter is passed through unchanged.
				BackgroundMusicManager.Instance.ChangeBGM(audioLib, _event.floatParameter, _event.intParameter / 100f);
			}
		}
	}

	public void FadeOutMusic(float _fadeTime)
	{
		if (BackgroundMusicManager.Instance != null)
		{
			BackgroundMusicManager.Instance.FadeOutBGM(_fadeTime);
		}
	}

	public void Broadcast(string _senderFunction)
	{
		if(cutscene != null)
		{
			cutscene.Broadcast(_senderFunction);
		}
	}

	public void SpawnWave(int _waveNumber)
	{
		if(cutscene != null)
		{
			cutscene.SpawnWave(_waveNumber);
		}
	}

	/// <summary>
	/// Fade to black at end of credits
	/// </summary>
	public void FadeToBlack(float _duration)
	{
		cutscene.FadeToBlack(_duration);
	}

	/// <summary>
	/// Fade from black at beginning of credits
	/// </summary>
	public void FadeFromBlack(float _duration)
	{
		cutscene.FadeFromBlack(_duration);
	}

	public void ChangeScheme(AnimationEvent _event)
	{
		if(cutscene != null)
		{
			// Passes the whole event, so the Cutscene chooses which fields to read.
			cutscene.ChangeScheme(_event);
		}
	}

	public void EnableRoof()
	{
		// Goes straight to the Roof singleton and does not involve the cached cutscene.
		Roof.Instance.EnableRoof();
	}

	public void DisableRoof()
	{
		Roof.Instance.DisableRoof();
	}

	public void EnableGameObject(string _name)
	{
		if (cutscene != null)
		{
			cutscene.EnableGameObject(_name);
		}
	}

	public void DisableGameObject(string _name)
	{
		if(cutscene != null)
		{
			cutscene.DisableGameObject(_name);
		}
	}

	public void EnableRenderers(string _name)
	{
		if(cutscene != null)
		{
			// EnableRenderers and DisableRenderers share one Cutscene method and differ only in
			// the true or false flag.
			cutscene.AlterRenderersState(_name, true);
		}
	}

	public void DisableRenderers(string _name)
	{
		if (cutscene != null)
		{
			cutscene.AlterRenderersState(_name, false);
		}
	}

	public void PlayAnimatorState(string _animation)
	{
		if (cutscene != null)
		{
			cutscene.PlayAnimatorState(_animation);
		}
	}

	public void SetAnimatorParameter(AnimationEvent _event)
	{
		if (cutscene != null)
		{
			// Forwards the whole event, so the parameter name and value are taken from its fields
			// by the Cutscene.
			cutscene.SetAnimatorParameter(_event);
		}
	}

	public void PlayAnimation(string _animation)
	{
		if (cutscene != null)
		{
			cutscene.PlayAnimation(_animation);
		}
	}

	public void StopAnimation(string _animation)
	{
		if (cutscene != null)
		{
			cutscene.StopAnimation(_animation);
		}
	}

	public void KillUnit(int _unitIndex)
	{
		if (cutscene != null)
		{
			cutscene.KillUnit(_unitIndex);
		}
	}

	public void KillUnitCinematic(int _unitIndex)
	{
		if (cutscene != null)
		{
			cutscene.KillUnitCinematic(_unitIndex);
		}
	}

	public void ExileUnit(int _unitIndex)
	{
		if (cutscene != null)
		{
			cutscene.ExileUnit(_unitIndex);
		}
	}

	public void CAMERA_OVERRIDE_SKIP()
	{
		if (cutscene != null)
		{
			cutscene.CAMERA_OVERRIDE_SKIP();
		}	
	}

	public void MoveUnit(string _string)
	{
		if (cutscene != null)
		{
			cutscene.MoveUnit(_string);
		}
	}

	public void TeleportUnit(string _string)
	{
		if (cutscene != null)
		{
			cutscene.TeleportUnit(_string);
		}
	}

	public void RotateUnitToFaceObject(string _data)
	{
		if (cutscene != null)
		{
			cutscene.RotateUnitToFaceObject(_data);
		}
	}
	
	public void ChangeActorVisionConeState(AnimationEvent _ae) 
	{
		// Unity's implicit bool conversion is false for a destroyed component as well as for null.
		if (cutscene)
		{
			cutscene.ChangeActorVisionConeState(_ae);
		}	
	}

	public void SetToCalm(string _actor)
	{
		if (cutscene != null)
		{
			cutscene.SetActorToCalm(_actor);
		}
	}

	public void SetToSuspicious(string _actor)
	{
		if (cutscene != null)
		{
			cutscene.SetActorToSuspicious(_actor);
		}
	}

	public void SetToAlert(string _actor)
	{
		if (cutscene != null)
		{
			cutscene.SetActorToAlert(_actor);
		}
	}

	public void IsObstructionTrue(string _actor)
	{
		if (cutscene != null)
		{
			// IsObstructionTrue and IsObstructionFalse both call SetObstruction, passing true and
			// false respectively.
			cutscene.SetObstruction(_actor, true);
		}
	}

	public void IsObstructionFalse(string _actor)
	{
		if (cutscene != null)
		{
			cutscene.SetObstruction(_actor, false);
		}
	}

	public void StartParticle(string _data)
	{
		// StartParticle and StopParticle share ParticleEmmission, differing only in the emission
		// flag.
		cutscene.ParticleEmmission(_data, true);
	}

	public void StopParticle(string _data)
	{
		cutscene.ParticleEmmission(_data, false);
	}

	public void UseAbility(string _abilityData)
	{
		cutscene.UseAbility(_abilityData);
	}
}
