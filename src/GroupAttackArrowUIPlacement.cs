/*
 * Pushes the arrow sprite forward along its local z axis when the owning entity faces a diagonal
 * direction. At Start it finds the nearest parent Entity, reads its yaw and sets the diagonal
 * flag, then places the arrow once; later rotation is not tracked.
 */
using UnityEngine;

public class GroupAttackArrowUIPlacement : MonoBehaviour
{
    public Transform entityTransform;
    public GameObject arrowSprite;
    bool isDiagonal;

    void Start()
    {
        if(gameObject.GetComponentInParent<Entity>() != null)
        {
            entityTransform = gameObject.GetComponentInParent<Entity>().transform;
        }

        PlaceArrowCorrectly();
    }

    /// <summary>
    /// Places the sprite calcuated from entities dimensions.
    /// </summary>
    void PlaceArrowCorrectly()
    {
        if (entityTransform != null)
        {
            int rotationAngle = 0;
            // Casting truncates the yaw into 45-degree steps: 135 gives 3, which is odd and so
            // diagonal; 90 gives 2, which is even; 130 also gives 2.
            rotationAngle =  (int) (entityTransform.eulerAngles.y / 45f);

            if (rotationAngle % 2 == 1)
            {
                isDiagonal = true;
            }
            else
            {
                isDiagonal = false;
            }
        }

        // With no parent entity, isDiagonal keeps its default of false and the arrow stays where
        // it is; only the z value is changed, and x and y are kept.
        if (isDiagonal)
        {
            if(arrowSprite != null)
            arrowSprite.transform.localPosition = new Vector3(arrowSprite.transform.localPosition.x, arrowSprite.transform.localPosition.y, 0.75f);
        }
    }
}
