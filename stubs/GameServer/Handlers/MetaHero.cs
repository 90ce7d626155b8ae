// Part of the game-server stand-in: the hero requests (path "hero"): evolution, progression (power-up),
// skillUp, sell, favourite and break. Each checks the heroes against the player's bag and the data set
// (evolution, heroExp, heroSkillUpRate, config) and answers with the outcome; the changed rows go to the sync.
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class HeroHandlers
	{
		public static void Register()
		{
			Handlers.Register("hero", "evolution", Evolution);
			Handlers.Register("hero", "progression", Progression);
			Handlers.Register("hero", "skillUp", SkillUp);
			Handlers.Register("hero", "sell", Sell);
			Handlers.Register("hero", "favourite", (s, param) => Meta.SetFavourites(s, param, "bag", "bagID", "hero"));
			Handlers.Register("hero", "break", Break);
		}

		/// <summary>
		/// The target and the materials of a request: the target must be the player's, the materials
		/// his, distinct, not the target, and free to use up. Returns an error reply or null.
		/// </summary>
		static Reply Pick(UserState u, Dictionary<string, object> param, bool needTarget, out Dictionary<string, object> target, out List<Dictionary<string, object>> materials)
		{
			target = null;
			materials = new List<Dictionary<string, object>>();
			int bagID = P.Int(param, "bagID");
			if (needTarget)
			{
				target = Meta.Hero(u, bagID);
				if (target == null)
					return Reply.Error(ErrorCode.CLIENT, "unknown hero " + bagID);
			}
			List<int> ids = Meta.Distinct(P.IntList(param, "list", "bagID"));
			if (ids == null)
				return Reply.Error(ErrorCode.CLIENT, "a hero is listed twice");
			foreach (int id in ids)
			{
				Dictionary<string, object> hero = Meta.Hero(u, id);
				if (hero == null)
					return Reply.Error(ErrorCode.CLIENT, "unknown hero " + id);
				if (needTarget && id == bagID)
					return Reply.Error(ErrorCode.CLIENT, "the hero cannot use itself");
				if (!Meta.Disposable(u, hero))
					return Reply.Error(ErrorCode.CLIENT, "hero " + id + " is in a team, favourite or locked");
				materials.Add(hero);
			}
			return null;
		}

		static Reply Evolution(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			Dictionary<string, object> hero;
			List<Dictionary<string, object>> materials;
			Reply error = Pick(u, param, true, out hero, out materials);
			if (error != null)
				return error;
			int cardID = P.Int(hero, "cardID");
			Dictionary<string, object> evolution = DataSet.Find("evolution", "cardID", cardID);
			if (evolution == null)
				return Reply.Error(ErrorCode.CLIENT, "card " + cardID + " does not evolve");
			if (P.Int(hero, "level", 1) < P.Int(evolution, "requireLevel"))
				return Reply.Error(ErrorCode.CLIENT, "the hero's level is too low to evolve");
			// When the evolution names material cards, the materials must be exactly those.
			List<int> needed = P.IntList(evolution, "materials");
			List<int> given = new List<int>();
			foreach (Dictionary<string, object> m in materials)
				given.Add(P.Int(m, "cardID"));
			needed.Sort();
			given.Sort();
			if (needed.Count > 0 && string.Join(",", needed) != string.Join(",", given))
				return Reply.Error(ErrorCode.CLIENT, "the materials do not match the evolution");
			int toCardID = P.Int(evolution, "toCardID");
			Dictionary<string, object> evolved = Meta.HeroAs(hero, toCardID, 1);
			if (evolved == null)
				return Reply.Error(ErrorCode.PROCESSING, "unknown card " + toCardID);
			Reply r = new Reply(s);
			if (!Meta.PayCoins(r, P.Int(evolution, "money")))
				return Reply.Error(ErrorCode.CLIENT, "not enough coins");
			foreach (Dictionary<string, object> m in materials)
				Meta.RemoveHero(r, u, m);
			// The evolved hero starts again at level 1 of its new card.
			evolved["exp"] = Rewards.HeroExpAt(P.Int(evolved, "rarity"), 1);
			r.Update("bag", evolved);
			r.result["bagID"] = P.Int(hero, "bagID");
			r.result["fromCardID"] = cardID;
			r.result["toCardID"] = toCardID;
			return r;
		}

		/// <summary>
		/// Power-up: the materials' feed exp (x1.5 for the same element) times the success factor goes to
		/// the target, which levels up along heroExp; a stamina-race material also gives one stat boost.
		/// Cost: level * 100 per material (as the client shows it).
		/// </summary>
		static Reply Progression(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			Dictionary<string, object> hero;
			List<Dictionary<string, object>> materials;
			Reply error = Pick(u, param, true, out hero, out materials);
			if (error != null)
				return error;
			if (materials.Count == 0 || materials.Count > 5)
				return Reply.Error(ErrorCode.CLIENT, "1 to 5 materials are needed");
			int level = P.Int(hero, "level", 1);
			int maxLevel = P.Int(hero, "maxLevel", 1);
			bool boosts = true;
			foreach (Dictionary<string, object> m in materials)
			{
				int race = P.Int(m, "race");
				if (race == Meta.RACE_EVO || race == Meta.RACE_GOLD)
					return Reply.Error(ErrorCode.CLIENT, "hero " + P.Int(m, "bagID") + " cannot be fed");
				if (race != Meta.RACE_STA)
					boosts = false;
			}
			if (level >= maxLevel && !boosts)
				return Reply.Error(ErrorCode.CLIENT, "the hero is at max level");
			Reply r = new Reply(s);
			if (!Meta.PayCoins(r, level * 100 * materials.Count))
				return Reply.Error(ErrorCode.CLIENT, "not enough coins");

			double exp = 0;
			foreach (Dictionary<string, object> m in materials)
			{
				int feed = P.Int(m, "feedExp");
				exp += P.Int(m, "element") == P.Int(hero, "element") ? (int)(feed * 1.5f) : feed;
			}
			double roll = Meta.Roll();
			int type = roll < 0.05 ? 3 : roll < 0.2 ? 2 : 1;
			exp *= type == 3 ? 2 : type == 2 ? 1.5 : 1;
			int gain = (int)Math.Round(exp);

			// Stamina-race materials boost a stat that is not at its cap yet, by one level's growth of it.
			int maxBoost = P.Int(hero, "maxBoost");
			Dictionary<string, object> card = Rewards.Card(P.Int(hero, "cardID")) ?? hero;
			foreach (Dictionary<string, object> m in materials)
			{
				if (P.Int(m, "race") != Meta.RACE_STA)
					continue;
				List<string> open = new List<string>();
				foreach (string stat in new string[] { "Hp", "Atk", "Def", "Rcv" })
				{
					if (P.Int(hero, "boosted" + stat) < maxBoost)
						open.Add(stat);
				}
				if (open.Count == 0)
					break;
				string pick = open[Meta.Roll(open.Count)];
				Meta.Add(hero, "boosted" + pick, 1);
				Meta.Add(hero, "boost" + pick, Math.Max(1, P.Int(card, pick.ToLowerInvariant() + "Up")));
				Meta.Add(hero, "boosted", 1);
			}
			foreach (Dictionary<string, object> m in materials)
				Meta.RemoveHero(r, u, m);
			Rewards.AddHeroExp(r, hero, gain, null);
			r.result["progressType"] = type;
			r.result["bagID"] = P.Int(hero, "bagID");
			r.result["expGain"] = gain;
			r.result["fromLevel"] = level;
			r.result["toLevel"] = P.Int(hero, "level", 1);
			return r;
		}

		/// <summary>
		/// Skill-up: costs heroSkillUpCost * 2^floor(times * heroSkillUpCostRate); the chance of gaining n
		/// levels is the rarity's heroSkillUpRate chance + heroSkillUpChanceStep per earlier failed try
		/// (capped at heroSkillUpChanceMax), as the client shows it. A failure counts one more try.
		/// </summary>
		static Reply SkillUp(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			Dictionary<string, object> hero;
			List<Dictionary<string, object>> materials;
			Reply error = Pick(u, param, true, out hero, out materials);
			if (error != null)
				return error;
			if (materials.Count == 0)
				return Reply.Error(ErrorCode.CLIENT, "no material");
			int race = P.Int(hero, "race");
			if (race == Meta.RACE_EXP || race == Meta.RACE_EVO || race == Meta.RACE_STA || race == Meta.RACE_GOLD)
				return Reply.Error(ErrorCode.CLIENT, "this hero cannot be skilled up");
			int skillLevel = P.Int(hero, "skillLevel", 1);
			int maxSkillLevel = P.Int(hero, "maxSkillLevel", 1);
			if (skillLevel >= maxSkillLevel)
				return Reply.Error(ErrorCode.CLIENT, "the skill is at max level");
			int bagID = P.Int(hero, "bagID");
			Dictionary<string, object> tries = u.Find("heroSkillUp", "bagID", bagID);
			int times = tries == null ? 0 : P.Int(tries, "times");
			int cost = (int)Math.Round(Rewards.Config("heroSkillUpCost", 1000) * Math.Pow(2, Math.Floor(times * Rewards.Config("heroSkillUpCostRate", 0.5))));
			Reply r = new Reply(s);
			if (!Meta.PayCoins(r, cost))
				return Reply.Error(ErrorCode.CLIENT, "not enough coins");

			double max = Rewards.Config("heroSkillUpChanceMax", 100);
			double step = Rewards.Config("heroSkillUpChanceStep", 10);
			int rarity = P.Int(hero, "rarity");
			// Each material is one try; the most levels whose chance comes up is gained.
			int gained = 0;
			foreach (Dictionary<string, object> m in materials)
			{
				int best = 0;
				foreach (Dictionary<string, object> rate in DataSet.FindAll("heroSkillUpRate", "rarity", rarity))
				{
					double chance = Math.Min(max, P.Double(rate, "chance") + step * times);
					if (Meta.Roll() * 100 < chance)
						best = Math.Max(best, P.Int(rate, "levels"));
				}
				gained += best;
			}
			int toLevel = Math.Min(maxSkillLevel, skillLevel + gained);
			foreach (Dictionary<string, object> m in materials)
				Meta.RemoveHero(r, u, m);
			if (toLevel > skillLevel)
			{
				hero["skillLevel"] = toLevel;
				r.Update("bag", hero);
				times = 0;
			}
			else
				times++;
			if (tries == null)
			{
				tries = new Dictionary<string, object> { { "bagID", bagID }, { "times", times } };
				r.Insert("heroSkillUp", tries);
			}
			else
			{
				tries["times"] = times;
				r.Update("heroSkillUp", tries);
			}
			r.result["bagID"] = bagID;
			r.result["progressType"] = toLevel > skillLevel ? 1 : 0;
			r.result["fromLevel"] = skillLevel;
			r.result["toLevel"] = toLevel;
			return r;
		}

		static Reply Sell(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			Dictionary<string, object> none;
			List<Dictionary<string, object>> heroes;
			Reply error = Pick(u, param, false, out none, out heroes);
			if (error != null)
				return error;
			if (heroes.Count == 0)
				return Reply.Error(ErrorCode.CLIENT, "nothing to sell");
			Reply r = new Reply(s);
			int gain = 0;
			foreach (Dictionary<string, object> hero in heroes)
			{
				gain += Math.Max(0, P.Int(hero, "sellPrice"));
				Meta.RemoveHero(r, u, hero);
			}
			Dictionary<string, object> user = r.UserRow();
			Meta.Add(user, "coin", gain);
			r.Update("user", user);
			r.result["moneyGain"] = gain;
			return r;
		}

		/// <summary>
		/// Limit break: a max-level hero of rarity 5 or more with its skill at max gains one break per
		/// material (up to 5); the materials must be breakable, at max level with their skill at max.
		/// </summary>
		static Reply Break(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			Dictionary<string, object> hero;
			List<Dictionary<string, object>> materials;
			Reply error = Pick(u, param, true, out hero, out materials);
			if (error != null)
				return error;
			const int maxBreak = 5;
			int breaked = P.Int(hero, "breaked");
			if (materials.Count == 0)
				return Reply.Error(ErrorCode.CLIENT, "no material");
			if (P.Int(hero, "rarity") < 5 || !AtMax(hero) || breaked >= maxBreak)
				return Reply.Error(ErrorCode.CLIENT, "this hero cannot break its limit");
			if (breaked + materials.Count > maxBreak)
				return Reply.Error(ErrorCode.CLIENT, "too many materials");
			foreach (Dictionary<string, object> m in materials)
			{
				if (!P.Bool(m, "break") || !AtMax(m))
					return Reply.Error(ErrorCode.CLIENT, "hero " + P.Int(m, "bagID") + " cannot be used to break");
			}
			Reply r = new Reply(s);
			foreach (Dictionary<string, object> m in materials)
				Meta.RemoveHero(r, u, m);
			hero["breaked"] = breaked + materials.Count;
			r.Update("bag", hero);
			r.result["progressType"] = 1;
			r.result["bagID"] = P.Int(hero, "bagID");
			r.result["fromLevel"] = breaked;
			r.result["toLevel"] = breaked + materials.Count;
			return r;
		}

		static bool AtMax(Dictionary<string, object> hero)
		{
			return P.Int(hero, "level", 1) >= P.Int(hero, "maxLevel", 1) && P.Int(hero, "skillLevel", 1) >= P.Int(hero, "maxSkillLevel", 1);
		}
	}
}
