/*
 * Plays the animated gacha draw scene and then hands the results to the result page. SetUp loads a
 * nut prefab sized to the number of results, fills one HeroSlot and one darkened nut per
 * GachaData, and picks sprites and particle textures by currency and rarity; Show then starts the
 * sequence. The gachaStep field gates everything: DropBean plays the intro and ends in
 * WAITFOROPEN, after which Update lets one finger drag the mouth down while the nuts grow and
 * brighten. Releasing far enough switches to EATING, builds legacy clips at runtime and starts
 * showResult, which plays break effects, opens the GACHA_RESULT page and destroys this object;
 * OnClicked_Skip jumps to that page early.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GachaController : MainUI {

	//prefab路徑
	private const string NUT_PREFAB_PATH = "Prefabs/UI/MainUI/GachaNut/GachaNut";

	/// <summary>
	/// Scale of the nut group with the mouth closed (0.8) and fully open (1); Update and the
	/// release clips interpolate between these.
	/// </summary>
	private const float RESULT_START_SCALE = 0.8f;
	private const float RESULT_END_SCALE = 1f;
	/// <summary>
	/// Seconds a full-length mouth slide takes after release; shorter remaining distances get a
	/// proportionally shorter time.
	/// </summary>
	private const float MOUTH_ANIM_TIME = 0.5f;
	/// <summary>
	/// Fraction of mouthOpenDist the finger must drag down before a release counts as opening; with
	/// the 4.0358 set in Awake, that is about 1.614 world units.
	/// </summary>
	private const float START_SHOW_RESULT = 0.4f;

	//角色頭像位置
	private const float ICON_X = -225.8f;
	private const float ICON_Y = -3.8f;
	private const float ICON_W = 90.32f;
	/// <summary>
	/// Negative so that each new row of six icons is placed below the previous one.
	/// </summary>
	private const float ICON_H = -90.5f;

	//從x:0.8->1.0顏色改變的比例，0.5代表0.5~1.0
	private const float RESULT_START_CHANGE_COLOR = 0.5f;


	private const float STAR_POS_X = 0f;
	private const float STAR_POS_Y = 4.92f;
	private const float STAR_POS_Z = -0.1f;
	private const float STAR_WIDTH = 1.44f;

	/// <summary>
	/// Number of notches the dragged mouth snaps to; showResult also compares the result count with
	/// it to decide on the third break particle.
	/// </summary>
	private const int OPEN_MOUTH_STEP = 10;

	public GameObject content;
	public Camera mCamera;
	public Animation bean;
	public List<GameObject> pattern;
	public Animation eyes1;
	public List<Animation> eyes2;
	public GameObject hand;
	public Animation tree;
	public Animation mouth;
	public Animation treeTop;
	public Animation nutScaleParent;
	public Transform nutParent;

	public List<SpriteRenderer> bottomLeaf;

	/// <summary>
	/// Set in Awake; the mouth moves only along y, from start down to end, so mouthOpenDist is
	/// positive.
	/// </summary>
	private Vector3 mouthStartPos;
	private Vector3 mouthEndPos;
	private float mouthOpenDist;

	/// <summary>
	/// Filled in SetUp with one renderer per result and cleared by reset; Update reads nutList[0]
	/// on release, so it must not be empty once dragging is possible.
	/// </summary>
	public List<SpriteRenderer> nutList;
	public GameObject breakFx;
	public GameObject light;

	public List<Sprite> beanSprite;
	public List<Sprite> bg1Sprite;
	public List<Sprite> bg2Sprite;
	public List<Sprite> leaf1Sprite;
	public List<Sprite> leaf2Sprite;
	public List<Sprite> leaf3Sprite;
	public List<Sprite> mouthSprite;
	public List<Sprite> treeSprite;
	public List<Sprite> bottomLeafSprite;

	public SpriteRenderer beanSR;
	public List<SpriteRenderer> bg1SR;
	public List<SpriteRenderer> bg2SR;
	public SpriteRenderer leaf1SR;
	public SpriteRenderer leaf2SR;
	public SpriteRenderer leaf3SR;

	public Transform resultPage;
	public List<HeroSlot> heroSlotList;//抽到的角色icon在這邊
	/// <summary>
	/// Three break particle objects used by index 0 to 2; SetUp picks their textures and showResult
	/// turns on one to three of them.
	/// </summary>
	public List<Transform> nutBreakParticleList;

	public List<Transform> currencyEffect;

	public List<Transform> currencyEyeEffect;
	public List<Transform> friendEyeEffect;
	public Button okButton;
	/// <summary>
	/// Indexed 0 to 3 by rarity band, from common to ssr, when SetUp retextures the break
	/// particles.
	/// </summary>
	public List<Texture> nutTexture;

	private UserDefine.CurrencyType currencyType;
	/// <summary>
	/// 0 for PAL currency and 1 for any other; indexes every per-currency sprite list as well as
	/// eyes2 and pattern.
	/// </summary>
	private int iGachaType;
	private List<GachaData> gachaData;
	private int count;

	public Text resultLabel;

	private int showResultIndex;
	/// <summary>
	/// Set in Awake to the latest instance; getInstance returns null before any Awake has run.
	/// </summary>
	private static GachaController instance;

	private bool isFromTutorial;

	public static GachaController getInstance(){

		return GachaController.instance;
	}

	/// <summary>
	/// 抽籤動畫每一各階段的動作
	/// </summary>
	private enum GachaStep {
		START,			//開始
		WAITFORTOUCH,	//等你握住嘴巴
		DROP,			//豆子掉下來
		WAITFOROPEN,	//等你打開嘴巴
		EATING,			//打開
		SHOWRESULT,		//顯示獲得角色
		SHOWNEWCHAR,	//顯示NEW角色
		SHOWNEWCHAREND,	//顯示NEW角色結束
		SHOWED		//顯示
	}
		
	/// <summary>
	/// Starts as START; only startGacha, DropBean and a committed release in Update move it
	/// forward.
	/// </summary>
	private GachaStep gachaStep;
	private MainUIController mainUIController;
	/// <summary>
	/// Last notch the mouth snapped to; -99 is outside the 0 to -10 range that steps take, so the
	/// first notch always plays a sound.
	/// </summary>
	private int mouthStepIndex = -99;		 
	/// <summary>
	/// World point where the current drag began; Vector2.zero means no drag is in progress.
	/// </summary>
	private Vector2 startTouchPos = Vector2.zero;
	/// <summary>
	/// Show relies on mainUIController being fetched here. mouthOpenDist is -4.6865 - (-8.7223) =
	/// 4.0358.
	/// </summary>
	void Awake(){
		GachaController.instance = this;

		mouthStartPos = new Vector3 (0.12f, -4.6865f, 0.33473f);
		mouthEndPos = new Vector3 (0.12f, -8.7223f, 0.33473f);
		mouthOpenDist = mouthStartPos.y - mouthEndPos.y;

		mCamera.orthographicSize = BattleFieldCamera.Resize (mCamera.orthographicSize);

		mainUIController = UIController.getInstance() as MainUIController;
	}

	/// <summary>
	/// Ignored before the bean drops; otherwise opens the result page with the same arguments that
	/// showResult passes and destroys this scene.
	/// </summary>
	public void OnClicked_Skip() {
		if (gachaStep == GachaStep.DROP || gachaStep == GachaStep.WAITFOROPEN || gachaStep == GachaStep.EATING) {
			Game.mainUIController.currentPage = MainUIController.MainUIPage.GACHA;
			Game.mainUIController.PageShow (MainUIController.MainUIPage.GACHA_RESULT, true, new object[] {gachaData,isFromTutorial});
			Destroy (gameObject);
		}
	}

	//給GachaUI.cs進入animation controller用的
	public void SetUp(UserDefine.CurrencyType currencyType,List<GachaData> gachaData,bool isFromTutorial =false){
		// gachaData must not be empty, and the prefab for this count must have at least count
		// children, each with a child of its own for showResult.
		this.currencyType = currencyType;
		this.gachaData = gachaData;
		this.isFromTutorial = isFromTutorial;
		count = gachaData.Count;

		// A second SetUp discards the previous nut group before reset clears nutList, so stale
		// renderers are not animated.
		if (nutParent != null) {
			Destroy(nutParent.gameObject);
		}
		reset();

		//一開始先抓nut的prefab
		nutParent = (Instantiate (Common.GetResources (NUT_PREFAB_PATH + count)) as Transform);
		nutParent.SetParent (nutScaleParent.transform);
		nutParent.localPosition = new Vector3 (0f, 0f, 0f);
		nutParent.localScale = new Vector3 (1f, 1f, 1f);

		resultLabel.text = string.Format(StringDefine.GACHA_RESULT_TEXT,count);//抓語言
		for(int i = 0; i < count; i++) {
			// Slots are added on demand by cloning slot 0 under the same parent; slots left over
			// from a larger earlier draw stay in the list, hidden by reset.
			if (i >= heroSlotList.Count) {
				HeroSlot goodSlot = Instantiate (heroSlotList [0]);
				goodSlot.transform.SetParent (heroSlotList [0].transform.parent);
				goodSlot.transform.localScale = heroSlotList [0].transform.localScale;

				heroSlotList.Add (goodSlot);
			}
			// Slot i goes to column i % 6 and row i / 6; e.g. slot 7 lands at (-225.8 + 90.32,
			// -3.8 - 90.5) = (-135.48, -94.3).
			Vector3 v = new Vector3 (ICON_X + ICON_W * (i % 6), ICON_Y + ICON_H * (i / 6), 0f); //用這個決定xy軸的值
			heroSlotList [i].transform.localPosition = v;
			heroSlotList [i].charIcon.sprite = UIResource.GetHeroIconSprite (gachaData[i].heroInfo.cardNo);
			heroSlotList [i].bg.sprite = UIResource.GetRankBgSprite (gachaData[i].heroInfo.rarity);
			heroSlotList [i].elementIcon.sprite = UIResource.GetHeroesElementIconSprite (gachaData[i].heroInfo);

			heroSlotList [i].starLabel.text = UIResource.getStarText(gachaData[i].heroInfo.rarity);

			// FavIcon is shown only for characters flagged as new.
			heroSlotList[i].FavIcon.gameObject.SetActive(gachaData[i].isNew);
		}

		for (int i = 0; i < count; i++) {
			Transform nut = nutParent.GetChild (i);
			SpriteRenderer nutSR = nut.GetComponent<SpriteRenderer> ();

			nutSR.sprite = UIResource.getSeedResultSprite(gachaData[i].heroInfo.rarity);

			// Nuts start black; dragging raises all three channels together toward white.
			nutSR.color = new Color (0f, 0f, 0f);

			nutList.Add (nutSR);
		}

		// Records which rarity bands occur: ranks 1 and 2 count as common, 3 as rare, 4 as super
		// rare and 5 as ssr; other values set no flag.
		bool hasCommon = false, hasRare = false, hasSuperRare = false, hasSsr = false;
		foreach(GachaData gd in gachaData) {
			switch(gd.heroInfo.rarity) {
			case 1:
			case 2:
				hasCommon = true;
				break;
			case 3:
				hasRare = true;
				break;
			case 4:
				hasSuperRare = true;
				break;
			case 5:
				hasSsr = true;
				break;
			}
		}
		// All three particles first take the highest band's texture, then particle 0 (and, under
		// ssr, particle 1) is overridden by a lower band that is present, so mixed draws show
		// several nut colours. Example: ranks {2, 5} give particle 0 the common texture and
		// particles 1 and 2 the ssr texture. With no flag set, the textures are left unchanged.
		if (hasSsr) {
			nutBreakParticleList [0].GetComponent<Renderer> ().material.mainTexture = nutTexture [3];
			nutBreakParticleList [1].GetComponent<Renderer> ().material.mainTexture = nutTexture [3];
			nutBreakParticleList [2].GetComponent<Renderer> ().material.mainTexture = nutTexture [3];
			if (hasCommon) {
				nutBreakParticleList [0].GetComponent<Renderer> ().material.mainTexture = nutTexture [0];
			} else if(hasRare) {
				nutBreakParticleList [0].GetComponent<Renderer> ().material.mainTexture = nutTexture [1];
			}

			if (hasSuperRare) {
				nutBreakParticleList [1].GetComponent<Renderer> ().material.mainTexture = nutTexture [2];
			}
		} else if(hasSuperRare) {
			nutBreakParticleList [0].GetComponent<Renderer> ().material.mainTexture = nutTexture [2];
			nutBreakParticleList [1].GetComponent<Renderer> ().material.mainTexture = nutTexture [2];
			nutBreakParticleList [2].GetComponent<Renderer> ().material.mainTexture = nutTexture [2];
			if (hasCommon) {
				nutBreakParticleList [0].GetComponent<Renderer> ().material.mainTexture = nutTexture [0];
			}
			if (hasRare) {
				nutBreakParticleList [0].GetComponent<Renderer> ().material.mainTexture = nutTexture [1];
			}
		} else if(hasRare) {
			nutBreakParticleList [0].GetComponent<Renderer> ().material.mainTexture = nutTexture [1];
			nutBreakParticleList [1].GetComponent<Renderer> ().material.mainTexture = nutTexture [1];
			nutBreakParticleList [2].GetComponent<Renderer> ().material.mainTexture = nutTexture [1];
			if (hasCommon) {
				nutBreakParticleList [0].GetComponent<Renderer> ().material.mainTexture = nutTexture [0];
			}
		} else if(hasCommon) {
			nutBreakParticleList [0].GetComponent<Renderer> ().material.mainTexture = nutTexture [0];
			nutBreakParticleList [1].GetComponent<Renderer> ().material.mainTexture = nutTexture [0];
			nutBreakParticleList [2].GetComponent<Renderer> ().material.mainTexture = nutTexture [0];
		}

		iGachaType = currencyType == UserDefine.CurrencyType.PAL ? 0 : 1;
		beanSR.sprite = beanSprite [iGachaType];
		foreach (SpriteRenderer sr in bg1SR) {
			sr.sprite = bg1Sprite [iGachaType];
		}
		foreach (SpriteRenderer sr in bg2SR) {
			sr.sprite = bg2Sprite [iGachaType];
		}
		leaf1SR.sprite = leaf1Sprite [iGachaType];
		leaf2SR.sprite = leaf2Sprite [iGachaType];
		leaf3SR.sprite = leaf3Sprite [iGachaType];

		mouth.GetComponent<SpriteRenderer> ().sprite = mouthSprite [iGachaType];
		tree.GetComponent<SpriteRenderer> ().sprite = treeSprite [iGachaType];
		foreach (SpriteRenderer sr in bottomLeaf) {
			sr.sprite = bottomLeafSprite [iGachaType];
		}

		foreach (Transform curEffect in currencyEffect) {
			// The extra currency effects are shown only for DIAMOND draws.
			curEffect.gameObject.SetActive (currencyType == UserDefine.CurrencyType.DIAMOND);
		}
	}

	public override void PlayBackgroundMusic(){
		AudioController.PlayBGM ("Sounds/SFX Master/ogg/Music/Heroes Flick Tree Lottery Music", true, 0f);
		AudioController.PlayBGM ("Sounds/SFX Master/ogg/UI/Gacha/background_bird_ambience", true, 0f,1);
	}

	/// <summary>
	/// SetUp must have run first, since the intro uses iGachaType and the nut list.
	/// </summary>
	public override void Show(){
		mainUIController.HidePlayerInfo (true, true);
		startGacha ();
	}

	/// <summary>
	/// Returns effects, eyes, slots and button to the pre-draw look: eyes1 is squashed to 0.375
	/// height, and eyes2 is transparent and inactive until DropBean turns it on.
	/// </summary>
	private void reset(){
		pattern [0].SetActive (false);
		pattern [1].SetActive (false);
		breakFx.SetActive (false);
		foreach (Transform t in nutBreakParticleList) {
			t.gameObject.SetActive (false);
		}
		hand.SetActive (false);
		resultPage.gameObject.SetActive (false);
		light.SetActive (true);
		eyes2 [0].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0f);
		eyes2 [1].GetComponent<SpriteRenderer> ().color = new Color (1f, 1f, 1f, 0f);
		eyes1.transform.localScale = new Vector3 (1f, 0.375f, 1f);
		treeTop.gameObject.SetActive (false);
		eyes2 [0].gameObject.SetActive (false);
		eyes2 [1].gameObject.SetActive (false);
		foreach (HeroSlot hs in heroSlotList) {
			hs.gameObject.SetActive (false);
		}
		nutList.Clear ();
		foreach (Transform curEffect in currencyEyeEffect) {
			curEffect.gameObject.SetActive (false);
		}
		foreach (Transform curEffect in friendEyeEffect) {
			curEffect.gameObject.SetActive (false);
		}
		okButton.gameObject.SetActive (false);
	}

	/// <summary>
	/// Restores the player info hidden in Show, then destroys this object.
	/// </summary>
	public override void Hide(){
		mainUIController.ShowPlayerInfo (true, true, true);
		content.SetActive (false);
		Destroy (gameObject);
	}

	private void startGacha(){
		mCamera.enabled = true;
		// Update ignores touches in WAITFORTOUCH, so no drag can start until DropBean moves on to
		// WAITFOROPEN.
		gachaStep = GachaStep.WAITFORTOUCH;
		mCamera.transform.localPosition = new Vector3 (0f, 13f, -10f);
		content.SetActive(true);

		bean.Play ("beanShake");
		StartCoroutine (DropBean ());
	}

	void Update(){
		if (gachaStep != GachaStep.WAITFORTOUCH && gachaStep != GachaStep.WAITFOROPEN) {
			return;
		}
		// Only frames with exactly one touch are handled, so a drag neither moves nor ends while
		// Common reports a different count.
		if (Common.GetTouchCount () == 1 && gachaStep == GachaStep.WAITFOROPEN) {
			//抓取碰到的位置來活動動畫
			Vector2 touchPos = Common.GetTouchPosition (0);
			touchPos = mCamera.ScreenToWorldPoint (touchPos);

			// On the first touch, the hint hand hides and the tree animation stops even for a
			// touch outside the box. A drag begins only inside x (-4.5, 4.5) and y (-4, 2); any
			// release clips still playing are stopped, so the drag continues from their current
			// values.
			if (startTouchPos == Vector2.zero) {
				//點下第一下動作
				hand.SetActive (false);

				if (tree.GetComponent<Animation> ().isPlaying) {
					tree.GetComponent<Animation> ().Stop ();
				}

				if (touchPos.x > -4.5f && touchPos.x < 4.5f && touchPos.y > -4f && touchPos.y < 2f) {
					startTouchPos = touchPos;

					if (mouth.GetComponent<Animation> ().isPlaying) {
						mouth.GetComponent<Animation> ().Stop ();
						nutScaleParent.GetComponent<Animation> ().Stop ();
						foreach (SpriteRenderer sr in nutList) {
							sr.GetComponent<Animation> ().Stop ();
						}
					}

					if (currencyType == UserDefine.CurrencyType.DIAMOND) {
						foreach (Transform curEffect in currencyEyeEffect) {
							curEffect.gameObject.SetActive (true);
						}
					} else {
						foreach (Transform curEffect in friendEyeEffect) {
							curEffect.gameObject.SetActive (true);
						}

					}

				}
			} else {

				//點第二下以後
				float dy = startTouchPos.y - touchPos.y;

				// On release the mouth either commits to opening or springs back, and runtime
				// clips animate mouth position, nut scale and nut colour from their current values
				// to the chosen end.
				if (Common.IsTouchUp ()) {
					float endY;
					float endScale;
					float endColor;
					// Example: a 2.0-unit drag exceeds 4.0358 × 0.4 ≈ 1.614 and opens; a 1.0-unit
					// drag springs back and hides the eye effects that the touch turned on.
					if (dy > mouthOpenDist * START_SHOW_RESULT) {

						gachaStep = GachaStep.EATING;
						endY = mouthEndPos.y;
						endScale = RESULT_END_SCALE;
						endColor = 1f;
						AudioController.Play ("Sounds/SFX Master/ogg/UI/Gacha/tree_mouth_slide_down");
						AudioController.Play ("Sounds/SFX Master/ogg/UI/Gacha/tree_mouth_pushes_up", 0.75f);
					} else {
						endY = mouthStartPos.y;
						endScale = RESULT_START_SCALE;
						endColor = 0f;
						if (currencyType == UserDefine.CurrencyType.DIAMOND) {
							foreach (Transform curEffect in currencyEyeEffect) {
								curEffect.gameObject.SetActive (false);
							}
						} else {
							foreach (Transform curEffect in friendEyeEffect) {
								curEffect.gameObject.SetActive (false);
							}
						}
					}
					// Clearing the start point lets the next touch begin a fresh drag.
					startTouchPos = Vector2.zero;

					float startY = mouth.transform.localPosition.y;
					float startScale = nutScaleParent.transform.localScale.x;
					// All nuts hold the same grey in this code, so the first nut stands for them
					// all.
					float startColor = nutList [0].color.r;

					// Time scales with the remaining distance: a mouth at -6.7 opening to -8.7223
					// takes 2.0223 / 4.0358 × 0.5 ≈ 0.25 s. When springing back the difference is
					// negative, so anim_time takes its absolute value.
					float anim_time = (startY - endY) / mouthOpenDist * MOUTH_ANIM_TIME;
					float originalAnimTime = anim_time;
					anim_time = anim_time<0?-anim_time:anim_time;

					AnimationCurve ac = new AnimationCurve ();
					AnimationCurve ac2 = new AnimationCurve ();
					AnimationCurve ac3 = new AnimationCurve ();
					ac.AddKey (0f, 0.12f);
					ac.AddKey (anim_time, 0.12f);

					ac2.AddKey (0f, startY);
					ac2.AddKey (anim_time, endY);

					ac3.AddKey (0f, 0.33473f);
					ac3.AddKey (anim_time, 0.33473f);

					// When opening, the mouth holds at the bottom for 1 s and then returns to
					// mouthStartPos in 0.1 s; e.g. 0.25 + 1 + 0.1 = 1.35 s is what showResult
					// waits.
					if (gachaStep == GachaStep.EATING) {
						//getNut
						float time = 1f;
						originalAnimTime += time;
						ac.AddKey (originalAnimTime, 0.12f);
						ac2.AddKey (originalAnimTime, endY);
						ac3.AddKey (originalAnimTime, 0.33473f);

						float time2 = 0.1f;
						originalAnimTime += time2;
						ac.AddKey (originalAnimTime, 0.12f);
						ac2.AddKey (originalAnimTime, mouthStartPos.y);
						ac3.AddKey (originalAnimTime, 0.33473f);
						StartCoroutine (showResult (originalAnimTime));
					}

					// Legacy clips are needed to play through the Animation component; the empty
					// path targets the component's own object, and x and z are held at the mouth's
					// fixed values.
					AnimationClip myClip = new AnimationClip ();
					myClip.legacy = true;
					myClip.SetCurve ("", typeof(Transform), "localPosition.x", ac);
					myClip.SetCurve ("", typeof(Transform), "localPosition.y", ac2);
					myClip.SetCurve ("", typeof(Transform), "localPosition.z", ac3);
					mouth.GetComponent<Animation> ().AddClip (myClip, "anim");
					mouth.GetComponent<Animation> ().Play ("anim");


					Animation nutAnim = nutScaleParent.GetComponent<Animation> ();
					AnimationCurve ac4 = new AnimationCurve ();
					AnimationCurve ac5 = new AnimationCurve ();
					ac4.AddKey (0f, startScale);
					ac4.AddKey (anim_time, endScale);
					ac5.AddKey (0f, 1f);
					ac5.AddKey (anim_time, 1f);

					AnimationClip nutClip = new AnimationClip ();
					nutClip.legacy = true;
					nutClip.SetCurve ("", typeof(Transform), "localScale.x", ac4);
					nutClip.SetCurve ("", typeof(Transform), "localScale.y", ac4);
					// Z scale stays 1 while x and y share one curve.
					nutClip.SetCurve ("", typeof(Transform), "localScale.z", ac5);
					nutAnim.AddClip (nutClip, "anim");
					nutAnim.Play ("anim");

					AnimationCurve ac6 = new AnimationCurve ();
					ac6.AddKey (0f, startColor);
					ac6.AddKey (anim_time, endColor);

					AnimationClip nutClip2 = new AnimationClip ();
					nutClip2.legacy = true;
					// One curve drives r, g and b, so the nuts stay grey while fading; alpha is
					// not animated.
					nutClip2.SetCurve ("", typeof(SpriteRenderer), "m_Color.r", ac6);
					nutClip2.SetCurve ("", typeof(SpriteRenderer), "m_Color.g", ac6);
					nutClip2.SetCurve ("", typeof(SpriteRenderer), "m_Color.b", ac6);
					foreach (SpriteRenderer sr in nutList) {
						// When opening, each nut waits until 1 s after the slide ends, then moves
						// for 0.2 s by a random offset: x by -0.5 to 0.5, and y up by 4.5 to 7.5.
						if (gachaStep == GachaStep.EATING) {
							float time3 = anim_time + 1f;
							float time4 = 0.2f;

							Vector3 pos = sr.transform.localPosition;
							float addX = Random.value * 1.0f - 0.5f;
							float addY = Random.value * 3.0f - 1.5f + 6.0f;
							Vector3 endPos = new Vector3 (pos.x + addX, pos.y + addY, pos.z);

							AnimationCurve ac7 = new AnimationCurve ();
							AnimationCurve ac8 = new AnimationCurve ();
							AnimationCurve ac9 = new AnimationCurve ();
							ac7.AddKey (0f, pos.x);
							ac7.AddKey (time3, pos.x);
							ac7.AddKey (time3 + time4, endPos.x);
							ac8.AddKey (0f, pos.y);
							ac8.AddKey (time3, pos.y);
							ac8.AddKey (time3 + time4, endPos.y);
							ac9.AddKey (0f, pos.z);
							ac9.AddKey (time3, pos.z);
							ac9.AddKey (time3 + time4, endPos.z);

							nutClip2.SetCurve ("", typeof(Transform), "localPosition.x", ac7);
							nutClip2.SetCurve ("", typeof(Transform), "localPosition.y", ac8);
							nutClip2.SetCurve ("", typeof(Transform), "localPosition.z", ac9);
						}

						sr.GetComponent<Animation> ().AddClip (nutClip2, "anim");
						sr.GetComponent<Animation> ().Play ("anim");
					}
				} else {
					// While the finger is held, the mouth follows it, clamped between start and
					// end. Inside that range it snaps to notches of 0.40358 units. Example: dy 1.0
					// gives y -5.6865, so step (int)(-2.478) = -2 and animY = -5.49366; truncation
					// toward zero keeps the mouth at or above the finger.
					float y = mouthStartPos.y - dy;
					float animY = y;
					if (y > mouthStartPos.y ) {
						y = mouthStartPos.y;
						animY = y;
					} else if(y < mouthEndPos.y ) {
						y = mouthEndPos.y;
						animY = y;
					} else {
						int step = (int)((y - mouthStartPos.y) / (mouthOpenDist / OPEN_MOUTH_STEP));
						if (step != mouthStepIndex) {
							// (int)(Random.value × 10000) % 8 + 1 yields 1 to 8, picking one of
							// eight numbered sounds each time the notch changes.
							AudioController.Play ("Sounds/SFX Master/ogg/UI/Gacha/tree_mouth_move_0" + ((int)(Random.value * 10000) % 8 + 1));
						}
						animY = step * (mouthOpenDist / OPEN_MOUTH_STEP) + mouthStartPos.y;
						mouthStepIndex = step;
					}
					mouth.transform.localPosition = new Vector3 (0.12f, animY, 0.33473f);
					// Scale and colour use the unsnapped y: nothing changes over the first half of
					// the drag, then percent climbs from 0 to 1. Example: three quarters down
					// gives (0.75 - 0.5) / 0.5 = 0.5, so scale 0.9 and grey 0.5.
					float percent = (mouthStartPos.y - y) / mouthOpenDist;
					if (percent < RESULT_START_CHANGE_COLOR) {
						percent = 0f;
					} else {
						percent = (percent - RESULT_START_CHANGE_COLOR) / RESULT_START_CHANGE_COLOR;
					}
					float scale = RESULT_START_SCALE + (RESULT_END_SCALE - RESULT_START_SCALE) * percent;

					nutScaleParent.transform.localScale = new Vector3 (scale, scale, 1f);
					foreach (SpriteRenderer sr in nutList) {
						sr.color = new Color (percent, percent, percent);
					}
				}
			}
		}
	}

	/// <summary>
	/// Intro timed with fixed waits of about 4.3 s in all. It sets DROP after 0.5 s, which makes
	/// Skip usable, and WAITFOROPEN only at the end. At that point the nut group is set to
	/// RESULT_START_SCALE, so drags start from the closed look.
	/// </summary>
	IEnumerator DropBean(){		
		yield return new WaitForSeconds (0.5f);

		gachaStep = GachaStep.DROP;

		bean.Play ("beanDrop");

		if (currencyType == UserDefine.CurrencyType.DIAMOND) {
			AudioController.Play ("Sounds/SFX Master/ogg/UI/Gacha/tree_diamond_gacha");
		} else {
			AudioController.Play ("Sounds/SFX Master/ogg/UI/Gacha/tree_seed_gacha");
		}

		yield return new WaitForSeconds (0.6f);

		treeTop.gameObject.SetActive (true);
		treeTop.Play("treeTopGlow");

		yield return new WaitForSeconds (0.6f);

		mCamera.GetComponent<Animation> ().Play ("cameraPlanDown");
		tree.Play ("treeMove");

		yield return new WaitForSeconds (0.7f);

		eyes1.Play ("eye_open");
		yield return new WaitForSeconds (0.2f);

		// iGachaType from SetUp chooses which eye and pattern appear.
		eyes2 [iGachaType].gameObject.SetActive(true);
		yield return new WaitForSeconds (0.5f);
		pattern [iGachaType].gameObject.SetActive (true);
		yield return new WaitForSeconds (1f);
		hand.SetActive (true);

		yield return new WaitForSeconds (0.2f);

		gachaStep = GachaStep.WAITFOROPEN;

		nutScaleParent.transform.localScale = new Vector3(RESULT_START_SCALE, RESULT_START_SCALE, 1f);
	}

	/// <summary>
	/// Shows each nut's first child at once, then waits out the release animation plus 0.05 s
	/// before the break effect. A count above 5 adds particle 1 and a count above 10 adds particle
	/// 2, e.g. a 10-draw uses particles 0 and 1. After 1 more second it opens the result page with
	/// gachaData and destroys this object.
	/// </summary>
	IEnumerator showResult(float totalAnimTime){		
		foreach (SpriteRenderer sr in nutList) {
			sr.transform.GetChild(0).gameObject.SetActive(true);
		}

		yield return new WaitForSeconds (totalAnimTime);

		yield return new WaitForSeconds (0.05f);		//抓NUT裡面的特效時間時間

		breakFx.SetActive (true);
		nutBreakParticleList [0].gameObject.SetActive (true);
		if (count > 5) {
			nutBreakParticleList [1].gameObject.SetActive (true);
		}
		if (count > OPEN_MOUTH_STEP) {
			nutBreakParticleList [2].gameObject.SetActive (true);
		}

		yield return new WaitForSeconds (1f);
		light.SetActive (false);
		Game.mainUIController.PageShow (MainUIController.MainUIPage.GACHA_RESULT, true, new object[] {gachaData,isFromTutorial});
		Destroy (gameObject);


		resultPage.gameObject.SetActive (true);
	}

	private void showNewChar(bool directOut = false){
		mCamera.enabled = false;
		resultPage.gameObject.SetActive (false);
		gachaStep = GachaStep.SHOWNEWCHAR;
	}
}
