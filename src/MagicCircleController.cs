using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// The magic circles on the field: the stage's functional areas and the circles super skills
/// lay. A hero standing in a circle at the end of a round gets its effect (attack or defence up,
/// healing, poison, the element circles of skills). Circles of a group with a percentage show at
/// random and are drawn again each round; circles with turns run out.
/// </summary>
public class MagicCircleController : MonoBehaviour
{
	class Circle
	{
		public FunctionalAreaServerData area;
		public bool isHero;
		public Nature.Element element;
		public int teamID;
		public float param2;
		public int remainTurn;
		public bool isShowing = true;
		public GameObject obj;
	}

	readonly List<Circle> circles = new List<Circle>();
	readonly List<MonsterMagicCircleData> monsterCircles = new List<MonsterMagicCircleData>();

	public bool isRandomMagicCircleShowing;
	/// <summary>
	/// How many times the random circles were drawn again.
	/// </summary>
	public int reRanMagicCircle;
	/// <summary>
	/// Team slot of the hero whose six-star circle was laid last (-1: none).
	/// </summary>
	public int sixStarSuperSkillTeamID = -1;

	/// <summary>
	/// Lays the functional areas of the stage (hidden until showMagicCircle).
	/// </summary>
	public void setup(List<FunctionalAreaServerData> areas)
	{
		removeAllMagicCircle();
		if (areas == null)
			return;
		foreach (FunctionalAreaServerData a in areas)
		{
			Circle c = new Circle();
			c.area = a;
			c.remainTurn = a.turn;
			c.obj = CreateObject(a);
			c.isShowing = false;
			c.obj.SetActive(false);
			circles.Add(c);
		}
	}

	static GameObject CreateObject(FunctionalAreaServerData a)
	{
		GameObject prefab = Resources.Load<GameObject>("EffectsFX/Prefabs/MagicCircle/MagicCircle_" + a.type);
		GameObject go = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject("MagicCircle_" + a.type);
		go.transform.position = new Vector3(a.position.x, a.position.y, 0.5f);
		float d = a.radius * 2f;
		go.transform.localScale = new Vector3(d, d, 1f);
		return go;
	}

	static bool IsRandom(Circle c)
	{
		return !c.isHero && c.area.percentage > 0 && c.area.percentage < 100;
	}

	/// <summary>
	/// Shows the stage circles; random ones only when drawn (or none when randomMagicCircle is
	/// false).
	/// </summary>
	public void showMagicCircle(bool randomMagicCircle)
	{
		isRandomMagicCircleShowing = randomMagicCircle;
		foreach (Circle c in circles)
		{
			if (IsRandom(c))
				SetShow(c, randomMagicCircle && Draw(c));
			else
				SetShow(c, c.isHero || ShowInWave(c));
		}
	}

	bool Draw(Circle c)
	{
		TempSceneController scene = TempSceneController.GetInstance();
		float roll = scene != null ? scene.getRandomValue() : Random.value;
		return roll * 100f < c.area.percentage;
	}

	static void SetShow(Circle c, bool show)
	{
		c.isShowing = show;
		if (c.obj != null)
			c.obj.SetActive(show);
	}

	/// <summary>
	/// Draws the random circles again (once per round).
	/// </summary>
	public void reRandMagicCircle()
	{
		if (!isRandomMagicCircleShowing)
			return;
		reRanMagicCircle++;
		foreach (Circle c in circles)
		{
			if (IsRandom(c))
				SetShow(c, Draw(c));
		}
	}

	/// <summary>
	/// A stage circle whose param lists waves ("wave": [1, 3]) only shows in those waves.
	/// </summary>
	static bool ShowInWave(Circle c)
	{
		if (string.IsNullOrEmpty(c.area.param))
			return true;
		Dictionary<string, object> p = MiniJSON.Json.Deserialize(c.area.param) as Dictionary<string, object>;
		if (p == null || !p.ContainsKey("wave"))
			return true;
		List<object> waves = p["wave"] as List<object>;
		TempSceneController scene = TempSceneController.GetInstance();
		if (waves == null || scene == null)
			return true;
		int wave = (int)scene.wave;
		foreach (object w in waves)
		{
			if (Parser.JsonParse<int>(w) == wave)
				return true;
		}
		return false;
	}

	public void CheckCircleShowOrHide_Wave()
	{
		foreach (Circle c in circles)
		{
			if (!c.isHero && !IsRandom(c))
				SetShow(c, ShowInWave(c));
		}
	}

	public void CheckCircleShowOrHide_Round()
	{
		foreach (Circle c in circles)
		{
			if (c.obj != null)
				c.obj.SetActive(c.isShowing);
		}
	}

