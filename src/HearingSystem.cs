/*
 * Turns sounds into visual effects and hearing notifications on the tile grid. A serialized table
 * maps each SoundRangeEnum to a range and an effect prefab. MakeSound finds the source tile and
 * takes the range from that table. It then orients and shows the effect through DisplayHearing and
 * tells every TileHearing returned by GetAffectedTiles. GetAffectedTiles spreads a path search
 * from the source tile, limited by straight-line distance. GenerateSoundPreview builds the same
 * effect with a HighlightUnitsPreview attached, which later calls GetAffectedTiles itself.
 * DisplayHearing hands its material through the shared tempMat field to two chained coroutines
 * that fade and then destroy the effect.
 */
using Solnelix;
using static Solnelix.Pathfinding;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;



public class HearingSystem : MonoBehaviour
{
    [HideInInspector]
    public enum SoundRangeEnum
    {
        SoundMade,
        Range2,
        Range3,
        Range4,
        Range5,
        Door1,
        Door2,
        Door3,
        NoSound
    }
    [HideInInspector]
    public enum SoundType
    {
        Standard,
        Investigatable
    }

    /// <summary>
    /// Links one SoundRangeEnum to its range and effect prefab; lookups use List.Find, so with
    /// duplicate enum values the first entry wins.
    /// </summary>
    [System.Serializable]
    public class SoundRangeGameObject
    {
        public SoundRangeEnum soundRangeEnum;
        public float soundRange;
        public GameObject gameObject;

    }

    [SerializeField]
    private List<SoundRangeGameObject> soundRangeGameObjects;
    /// <summary>
    /// Added to the y of both the displayed effect and the preview position.
    /// </summary>
    public float heightOffset;

    private static HearingSystem instance;

    #region DisplayHearing
    public float lifeTime = 3f;
    public Color soundMadeDefault;
    public Color soundMadeTint;
    public float overbright = 0.5f;
    public float speedMultiple = 1.5f;
    public float strength = 1.5f;
    public Vector4 tileCount = Vector4.zero;
    public Vector4 scaling = new Vector4(0.5f, 0.5f, 0.5f, 0.5f);
    Color tempColor;
    public Material tempMat;
    #endregion


    private void Awake()
    {
        // The last HearingSystem to awake becomes Instance.
        instance = this;
    }

    //Displays the sound range effect
    public void DisplayHearing(Vector3 _position, Quaternion _rotation, float _range, SoundRangeEnum _soundRangeEnum)
    {

        // A range of zero or less shows nothing, as does an enum with no entry or an entry with no
        // prefab.
        if (_range > 0)
        {
            SoundRangeGameObject soundRange = soundRangeGameObjects.Find(x => x.soundRangeEnum == _soundRangeEnum);
            if (soundRange == null)
                return;
            GameObject effectPrefab = soundRange.gameObject;

            if (!effectPrefab)
            {
                return;
            }

            _position = new Vector3(0, heightOffset, 0) + _position;

            GameObject tmp = Instantiate(effectPrefab, _position, _rotation);

            // Reading Renderer.material gives this renderer its own material copy, so the settings
            // below change only this effect.
            tempMat = tmp.gameObject.GetComponent<Renderer>().material;

            // unik the material
            tmp.gameObject.GetComponent<Renderer>().material = tempMat;

            tempMat.color = soundMadeDefault;
            tempMat.SetColor("_Color2", soundMadeTint);
            tempMat.SetFloat("_Overbright", overbright);
            var vector = tempMat.GetVector("_IdleData");
            // _IdleData y is scaled and x replaced: with y at 2 and speedMultiple 1.5, y becomes
            // 3.
            vector.y = vector.y * speedMultiple;
            vector.x = strength;
            tempMat.SetVector("_IdleData", vector);
            tempMat.SetVector("_Scaling", scaling);
            tempMat.SetVector("_TileCount", tileCount);
            tempMat.SetFloat("_TimeDiff", Time.time + 1);

            StartCoroutine(ExecuteAfterTime(lifeTime, tmp));
        }

    }

