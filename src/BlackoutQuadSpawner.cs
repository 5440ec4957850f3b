/*
 * Waits for the InitialisationManager's environment event, then places four copies of the blackout
 * prefab at the midpoints of the grid's bounds edges at height zero. Each copy faces a different
 * way, and all are grouped under the transform the grid returns for BlackoutQuads.
 */
using Solnelix;
using UnityEngine;

public class BlackoutQuadSpawner : MonoBehaviour
{
    [SerializeField] private GameObject blackoutQuadPrefab;

    private void Awake()
    {
        // InitialisationManager.Instance must already exist when Awake runs.
        InitialisationManager.Instance.onEnviroInitialise += OnBlackout;
    }

    private void OnBlackout()
    {
        var grid = Solnelix.Grid.Instance;
        if (grid != null)
        {
            CreateBlackout("left", grid.Bounds.max.x, grid.Bounds.center.z, Quaternion.identity);
            CreateBlackout("bottom", grid.Bounds.center.x, grid.Bounds.min.z, Quaternion.AngleAxis(90, Vector3.up));
            CreateBlackout("right", grid.Bounds.min.x, grid.Bounds.center.z, Quaternion.AngleAxis(180, Vector3.up));
            CreateBlackout("top", grid.Bounds.center.x, grid.Bounds.max.z, Quaternion.AngleAxis(270, Vector3.up));
        }
    }

    private void CreateBlackout(string _name, float _x, float _z, Quaternion _rotation)
    {
        if (blackoutQuadPrefab != null)
        {
            // Each edge rotation is followed by an extra 90° turn about up, so "left" ends at 90°
            // and "top" at 360°.
            GameObject go = Instantiate(blackoutQuadPrefab, new Vector3(_x, 0, _z), _rotation * Quaternion.AngleAxis(90, Vector3.up));
            go.name = _name;
            go.SetActive(true);
            go.transform.SetParent(Solnelix.Grid.Instance.transform.FindChildOrCreate("BlackoutQuads"));
        }
    }
}
