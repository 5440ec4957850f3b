/*
 * Every frame copies the parent PathNode's distance and diagonals values into the two UI text
 * fields; the node is looked up once in Start.
 */
using Solnelix;
using UnityEngine;
using UnityEngine.UI;

public class DebugPathNode : MonoBehaviour
{
    public Text distanceText;
    public Text diagonalsText;
    private PathNode pathNode;

    private void Start()
    {
        pathNode = GetComponentInParent<PathNode>();
    }

    private void Update()
    {
        distanceText.text = pathNode.distance.ToString();
        diagonalsText.text = pathNode.diagonals.ToString();
    }
}