	/// <summary>
	/// Lays a circle made by a skill (heroes) or a monster.
	/// </summary>
	public void add(bool isHero, FunctionalAreaServerData area, Nature.Element element, ObscuredInt teamID, float param2)
	{
		Circle c = new Circle();
		c.area = area;
		c.isHero = isHero;
		c.element = element;
		c.teamID = (int)teamID;
		c.param2 = param2;
		c.remainTurn = area.turn;
		c.obj = CreateObject(area);
		SetShow(c, true);
		circles.Add(c);
	}

	public int GetSixStarSuperSkillteamID(Heros master)
	{
		sixStarSuperSkillTeamID = master != null ? (int)master.teamID : -1;
		return sixStarSuperSkillTeamID;
	}

	/// <summary>
	/// Applies each shown circle to the heroes standing in it, then counts its turns down.
	/// </summary>
	public void onRoundEnd()
	{
		TempSceneController scene = TempSceneController.GetInstance();
		if (scene == null)
			return;
		List<Heros> heroes = scene.getActiveHeroList();
		foreach (Circle c in circles.ToArray())
		{
			if (!c.isShowing)
				continue;
			foreach (Heros h in heroes)
			{
				Vector2 d = new Vector2(h.transform.position.x - c.area.position.x, h.transform.position.y - c.area.position.y);
				if (d.magnitude <= c.area.radius)
					Apply(c, h);
			}
			if (c.remainTurn > 0 && --c.remainTurn == 0)
			{
				if (c.obj != null)
					Destroy(c.obj);
				circles.Remove(c);
			}
		}
	}

	void Apply(Circle c, Heros h)
	{
		StatisticController.GetInstance().AddToBattleStatOnCircle(c.area.type.ToString(), c.isHero ? "hero" : c.area.id.ToString());
		switch (c.area.type)
		{
		case Stage.FunctionalAreaType.ATTACK_UP:
			h.AddStatus(h, CoinsStatus.status.AtkUp, Mathf.Max(1, c.area.turn));
			break;
		case Stage.FunctionalAreaType.DEFENSE_BUFF:
			h.AddStatus(h, CoinsStatus.status.DefUp, Mathf.Max(1, c.area.turn));
			break;
		case Stage.FunctionalAreaType.HEALING:
			h.Heal(c.area.value, true);
			break;
		case Stage.FunctionalAreaType.POISON:
		case Stage.FunctionalAreaType.CACTUS:
			h.Attacked(Nature.Element.NO, c.area.value);
			break;
		case Stage.FunctionalAreaType.ELEMENT_ATTACK_UP_HEAL:
		case Stage.FunctionalAreaType.ELEMENT_DAMAGE_DOWN_HEAL:
		case Stage.FunctionalAreaType.SIXSTARCIRCLE:
		case Stage.FunctionalAreaType.SIXSTARCIRCLEPROPS:
			// Skill circles heal heroes of their element (or all with no element) by value
			// times the hero's recover.
			if (c.element == Nature.Element.NO || h.element == c.element)
				h.Heal((float)h.recover * c.area.value, true);
			break;
		}
	}

	/// <summary>
	/// Records a circle a monster laid, so it is saved with the battle.
	/// </summary>
	public void addMonsterCircle(MonsterMagicCircleData data)
	{
		monsterCircles.Add(data);
	}

	public void removeAllMagicCircle()
	{
		foreach (Circle c in circles)
		{
			if (c.obj != null)
				Destroy(c.obj);
		}
		circles.Clear();
		monsterCircles.Clear();
	}

	public List<MagicCircleData> save()
	{
		List<MagicCircleData> list = new List<MagicCircleData>();
		foreach (Circle c in circles)
		{
			MagicCircleData d = new MagicCircleData();
			d.area = c.area;
			d.isHero = c.isHero;
			d.element = c.element;
			d.teamID = c.teamID;
			d.param2 = c.param2;
			d.remainTurn = c.remainTurn;
			d.isShowing = c.isShowing;
			list.Add(d);
		}
		return list;
	}

	public List<MonsterMagicCircleData> saveMonsterCircle()
	{
		return new List<MonsterMagicCircleData>(monsterCircles);
	}

	public void load(List<MagicCircleData> list, List<MonsterMagicCircleData> monsterList, bool randomShowing, int reRan)
	{
		removeAllMagicCircle();
		isRandomMagicCircleShowing = randomShowing;
		reRanMagicCircle = reRan;
		if (list != null)
		{
			foreach (MagicCircleData d in list)
			{
				Circle c = new Circle();
				c.area = d.area;
				c.isHero = d.isHero;
				c.element = d.element;
				c.teamID = d.teamID;
				c.param2 = d.param2;
				c.remainTurn = d.remainTurn;
				c.obj = CreateObject(d.area);
				SetShow(c, d.isShowing);
				circles.Add(c);
			}
		}
		if (monsterList != null)
			monsterCircles.AddRange(monsterList);
	}
}
