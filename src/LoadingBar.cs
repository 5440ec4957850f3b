/*
 * Animates a RectTransform's right anchor, starting from empty, toward the last value given to
 * SetLoadingBar. The anchor moves at speed units per second, so with speed 1 going from 0 to 0.5
 * takes half a second.
 */
using UnityEngine;

public class LoadingBar : MonoBehaviour {

    public RectTransform rect;
    public float speed = 1f;
    private float target;

    private void Awake(){
        if(rect != null)
            rect.anchorMax = Vector2.up;
    }
    public void SetLoadingBar(float _percent){
        target = _percent;
    }

    private void LateUpdate(){
        if(rect != null)
            rect.anchorMax = Vector2.MoveTowards(rect.anchorMax, new Vector2(target, 1), Time.deltaTime * speed);
    }

}
