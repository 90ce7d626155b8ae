using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The look of a coin on the field: its face sprite (normal or hurt), its attack range circles
/// (rangeFactor and rangeFactor2 across) and the "can attack" mark. Every live one is known, so
/// the range circles can be re-sorted in depth together.
/// </summary>
public class CoinsDisplayControl : MonoBehaviour
{
	public enum FaceType
	{
		NORMAL = 0,
		HURT,
		ATTACK,
		DIE,
	}

	/// <summary>Parent of the coin's pictures.</summary>
	public Transform displayer;
	public SpriteRenderer CoinFaceSprite;
	public Sprite normalFace;
	public Sprite hurtFace;
	/// <summary>Circle of the attack range (scaled to rangeFactor).</summary>
	public Transform rangeDisplay;
	/// <summary>Circle of the second range (scaled to rangeFactor2).</summary>
	public Transform rangeDisplay2;
	/// <summary>The mark shown while the coin can attack (its turn, or a touch).</summary>
	public Transform canAttackMark;

	public FaceType currentFaceType = FaceType.NORMAL;
	protected Transform bossSkillRange;
	protected bool showingCanAttack;

	static readonly List<CoinsDisplayControl> all = new List<CoinsDisplayControl>();

	/// <summary>
	/// Any live display control (they all share the depth sorting of the range circles).
	/// </summary>
	public static CoinsDisplayControl GetInstance()
	{
		for (int i = all.Count - 1; i >= 0; i--)
		{
			if (all[i] == null)
				all.RemoveAt(i);
		}
		return all.Count > 0 ? all[0] : null;
	}

	protected virtual void Awake()
	{
		if (!all.Contains(this))
			all.Add(this);
	}

	protected virtual void OnDestroy()
	{
		all.Remove(this);
	}

	public void SetFace(FaceType face)
	{
		currentFaceType = face;
		if (CoinFaceSprite == null)
			return;
		Sprite sprite = face == FaceType.HURT ? hurtFace : normalFace;
		if (sprite != null)
			CoinFaceSprite.sprite = sprite;
	}

	/// <summary>
	/// Scales the range circles to the coin's ranges (diameters, in units), undoing the coin's
	/// own scale.
	/// </summary>
	public void SetRange(float range, float range2)
	{
		float parentScale = transform.lossyScale.x != 0 ? transform.lossyScale.x : 1f;
		if (rangeDisplay != null)
			rangeDisplay.localScale = new Vector3(range / parentScale, range / parentScale, 1f);
		if (rangeDisplay2 != null)
			rangeDisplay2.localScale = new Vector3(range2 / parentScale, range2 / parentScale, 1f);
	}

	public void DisplayCanAttack()
	{
		showingCanAttack = true;
		if (canAttackMark != null)
			canAttackMark.gameObject.SetActive(true);
		if (rangeDisplay != null)
			rangeDisplay.gameObject.SetActive(true);
	}

	public void HideCanAttack()
	{
		showingCanAttack = false;
		if (canAttackMark != null)
			canAttackMark.gameObject.SetActive(false);
		if (rangeDisplay != null)
			rangeDisplay.gameObject.SetActive(false);
	}

	/// <summary>
	/// Keeps a boss skill range drawn under the coin.
	/// </summary>
	public void setBossSkillRange(Transform range)
	{
		bossSkillRange = range;
		UpdatedRangeDisplayDepth();
	}

	/// <summary>
	/// The range circles of every coin sit just behind the coins (z above theirs), the shown one
	/// in front of the hidden ones.
	/// </summary>
	public void UpdatedRangeDisplayDepth()
	{
		foreach (CoinsDisplayControl c in all)
		{
			if (c == null)
				continue;
			c.placeBehind(c.rangeDisplay, 0.5f);
			c.placeBehind(c.rangeDisplay2, 0.6f);
			c.placeBehind(c.bossSkillRange, 0.7f);
		}
	}

	void placeBehind(Transform t, float offset)
	{
		if (t == null)
			return;
		Vector3 p = t.position;
		p.z = transform.position.z + offset;
		t.position = p;
	}
}
