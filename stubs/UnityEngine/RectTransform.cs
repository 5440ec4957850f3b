// Stand-in for UnityEngine.RectTransform and RectTransformUtility (plain engine stand-in): the UI
// layout values the code sets and reads. The rect follows from sizeDelta, pivot and the anchors'
// share of the parent rect (a root screen-space canvas spans the screen); no layout engine runs.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (parent is RectTransform parentRect)
                {
                    Vector2 parentSize = parentRect.rect.size;
                    size += Vector2.Scale(parentSize, anchorMax - anchorMin);
                }
                else
                {
                    Canvas canvas = GetComponent<Canvas>();
                    if (canvas != null && canvas.renderMode != RenderMode.WorldSpace) size = new Vector2(Screen.width, Screen.height);
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>The lower left corner relative to the lower left anchor.</summary>
        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        /// <summary>The upper right corner relative to the upper right anchor.</summary>
        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        /// <summary>Fills _fourCornersArray with the rect's corners in world space: bottom left, top left, top right, bottom right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            if (fourCornersArray == null || fourCornersArray.Length < 4)
            {
                Debug.LogError("Calling GetWorldCorners with an array that is null or has less than 4 elements.");
                return;
            }
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// Where the screen point, seen through _cam (or straight on for an overlay canvas when
        /// _cam is null, where world units are pixels), meets the rect's plane; false if it
        /// misses the plane.
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            Ray ray = cam != null ? cam.ScreenPointToRay(screenPoint) : new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out float enter)) return false;
            worldPoint = ray.GetPoint(enter);
            return true;
        }

        /// <summary>The screen point in the rect's local space (see ScreenPointToWorldPointInRectangle).</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out Vector3 worldPoint)) return false;
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }
    }
}
