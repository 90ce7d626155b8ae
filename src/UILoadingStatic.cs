/*
 * Adopts a UILoading: SetLoading stores it and reparents it under this object at a fixed local
 * position.
 */
using UnityEngine;

public class UILoadingStatic : MonoBehaviour {
	public Camera myCamera;
	public UILoading myLoading;
	public Canvas myCanvas;

	void Awake () {
	}

	public void SetLoading (UILoading theLoading) {
		myLoading = theLoading;
		theLoading.transform.SetParent (transform);
		theLoading.transform.localPosition = new Vector3 (0, 0, -8);
	}
}
