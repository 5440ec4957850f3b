using UnityEngine;

public class DestroyEffectAfterTime : MonoBehaviour
{
    public float timer = 5f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        timer -= Time.deltaTime;
        // A timer of zero or less destroys on the first frame.
        if (timer <= 0)
        {
            Destroy(gameObject);
        }
    }
}
