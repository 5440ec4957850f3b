/*
 * Shows one tile's part of a predicted movement path: a line to a connected tile, a point sprite
 * and an AP counter. Hovering asks the PathPrediction singleton for a path from its selected
 * entity to this tile, Enable lays out the line, and UpdateEffects colours the whole path by one
 * alert state drawn from enemy positions and vision, showing leftover AP only on the end tile.
 */
using Game.Abilities;
using Game.Abilities.Effects;
using static Game.Unit;
using Solnelix;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PathPredictionEffect : MonoBehaviour, IInteractable
{
    public Tile tile;
    public GameObject effect;
    public GameObject line;
    public GameObject point;
    public SpriteRenderer lineSprite;
    public SpriteRenderer pointSprite;
    public SpriteSet lineSprites;
    public SpriteSet pointSprites;
    public float gap = 0.2f;
    public GameObject apCanvas;
    public APCounter apCounter;

    /// <summary>
    /// One sprite per alert state; separate sets let the line and the point look different.
    /// </summary>
    [System.Serializable]
    public class SpriteSet
    {
        public Sprite normalSprite;
        public Sprite alertSprite;
        public Sprite suspiciousSprite;
    }

    public void OnHoverEnter()
    {
        PathPrediction.Instance.PredictPath(PathPrediction.Instance.Selected, tile.Node);
    }

    public void UpdateEffects(Entity _selected)
    {
        // The effects apply while the move area is active or the ability in use has a
        // PathPredictionAbilityEffect; otherwise, and also with no selection or during a cutscene,
        // the counter is hidden. A missing prediction path returns early and leaves the counter as
        // it was.
        if (TileHighlightPlayer.Instance.IsMoveAreaActive || _selected != null && _selected.Abilities.HasAbilityInUse && _selected.Abilities.AbilityInUse.AbilityEffects.Any((AbilityEffect x) => x is PathPredictionAbilityEffect))
        {
            if (_selected != null && !CutsceneManager.Instance.CutscenePlaying)
            {
                if (PathPrediction.Instance.PredictionPath != null)
                {
                    SetAPValues(_selected);
                    SetSpriteState(_selected);
                    return;
                }
                return;
            }
        }
        apCanvas.SetActive(false);
    }

    private void SetAPValues(Entity _selected)
    {
        var onPath = PathPrediction.Instance.PredictionPathTiles.Contains(tile);
        // Only the path's end tile shows a value, never the entity's own tile. Example: 5 current
        // AP and a node distance of 3 shows 2; a distance of 6 gives -1 and hides the counter.
        if (onPath && tile != _selected.CurrentTile && tile == PathPrediction.Instance.EndTile)
        {
            var pathDistance = tile.Node.distance;
            var leftoverAP = _selected.AP.Current.Value - pathDistance;
            if (leftoverAP >= 0)
            {
                apCanvas.SetActive(true);
                apCounter.apValueTest.SetAPStringText(leftoverAP.ToString());
                return;
            }
            apCanvas.SetActive(false);
            return;
        }
        else
        {
            apCanvas.SetActive(false);
        }
    }

    private void SetSpriteState(Entity _selected)
    {
        // Alert outranks Suspicious, which outranks Calm, and the chosen state is applied to every
        // tile on the path, not just this one.
        var causesAlert = WillCauseAlert(PathPrediction.Instance.PredictionPathTiles, _selected);
        var anySuspicious = PathPrediction.Instance.PredictionPathTiles.Exists((Tile x) => x.isSuspicious);
        var state = AlertState.Calm;
        if (causesAlert)
        {
            state = AlertState.Alert;
        }
        else if (anySuspicious)
        {
            state = AlertState.Suspicious;
        }
        PathPrediction.Instance.PredictionPathTiles.ForEach(delegate (Tile x)
        {
            x.PathPrediction.SetSprites(state);
        });
    }

    private bool WillCauseAlert(List<Tile> _listOfTiles, Entity _selected)
    {
        if (_selected != null)
        {
            foreach (var e in LifeformManager.Instance.allEntities)
            {
                // Only living, non-exiled enemies count, and only while the selected entity can be
                // seen; shrouded path tiles are skipped.
                if (e != null && e.IsAlive && !e.IsExiled && e.IsMyEnemy(_selected, true) && _selected.CanBeSeen)
                {
                    foreach (var tile in _listOfTiles)
                    {
                        if (tile.TileFOW.FOWState == TileVisibilityState.Shroud)
                        {
                            continue;
                        }
                        // An enemy standing on a path tile alerts unless it carries the Remains
                        // label or is inactive.
                        if (e.CurrentTile == tile && !e.HasLabel("Remains") && e.gameObject.activeInHierarchy)
                        {
                            return true;
                        }
                        // Low-vision tiles of a shown vision cone always alert; high-vision tiles
                        // alert only if the selected entity lacks the short label.
                        if (e.Vision != null && e.Vision.LastVisionData != null && e.Vision.ShowVisionCone && (e.Vision.LastVisionData.lowVisionTiles.Contains(tile) || (e.Vision.LastVisionData.highVisionTiles.Contains(tile) && !_selected.HasLabel("short"))))
                        {
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    public void OnHoverExit()
    {
        PathPrediction.Instance.ClearAllEffects();
    }

    public void OnClick()
    {
    }

    public void Enable(Entity _selected, Tile _connected)
    {
        if (_connected != null)
        {
            // The line spans the distance between the two tiles minus gap, sits at their midpoint
            // raised by the point's local height and faces the connected tile. Example: tiles 1
            // apart with gap 0.2 give a Z scale of 0.8.
            var lineLength = Vector3.Distance(_connected.transform.position, transform.position);
            lineLength -= gap;
            line.transform.position = Vector3.Lerp(_connected.transform.position, transform.position, 0.5f) + point.transform.localPosition.y * Vector3.up;
            line.transform.localScale = Vector3.right + Vector3.up + Vector3.forward * lineLength;
            line.transform.rotation = Quaternion.LookRotation((_connected.transform.position - transform.position).normalized, Vector3.up);
        }
        else
        {
            line.transform.localScale = Vector3.zero;
        }
        effect.SetActive(true);
        UpdateEffects(_selected);
    }

    public void Disable()
    {
        effect.SetActive(false);
        apCanvas.SetActive(false);
    }

    private void SetSprites(AlertState _state)
    {
        if (_state == AlertState.Alert)
        {
            lineSprite.sprite = lineSprites.alertSprite;
            pointSprite.sprite = pointSprites.alertSprite;
        }
        else if (_state == AlertState.Suspicious)
        {
            lineSprite.sprite = lineSprites.suspiciousSprite;
            pointSprite.sprite = pointSprites.suspiciousSprite;
        }
        else if (_state == AlertState.Calm)
        {
            lineSprite.sprite = lineSprites.normalSprite;
            pointSprite.sprite = pointSprites.normalSprite;
        }
    }
}
