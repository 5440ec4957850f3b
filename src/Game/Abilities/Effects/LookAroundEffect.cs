using Solnelix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    /// <summary>
    /// Effect that plays a look-around animation and sweeps the user's vision cone with the head,
    /// then faces the last alien tile.
    /// </summary>
    public class LookAroundEffect : AbilityEffect
    {
        public enum VisionMode
        {
            Instant,
            Postponed
        }
        /// <summary>
        /// Instant updates vision and resolves reactions at each head turn; Postponed only updates
        /// vision each frame.
        /// </summary>
        public VisionMode mode = VisionMode.Instant;

        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));
            // Tile is stashed before the look so it can be cleared afterwards even if the user
            // moves.
            Tile tile = null;

            if (User != null)
            {
                tile = User.CurrentTile;
                // if you didnt actually see them.
                if (User.Vision.EnemiesInVision.Count == 0)
                {
                    float t = 0.0f; // timer for quitting early if animation for some reason does not play

                    TrackTarget track = BeginTracking(User.transform);

                    while (IsPanning(track))
                    {
                        yield return null;
                    }

                    if (User.AniController != null)
                    {
                        User.AniController.SetBool("LookAround", true);
                    }

                    List<GameObject> userVisionCones = User.Vision.VisionCones;
                    if (userVisionCones != null
                        && userVisionCones.Count > 0)
                    {
                        // stash the rotation of the los
                        Quaternion losSourceRot = User.Vision.VisionCones[0].transform.parent.localRotation;

                        // because this is pretty expensive, only do this if the swarmer could actually see the unit
                        if (FogOfWarManager.Instance.SwarmerSeeEntity(User))
                        {
                            // animation can take a little bit to play, so wait here
                            float timeout = 5f;
                            {   // scope this
                                float timeWaited = 0f;
                                while (!User.AniConfig.CurrentAnimation.Contains("LookAround") && timeWaited < timeout)
                                {
                                    timeWaited += Time.deltaTime;
                                    yield return null;
                                }
                            }
                            if (User.AniConfig.CurrentAnimation.Contains("LookAround")) // if actually started playing LookAround
                            {
                                string currentStoredAnim = User.AniConfig.CurrentAnimation;

                                // run for the length of the look-around
                                while (User.AniConfig.CurrentAnimation == currentStoredAnim && t < 8f)
                                {
                                    t += Time.deltaTime;
                                    Vector3 losDir = User.transform.forward; // straight ahead by default, if we couldnt find the head to rotate for look-around
                                    Transform head = User.gameObject.GetComponentsInChildrenWithTag<Transform>("Head").First();
                                    if (head != null)
                                    {
                                        losDir = head.forward; // if we found a head, forward can be used for the look direction
                                    }
                                    losDir.y = 0f; // flatten out the look because looking straight up or down is bad

                                    // set the rotation to the animation angle
                                    userVisionCones[0].transform.parent.rotation = Quaternion.LookRotation(losDir, Vector3.up);

                                    // start LoS after each head turn
                                    if (mode == VisionMode.Instant)
                                    {
                                        User.Vision.UpdateVision(true);
                                        // Setting t to 1 pushes it past 0.5, so the look-around
                                        // flag is cleared on the same pass.
                                        t = 1f;  // we wont be updating vision unless a NEW angle has been reached, so skip to the next one

                                        yield return StartCoroutine(Reactions.Instance.HandleReactions());

                                        if (User.AniController != null)
                                        {
                                            yield return StartCoroutine(User.AniController.WaitForAniEvent("LookComplete", 5f));
                                        }
                                    }
                                    else
                                    {
                                        User.Vision.UpdateVision(true);
                                    }
                                    if (t > 0.5f)
                                        StopLookAround();
                                    yield return null;
                                }
                            }
                        }

                        // reset back to looking direction 
                        userVisionCones[0].transform.parent.localRotation = losSourceRot;
                    }

                    // do another vision view
                    User.Vision.UpdateVision(true);

                    EndTracking(track);
                }

                StopLookAround();

                // rotate to face
                if (User.Unit.LastAlienTile != null)
                {
                    yield return StartCoroutine(User.Rotation.RotateToFace(EntityRotation.RotationMethod.Smart, User.Unit.LastAlienTile.gameObject, 180));
                }

                yield return StartCoroutine(Reactions.Instance.HandleReactions());

                // visual stuff
                if (tile != null) User.Unit.ClearTile(tile);
            }

        }

        public override bool HasManualCameraPan => true;

        private void StopLookAround()
        {
            // Uses the same null check as when setting it.
            if (User.AniController != null) User.AniController.SetBool("LookAround", false);
        }

        public override string PlainEnglish
        {
            get
            {
                string text = string.Empty;

                text += DefaultDelayText + " the user will look around.";

                return text;
            }
        }
    }
}
