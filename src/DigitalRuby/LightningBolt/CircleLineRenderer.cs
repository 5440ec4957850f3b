/*
 * On Start, lays segments + 1 points on an ellipse around the transform in the XY plane, beginning
 * at 20°. Each point is fed to the LineRenderer and gets a copy of sphereObject and
 * lightningObject. Each bolt is then linked from its point to the next, and the last one back to
 * the first. Finally the transform is turned to (90, 0, 90) and the two templates are hidden.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.LightningBolt
{
    [RequireComponent(typeof(LineRenderer))]
    public class CircleLineRenderer : MonoBehaviour
    {
        public int segments;
        public float xradius;
        public float yradius;
        private LineRenderer line;

        public GameObject sphereObject;

        public List<GameObject> circlePoints = new List<GameObject>();

        public List<GameObject> lightningObjects = new List<GameObject>();

        public GameObject lightningObject;

        // Use this for initialization
        void Start()
        {
            line = gameObject.GetComponent<LineRenderer>();

            // One extra vertex closes the outline: with segments 6 the angles run 20, 80, … 380,
            // and 380° lands on 20°.
            line.SetVertexCount(segments + 1);
            line.useWorldSpace = true;
            CreatePoints();
            lightningObject.SetActive(false);
            sphereObject.SetActive(false);
        }

        void CreatePoints()
        {
            float x;
            float y;
            float z = transform.position.z;

            float angle = 20f;

            for (int i = 0; i < (segments + 1); i++)
            {
                x = Mathf.Sin(Mathf.Deg2Rad * angle) * xradius + transform.position.x;
                y = Mathf.Cos(Mathf.Deg2Rad * angle) * yradius + transform.position.y;


                line.SetPosition(i, new Vector3(x, y, z));

                // The templates are still active here, so the copies start active; the templates
                // are only deactivated after CreatePoints.
                var tempSphere = Instantiate(sphereObject);
                tempSphere.transform.parent = transform;
                tempSphere.transform.position = new Vector3(x, y, z);
                circlePoints.Add(tempSphere);

                var tempLightning = Instantiate(lightningObject);
                tempLightning.transform.parent = transform;
                lightningObjects.Add(tempLightning);
                angle += (360f / segments);
            }

            for (int i = 0; i < circlePoints.Count; i++)
            {
                var lightningScript = lightningObjects[i].GetComponent<LightningBoltScript>();
                if (lightningScript != null)
                {
                    if (i == circlePoints.Count - 1)
                    {
                        lightningScript.StartObject = circlePoints[i];
                        lightningScript.EndObject = circlePoints[0];

                    }
                    else
                    {
                        lightningScript.StartObject = circlePoints[i];
                        lightningScript.EndObject = circlePoints[i + 1];

                    }
                }
            }
            // The line uses world space, so its vertices keep their pre-rotation positions while
            // the child spheres and bolts turn with the transform.
            var tempRotation = transform.rotation;
            tempRotation.eulerAngles = new Vector3(90f, 0f, 90f);
            transform.rotation = tempRotation;
        }

    }
}
