/*
 * On the frame Space is pressed, stops every alien entity whose Movement reports it is moving by
 * calling CancelMovement on it.
 */
using UnityEngine;

public class CancelMovement : MonoBehaviour {

	// Update is called once per frame
	public void Update () {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            for (int i = 0; i < LifeformManager.Instance.AlienEntities.Count; i++)
            {
                if (LifeformManager.Instance.AlienEntities[i].Movement.IsMoving)
                {
                    LifeformManager.Instance.AlienEntities[i].Movement.CancelMovement();
                }
            }
        }
	}
}
