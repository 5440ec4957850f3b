/*
 * Maps a neighbour bitmask to a tile variant and rotation, and pools spawned tile objects by type
 * name. PathNode2RotationIndex sets bit i for each surrounding node i inside the area, and
 * FixRotationIndexDiagonals clears diagonal bits that lack both neighbouring side bits. Do runs
 * that index through GetWangConfig for each node and hands the node, index and config to a
 * callback. Tiles live under one root per type; ClearWangArea deactivates them and GetNewWangTile
 * reuses inactive ones before instantiating.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

[System.Serializable]
[AdvancedInspector.AdvancedInspectorAttribute(true, false)]
public class WangConfig{

    public Object unityObject;
    public List<int> indices = new List<int>();

    /// <summary>
    /// The position of the index in indices gives quarter turns: with indices [5,20,80], index 80
    /// yields 180; an unknown index or a single entry yields 0.
    /// </summary>
    public int GetRotation(int _index) {
        if (indices.IndexOf(_index) < 0) return 0;
        if (indices.Count <= 1) return 0;
        return indices.IndexOf(_index) * 90;
    }

}

public class WangTileset : MonoBehaviour {

    private static Dictionary<string, Transform> wangAreas = new Dictionary<string, Transform>();
    public GameObject tilePrefab;
    public List<WangConfig> wangTiles = new List<WangConfig>();


    /// <summary>
    /// The first config whose indices contain the value wins; null when none matches, and Do passes
    /// that null on as is.
    /// </summary>
    public WangConfig GetWangConfig(int _rotationIndex) {
        for (int i = 0; i < wangTiles.Count; i++) {
            if (wangTiles[i].indices.Contains(_rotationIndex)) {
                return wangTiles[i];
            }
        }
        return null;
    }



    public void Do<T>(List<T> _nodes, System.Func<T, int> _calculateRotateIndex, System.Action<T, int, WangConfig> _onWang) where T : class {
        for (int i = 0; i < _nodes.Count; i++) {
            int index = _calculateRotateIndex(_nodes[i]);
            WangConfig wangConfig = GetWangConfig(index);
            _onWang(_nodes[i], index, wangConfig);
        }
    }


    /// <summary>
    /// The dictionary is static, so every instance shares one root per type; a destroyed root
    /// compares equal to null and is recreated.
    /// </summary>
    public static Transform GetWangArea(string _type) {
        if (!wangAreas.ContainsKey(_type)) {
            wangAreas.Add(_type, null);
        }
        if (wangAreas[_type] == null) {
            wangAreas[_type] = new GameObject("Wang type - " + _type).transform;
        }


        return wangAreas[_type];
    }

    public static Transform GetNewWangTile(string _type, GameObject _prefab) {
        var wang = GetWangArea(_type);

        // Reuses the first inactive child, so tiles deactivated by ClearWangArea come back before
        // any new one is made.
        foreach (Transform child in wang) {
            if (child.gameObject.activeSelf) {
                continue;
            } else {
                child.gameObject.SetActive(true);
                return child;
            }
        }
        var wangTile = Object.Instantiate(_prefab, wang);
        wangTile.SetActive(true);
        wangTile.transform.Reset(wang);
        return wangTile.transform;
    }

    public static void ClearWangArea(string _type) {
        foreach (Transform child in GetWangArea(_type)) {
            child.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Bits 1, 4, 16 and 64 are sides, and each diagonal bit keeps only when both sides around it
    /// are set: 192 (128+64) without bit 1 becomes 64.
    /// </summary>
    public static int FixRotationIndexDiagonals(int _rotationIndex) {
        if ((_rotationIndex & 128) > 0) {
            if ((_rotationIndex & 64) == 0 || (_rotationIndex & 1) == 0) {
                _rotationIndex &= ~128;
            }
        }
        if ((_rotationIndex & 2) > 0) {
            if ((_rotationIndex & 1) == 0 || (_rotationIndex & 4) == 0) {
                _rotationIndex &= ~2;
            }
        }
        if ((_rotationIndex & 8) > 0) {
            if ((_rotationIndex & 4) == 0 || (_rotationIndex & 16) == 0) {
                _rotationIndex &= ~8;
            }
        }
        if ((_rotationIndex & 32) > 0) {
            if ((_rotationIndex & 16) == 0 || (_rotationIndex & 64) == 0) {
                _rotationIndex &= ~32;
            }
        }

        return _rotationIndex;
    }


    public static int PathNode2RotationIndex(
        Solnelix.PathNode _node, 
        System.Collections.Generic.HashSet<Solnelix.PathNode> _area,
        System.Func<Solnelix.PathNode, System.Collections.Generic.List<Solnelix.PathNode>> _getSurrounding) 
    {
        if (_area == null)
            return 0;



        var surrounding = _getSurrounding(_node);
        
        // Entries outside the area are nulled in place, so the list returned by _getSurrounding is
        // changed for the caller too.
        for (int i = 0; i < surrounding.Count; i++) {
            if (_area.Contains(surrounding[i]) == false) {
                surrounding[i] = null;
            }
        }


        int ind = 0;
        for (int i = 0; i < surrounding.Count; i++) {
            if (surrounding[i] == null) {
                continue;
            }
            // The list order fixes the bit meaning: nodes 0 and 2 in the area give 1+4=5.
            ind += (int)Mathf.Pow(2, i);
        }

        return FixRotationIndexDiagonals(ind);
    }
}
