/*
 * Frees the listed rigidbodies and pushes them, either along this object's forward axis (Explode)
 * or outward from its position (ExplodeRadius). This happens at Start when explodeAtStart is set,
 * or when called. Afterwards the objects can fade their materials to transparent and, separately,
 * be destroyed after timeToDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExplodeObjects : MonoBehaviour
{
    public List<GameObject> gameObjects;
    public float thrust = 5;
    public float timeToFade = 5;
    public bool fade = true;
    public bool destroyAfterTime;
    public float timeToDestroy = 5f;
    public bool explodeAtStart;
    public bool explodeRadiusAtStart;
    public float explosionRadius = 1f;
    // Use this for initialization
    void Start()
    {
        if (explodeAtStart)
        {
            if (explodeRadiusAtStart)
            {
                ExplodeRadius();
            }
            else
            {
                Explode();
            }
        }
    }

    public void Explode()
    {
        StartCoroutine(ExplodeTheObjects());
        // Entered when either option is on; FadeOutObjects then decides which parts run.
        if (fade || destroyAfterTime)
        {
            FadeOutObjects();
        }

    }

    public void ExplodeRadius()
    {
        StartCoroutine(ExplodeTheObjectsRadius());
        if (fade || destroyAfterTime)
        {
            FadeOutObjects();
        }
    }

    /// <summary>
    /// Does all its work in the first frame; the single yield only ends the coroutine.
    /// </summary>
    private IEnumerator ExplodeTheObjects()
    {
        for (int i = 0; i < gameObjects.Count; i++)
        {
            if (gameObjects[i].GetComponent<Rigidbody>() != null)
            {
                gameObjects[i].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                gameObjects[i].GetComponent<Rigidbody>().useGravity = true;
                // Makes a single AddForce call in the default Force mode, scaled by thrust.
                gameObjects[i].GetComponent<Rigidbody>().AddForce(gameObject.transform.forward * thrust);
            }

        }
        yield return null;
    }

    private IEnumerator ExplodeTheObjectsRadius()
    {
        for (int i = 0; i < gameObjects.Count; i++)
        {
            if (gameObjects[i].GetComponent<Rigidbody>() != null)
            {
                gameObjects[i].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
                gameObjects[i].GetComponent<Rigidbody>().useGravity = true;
                // The push falls off with distance from this object, and objects beyond
                // explosionRadius get none.
                gameObjects[i].GetComponent<Rigidbody>().AddExplosionForce(thrust, gameObject.transform.position, explosionRadius);
            }

        }
        yield return null;
    }

    private void FadeOutObjects()
    {
        // Combined with the caller's check, fading runs exactly when fade is true; fade false with
        // destroyAfterTime true skips it. Each listed object is expected to have a MeshRenderer
        // here.
        if (!destroyAfterTime || fade)
        {
            for (int i = 0; i < gameObjects.Count; i++)
            {
                StartCoroutine(ShowAndWait(gameObjects[i].GetComponent<MeshRenderer>().materials));
            }
        }

        if (destroyAfterTime)
        {
            StartCoroutine(DestroyAfterFade());
        }
    }
    /// <summary>
    /// Holds the objects visible for timeToFade seconds before the fade starts.
    /// </summary>
    IEnumerator ShowAndWait(Material[] mats)
    {
        yield return new WaitForSeconds(timeToFade);
        StartCoroutine(FadeOut(mats));
    }

    IEnumerator FadeOut(Material[] mats)
    {
        float startTime = Time.time;
        while (Time.time < startTime + timeToFade)
        {
            foreach (var mat in mats)
            {
                // Switches the material to alpha-blended rendering in the transparent render
                // queue, on every frame of the fade.
                mat.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                mat.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                mat.SetInt("_ZWrite", 0);
                mat.DisableKeyword("_ALPHATEST_ON");
                mat.EnableKeyword("_ALPHABLEND_ON");
                mat.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                mat.renderQueue = 3000;
                // The elapsed fraction is doubled, so with timeToFade 5 alpha is 0.5 at 1.25 s and
                // 0 from 2.5 s. Lerp clamps it at 0 until the loop ends.
                float t = Mathf.Lerp((1), (0), ((Time.time - startTime) / (timeToFade)) * 2);
                FadeColorTolevel(mat, t);
            }

            yield return null;
        }
    }

    private IEnumerator DestroyAfterFade()
    {
        // Starts counting when FadeOutObjects is called, in parallel with ShowAndWait's own wait.
        yield return new WaitForSeconds(timeToDestroy);
        for (int i = 0; i < gameObjects.Count; i++)
        {
            Destroy(gameObjects[i]);
        }
    }
    private void FadeColorTolevel(Material mat, float lvl)
    {
        var colour = mat.color;
        colour.a = lvl;
        mat.color = colour;
    }

}
