using UnityEngine;

/// <summary>
/// Sits on the display object of a rectangle attack range and sizes it: the rectangle reaches
/// range1 forward and is range2 wide. When the display has an edge child (its second child), the
/// edge material gets the width/length ratio so the border keeps an even thickness when stretched.
/// </summary>
public class SetUpRangeDisplay : MonoBehaviour
{
	public void SetUp(float range1, float range2)
	{
		transform.localScale = new Vector3(range2, range1, 1f);
		if (transform.childCount > 1 && range1 != 0f)
		{
			Renderer edge = transform.GetChild(1).GetComponent<Renderer>();
			if (edge != null)
			{
				edge.material.SetFloat("_ratio", range2 / range1);
			}
		}
	}
}
