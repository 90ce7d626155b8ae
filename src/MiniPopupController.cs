/*
 * Every physics step, moves targetObject to the mouse position, mapped through this rect with the
 * main UI camera, so the image tracks the pointer.
 */
using UnityEngine;
using UnityEngine.UI;

public class MiniPopupController : iMono {

    public Image targetObject;
    
    
    void FixedUpdate()
    {
        Vector2 localPoint;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            this.rectTransform,
            Input.mousePosition, Game.mainUIController.mCamera,
            out localPoint);

        targetObject.transform.position = this.transform.TransformPoint(localPoint);
    }
}
