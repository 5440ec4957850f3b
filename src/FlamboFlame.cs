/*
 * After lifeTime seconds, turns off the lights and stops particle emission, then destroys the
 * object two seconds later.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlamboFlame : MonoBehaviour
{
    public List<GameObject> lights;
    public float lifeTime = 5;
    public ParticleSystem fireParticles;
    private float destroyTime;
    // Use this for initialization
    void Start()
    {
        // lifeTime 5 gives destruction at about 7 s, so already emitted particles have two seconds
        // to play out.
        destroyTime = lifeTime + 2;
    }

    // Update is called once per frame
    void Update()
    {
        lifeTime -= Time.deltaTime;
        destroyTime -= Time.deltaTime;

        if (lifeTime <= 0)
        {
            for (int i = 0; i < lights.Count; i++)
            {
                lights[i].SetActive(false);
            }
            var em = fireParticles.emission;
            // Only new emission stops; existing particles keep playing.
            em.enabled = false;
            if (destroyTime <= 0)
            {
                Destroy(gameObject);
            }
        }

    }
}