    IEnumerator ExecuteAfterTime(float _time, GameObject _gameObject)
    {
        // tempMat is shared by every call; this copy is taken before the first yield, which runs
        // inside StartCoroutine, so each effect keeps its own material even if another sound
        // starts meanwhile.
        Material mat = tempMat;
        yield return new WaitForSeconds(_time);

        // remove shader & destroy
        Color tempColor = mat.color;
        tempColor.a = 0;

        // Writing the material back just before starting LerpColor, whose first line reads
        // tempMat, makes the fade act on this effect; the effect lives lifeTime plus lifeTime / 2
        // seconds, 3 + 1.5 = 4.5 with the defaults.
        tempMat = mat;
        StartCoroutine(LerpColor(mat.color, tempColor, _gameObject));
    }
    IEnumerator LerpColor(Color _startColor, Color _endColor, GameObject _gameObject)
    {
        Material mat = tempMat;
        float progress = 0;

        // Progress counts seconds, so the lerp factor climbs from 0 towards 1 over lifeTime / 2;
        // each frame _Color moves toward transparent and _Color2 takes _Color's current alpha.
        while (progress < lifeTime / 2)
        {
            tempColor = Color.Lerp(_startColor, _endColor, (progress / (lifeTime / 2)));

            Color tempTintColor = mat.GetColor("_Color2");
            tempTintColor.a = mat.color.a;
            mat.SetColor("_Color2", tempTintColor);
            mat.SetColor("_Color", tempColor);

            progress += Time.deltaTime;

            yield return null;
        }

        // The effect may already have been destroyed elsewhere, so destruction is guarded.
        if (_gameObject != null)
        {
            Destroy(_gameObject);
        }

    }

    public void MakeSound(GameObject _producer, Vector3 _source, float _range, Entity _triggeringEnt, SoundType _soundType, SoundRangeEnum _soundRangeEnum, Tile _sourceTile = null)
    {
        Quaternion rotation = _producer.transform.localRotation;
        // With the NoAlertSounds option on, no effect is shown and no tile is notified.
        if (SROptions.Current.NoAlertSounds)
        {   //If we are cheating, don't go through the expense of playing sounds
            return;
        }



        if (_sourceTile == null)
        {
            Grid grid = Grid.Instance;
            // The tile is found from the world position only when the caller passed none; it feeds
            // both the rotation and the path search.
            _sourceTile = grid.GetGridObjectsWithComponent<Tile>(grid.WorldToGridSpace(_source)).First();  //Get the source tile for subsequent path finding

            //if we are not using a door make sure to rotate according to the tile to correct rotation walls
            if (_producer.GetComponent<Door>() == null)
            {
                rotation = _sourceTile.gameObject.transform.localRotation;
            }
        }


        //Adjust Range
        SoundRangeGameObject soundRangeGameObject = soundRangeGameObjects.Find(x => x.soundRangeEnum == _soundRangeEnum);
        // The caller's _range is replaced by the table value, so only _soundRangeEnum decides how
        // far the sound travels.
        _range = soundRangeGameObject.soundRange;

        //Adjust Rotation if door for correct effect placing in correct direction
        if (_producer.GetComponent<Door>() != null)
        {
            Quaternion hearingRange = _producer.transform.localRotation;
            Vector3 hearingRangeAngle = hearingRange.eulerAngles;

            rotation.eulerAngles = new Vector3(hearingRangeAngle.x, _producer.transform.localRotation.eulerAngles.y, _producer.transform.localRotation.eulerAngles.z);
        }
        else
        {
            rotation.eulerAngles = new Vector3(_sourceTile.gameObject.transform.localRotation.eulerAngles.x, _sourceTile.gameObject.transform.localRotation.eulerAngles.y, _sourceTile.gameObject.transform.localRotation.eulerAngles.z);
        }
        DisplayHearing(_source, rotation, _range, _soundRangeEnum);

        // Tiles are gathered with the table range and the default diagonal cost, and each one's
        // TileHearing is told about the sound.
        List<TileHearing> affectedTiles = GetAffectedTiles(_source, _range, DefaultDiagonalCost, _sourceTile);

        foreach (var tileHearing in affectedTiles)
        {
            tileHearing.MakeSound(_producer, _sourceTile, _triggeringEnt, _soundType, _soundRangeEnum);
        }

    }

