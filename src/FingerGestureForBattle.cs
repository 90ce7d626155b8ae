using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The player's finger on the battle field. Pulling back and letting go flicks the acting hero
/// the opposite way, with a strength from the pull's length; a short touch is a tap (an effect,
/// or a mark in hunting). Input only counts while enabled (the scene enables it when a hero
/// waits for its flick).
/// </summary>
public class FingerGestureForBattle : MonoBehaviour
{
	static FingerGestureForBattle mInstance;

	public static FingerGestureForBattle getInstance()
	{
		if (mInstance == null)
			mInstance = new GameObject("FingerGestureForBattle").AddComponent<FingerGestureForBattle>();
		return mInstance;
	}

	/// <summary>
	/// Pull length (world units) below which a touch is a tap.
	/// </summary>
	public float minDrag = 0.3f;
	/// <summary>
	/// Pull length that gives full strength.
	/// </summary>
	public float maxDrag = 4f;
	/// <summary>
	/// Seconds a pull must be held to count as a held flick.
	/// </summary>
	public float holdTime = 1f;

	bool inputEnabled;
	bool dragging;
	Vector2 startPos;
	float startTime;
	Vector2 aimPos;

	public bool isEnabled {
		get { return inputEnabled; }
	}

	public bool isDragging {
		get { return dragging; }
	}

	void Awake()
	{
		mInstance = this;
	}

	void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	public void SetEnable()
	{
		inputEnabled = true;
	}

	public void SetDisable()
	{
		inputEnabled = false;
		dragging = false;
	}

	/// <summary>
	/// Drops a pull in progress (the acting hero changed).
	/// </summary>
	public void ResetHeroMoveInput()
	{
		dragging = false;
	}

	/// <summary>
	/// Drops a pull in progress and takes input again (after a cancelled skill).
	/// </summary>
	public void ResetHeroMoveInput2()
	{
		dragging = false;
		inputEnabled = true;
	}

	Vector2 WorldPoint(Vector3 screen)
	{
		Camera cam = BattleFieldCamera.getInstance().battleFieldCamera;
		Vector3 w = cam != null ? cam.ScreenToWorldPoint(screen) : screen;
		return new Vector2(w.x, w.y);
	}

	void Update()
	{
		TempSceneController scene = TempSceneController.GetInstance();
		if (scene != null && scene.roundState == BattleProcess.RoundStates.SHOWOUTSKILLRANGE && scene.canAction())
		{
			// While a super skill's range shows, the finger aims it.
			if (Input.GetMouseButtonDown(0))
				aimPos = WorldPoint(Input.mousePosition);
			if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
				Aim(Input.mousePosition);
			return;
		}
		if (Input.GetMouseButtonDown(0))
			TouchDown(WorldPoint(Input.mousePosition));
		else if (Input.GetMouseButtonUp(0))
			TouchUp(WorldPoint(Input.mousePosition));
	}

	/// <summary>
	/// The finger at a screen point aims the super skill whose range shows: it turns the range, or
	/// moves it by as much as the finger moved on the field.
	/// </summary>
	public void Aim(Vector2 screenPos)
	{
		Vector2 worldPos = WorldPoint(screenPos);
		TempSceneController.GetInstance().GetComponent<SuperSkillsController>().onTouch(screenPos, worldPos - aimPos);
		aimPos = worldPos;
	}

	/// <summary>
	/// A finger went down at a world point of the field.
	/// </summary>
	public void TouchDown(Vector2 worldPos)
	{
		if (!inputEnabled)
			return;
		TempSceneController scene = TempSceneController.GetInstance();
		if (scene == null || !scene.canAction())
			return;
		dragging = true;
		startPos = worldPos;
		startTime = Time.time;
	}

	/// <summary>
	/// The finger left the field at a world point: a flick when pulled far enough, else a tap.
	/// </summary>
	public void TouchUp(Vector2 worldPos)
	{
		TempSceneController scene = TempSceneController.GetInstance();
		if (!dragging || scene == null)
		{
			if (scene != null)
				scene.onPlayTapEffect(worldPos);
			return;
		}
		dragging = false;
		Vector2 pull = startPos - worldPos;
		if (pull.magnitude < minDrag)
		{
			scene.onPlayTapEffect(worldPos);
			return;
		}
		float flickTime = Time.time - startTime;
		Vector2 dir = pull.normalized;
		float speed = Mathf.Clamp01(pull.magnitude / maxDrag);
		// The pull went toward the lower right, so the hero goes up and to the left.
		bool leftUp = dir.x < 0f && dir.y > 0f;
		scene.GetFlick((ObscuredVector2)dir, (ObscuredFloat)speed, (ObscuredFloat)flickTime, (ObscuredBool)leftUp, flickTime >= holdTime);
	}
}