    /// <summary>
    /// Generate a hearing highlight preview
    /// </summary>
    public GameObject GenerateSoundPreview(GameObject _producer, Vector3 _pos, float _radius, SoundType _soundType, SoundRangeEnum _soundRangeEnum)
    {
        SoundRangeGameObject soundRangeGameObject = soundRangeGameObjects.Find(x => x.soundRangeEnum == _soundRangeEnum);
        // Returns null for a missing entry, a zero range or a missing prefab; the caller's _radius
        // is replaced by the table range.
        if (soundRangeGameObject == null)
            return null;

        if (soundRangeGameObject.soundRange == 0)
            return null;

        _radius = soundRangeGameObject.soundRange;
        GameObject effectPrefab = soundRangeGameObject.gameObject;
        if (!effectPrefab)
            return null;

        GameObject preview = Instantiate(effectPrefab);

        // HighlightUnitsPreview uses range and producer in its delayed start to find and highlight
        // units and clears the highlights on destroy, so destroying the returned preview is the
        // caller's job.
        HighlightUnitsPreview highlightUnitsPreview = preview.AddComponent<HighlightUnitsPreview>();

        highlightUnitsPreview.range = _radius;
        highlightUnitsPreview.producer = _producer;

        highlightUnitsPreview.highlightColour = Color.grey;

        _pos = new Vector3(0, heightOffset, 0) + _pos;

        preview.transform.position = _pos;
        Grid grid = Grid.Instance;
        Tile sourceTile = grid.GetGridObjectsWithComponent<Tile>(grid.WorldToGridSpace(_pos)).First();

        var rotation = preview.transform.localRotation;

        if (_producer.GetComponent<Door>() != null)
        {
            Quaternion hearingRange = _producer.transform.localRotation;
            Vector3 hearingRangeAngle = hearingRange.eulerAngles;

            rotation.eulerAngles = new Vector3(hearingRangeAngle.x, hearingRangeAngle.y, hearingRangeAngle.z);
        }
        else
        {
            Vector3 angle = sourceTile.gameObject.transform.localRotation.eulerAngles;
            rotation.eulerAngles = new Vector3(angle.x, angle.y, angle.z);
        }

        preview.transform.localRotation = rotation;
        return preview;
    }

    public List<TileHearing> GetAffectedTiles(Vector3 _position, float _range, CostFunction costFunction, Tile _sourceTile = null)
    {
        // Zeroing y before the tile lookup and distance checks makes a position raised by
        // heightOffset measure the same as one at y 0.
        _position.y = 0;
        if (_sourceTile == null)
        {
            Grid grid = Grid.Instance;
            _sourceTile = grid.GetGridObjectsWithComponent<Tile>(grid.WorldToGridSpace(_position)).First();  //Get the source tile for subsequent path finding
        }

        PathNode rootNode = null;
        if (_sourceTile != null)
        {

            rootNode = _sourceTile.Node;
        }
        else
        {
            // With no tile at the position, no tile hears anything.
            return new List<TileHearing>();
        }

        // A node is entered only when its straight-line distance from the sound is within range,
        // so the search follows connections but stays inside a sphere: with range 3, a node 2.5
        // away is entered and one 3.2 away is not.
        AllowFunction allowFunction = delegate (PathNode _node1, PathNode _node2)
        {
            float distance = Vector3.Distance(_node2.transform.position, _position);
            if (distance <= _range)
            {
                return true;
            }
            return false;
        };

        rootNode.diagonals = 0;

        // No end node is given; the tiles come from the nodes the shared Pathfinding instance
        // reports as expanded, read straight after this call.
        Pathfinding.Instance.FindPath(_start: rootNode, _end: null, _surrounding: x => x.allConnections, _allow: allowFunction, _cost: costFunction, _heuristic: DefaultHeuristic);

        var hearingTiles = new List<TileHearing>();

        List<PathNode> visualisationSortedTileNodes = new List<PathNode>(Pathfinding.Instance.GetExpandedNodes());

        // SwitchComponent fills hearingTiles from the copied nodes, and that list is the result.
        visualisationSortedTileNodes.SwitchComponent(hearingTiles);

        return hearingTiles;
    }

    public static HearingSystem Instance
    {
        get
        {
            return instance;
        }
    }
}
