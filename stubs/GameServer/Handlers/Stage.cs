// Part of the game-server stand-in: "stage": start (checks the stage is open, takes the stamina, builds
// the stage dictionary StageDataLoader.Parse reads from the data set and the player's team), end
// (applies the outcome: coins, exp, drops, the stage's rating rewards, stage progress, a ranking stage's points) and clean (sweeps a cleared stage).
using System;
using System.Collections.Generic;
using MiniJSON;

namespace GameServer
{
	public static class StageHandlers
	{
		public const string PLAY = "stagePlay";
		static readonly Random random = new Random();

		/// <summary>The stage being played (UserState.memo[PLAY]).</summary>
		public class Play
		{
			public int userStageID;
			public int stageID;
			public int worldID;
			public int teamID;
			public int partnerUserID;
			public Dictionary<string, object> stage;
		}

		public static void Register()
		{
			Handlers.Register("stage", "start", Start);
			Handlers.Register("stage", "end", End);
			Handlers.Register("stage", "clean", Clean);
		}

		static Reply Start(Session s, Dictionary<string, object> p)
		{
			UserState user = s.User;
			int stageID = P.Int(p, "stageID");
			Dictionary<string, object> stage = user.Find("stage", "stageID", stageID);
			Dictionary<string, object> data = DataSet.Find("stage", "stageID", stageID);
			if (stage == null || data == null || (P.Has(p, "worldID") && P.Int(p, "worldID") != P.Int(stage, "worldID")))
				return Reply.Error(ErrorCode.CLIENT, "unknown stage");
			if (P.Int(stage, "status") != 1)
				return Reply.Error(ErrorCode.CLIENT, "stage is closed");
			Dictionary<string, object> team = user.Find("team", "teamId", P.Int(p, "teamID"));
			if (team == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown team");
			List<Dictionary<string, object>> heroes = TeamHeroes(user, team);
			if (heroes.Count == 0)
				return Reply.Error(ErrorCode.CLIENT, "the team is empty");

			Reply r = new Reply(s);
			Dictionary<string, object> row = r.UserRow();
			Rewards.Stamina(user);
			int cost = P.Int(stage, "requiredAp");
			if (P.Int(row, "ap") < cost)
				return Reply.Error(ErrorCode.CLIENT, "not enough stamina");
			// Out of plays, the client's recover popup (MainUIStageLimitRecoverPopup) goes straight to the
			// start: a held ticket of the stage's currency pays for this play.
			if (Limited(stage) && P.Int(stage, "times") <= 0 && !Rewards.Spend(r, P.Int(stage, "timesCurrency"), 1))
				return Reply.Error(ErrorCode.CLIENT, "no plays left");
			row["ap"] = P.Int(row, "ap") - cost;
			r.Update("user", row);
			TakeTimes(r, stage);

			Play play = new Play();
			play.userStageID = Store.NextId("userStage");
			play.stageID = stageID;
			play.worldID = P.Int(stage, "worldID");
			play.teamID = P.Int(team, "teamId");
			play.partnerUserID = P.Int(p, "friendUserID");
			play.stage = Build(user, play, stage, data, heroes, P.Int(p, "friendUserID"), P.Int(p, "friendTeamID"));
			user.memo[PLAY] = play;
			foreach (KeyValuePair<string, object> pair in play.stage)
				r.result[pair.Key] = pair.Value;
			return r;
		}

		/// <summary>Whether the stage has limited plays (times >= 0 and a ticket currency).</summary>
		public static bool Limited(Dictionary<string, object> stage)
		{
			return P.Int(stage, "times") >= 0 && P.Int(stage, "timesCurrency") != 0;
		}

		/// <summary>A stage with limited plays uses one.</summary>
		static void TakeTimes(Reply r, Dictionary<string, object> stage)
		{
			if (!Limited(stage))
				return;
			stage["times"] = Math.Max(0, P.Int(stage, "times") - 1);
			r.Update("stage", stage);
		}

		/// <summary>The heroes of a team row, in member order.</summary>
		public static List<Dictionary<string, object>> TeamHeroes(UserState user, Dictionary<string, object> team)
		{
			List<Dictionary<string, object>> members = new List<Dictionary<string, object>>();
			foreach (object o in P.List(team, "members"))
				if (o is Dictionary<string, object>)
					members.Add((Dictionary<string, object>)o);
			members.Sort((a, b) => P.Int(a, "order").CompareTo(P.Int(b, "order")));
			List<Dictionary<string, object>> heroes = new List<Dictionary<string, object>>();
			foreach (Dictionary<string, object> m in members)
			{
				Dictionary<string, object> hero = user.Find("bag", "bagID", P.Int(m, "bagID"));
				if (hero != null)
					heroes.Add(hero);
			}
			return heroes;
		}

		static Dictionary<string, object> Skill(object skillID)
		{
			int id = P.ToInt(skillID);
			if (id == 0)
				return null;
			Dictionary<string, object> skill = DataSet.Find("skill", "skillID", id);
			return skill == null ? null : DataSet.Copy(skill);
		}

		/// <summary>A hero as the stage's hero list carries it (BattleHeroServerData).</summary>
		static Dictionary<string, object> BattleHero(UserState owner, Dictionary<string, object> hero, int stageHeroID, int teamID, bool friend, object pos)
		{
			Dictionary<string, object> card = Rewards.Card(P.Int(hero, "cardID")) ?? hero;
			Dictionary<string, object> h = new Dictionary<string, object>();
			h["stageHeroID"] = stageHeroID;
			h["cardID"] = P.Int(hero, "cardID");
			h["heroNo"] = P.Int(card, "cardNo", P.Int(hero, "cardID"));
			h["teamID"] = teamID;
			h["isFriend"] = friend ? 1 : 0;
			h["userID"] = owner.userID;
			foreach (string k in new string[] { "level", "rarity", "element", "hp", "atk", "def", "rcv", "aoeType", "cost", "race", "size", "bagID" })
				h[k] = P.Int(hero, k);
			h["name"] = P.Str(hero, "name", string.Empty);
			h["prefab"] = P.Str(card, "prefab", string.Empty);
			h["aoeRange"] = P.Double(P.Dict(card, "parameters"), "aoeRange1");
			h["aoeRange2"] = P.Double(P.Dict(card, "parameters"), "aoeRange2");
			h["param"] = string.Empty;
			h["baseID"] = P.Int(owner.Row, "ingameBase");
			Dictionary<string, object> super = Skill(P.Get(card, "superskillID"));
			if (super != null)
				h["superskill"] = super;
			Dictionary<string, object> leader = Skill(P.Get(card, "leaderskillID"));
			if (leader != null)
				h["leaderskill"] = leader;
			List<object> passive = new List<object>();
			foreach (object id in P.List(card, "passiveskillIDs"))
			{
				Dictionary<string, object> skill = Skill(id);
				if (skill != null)
					passive.Add(skill);
			}
			h["passiveskill"] = passive;
			List<object> equipment = new List<object>();
			foreach (Dictionary<string, object> e in owner.Table("equipBag"))
			{
				if (!P.List(e, "cards").Exists(b => P.ToInt(b) == P.Int(hero, "bagID")))
					continue;
				Dictionary<string, object> eq = new Dictionary<string, object>();
				eq["bagID"] = P.Int(hero, "bagID");
				foreach (string k in new string[] { "equipmentID", "level", "type", "hp", "atk", "def", "rcv" })
					eq[k] = P.Int(e, k);
				equipment.Add(eq);
			}
			h["equipment"] = equipment;
			h["pos"] = pos == null ? new List<object>() : new List<object> { pos };
			return h;
		}

		static Dictionary<string, object> Build(UserState user, Play play, Dictionary<string, object> stage, Dictionary<string, object> data,
			List<Dictionary<string, object>> heroes, int friendUserID, int friendTeamID)
		{
			Dictionary<string, object> world = DataSet.Find("world", "worldID", P.Int(stage, "worldID"));
			Dictionary<string, object> chapter = DataSet.Find("chapter", "chapterID", P.Int(stage, "chapterID"));
			Dictionary<string, object> info = new Dictionary<string, object>();
			info["userStageID"] = play.userStageID;
			info["chapterID"] = P.Int(stage, "chapterID");
			info["chapterName"] = P.Str(chapter, "name", string.Empty);
			info["worldID"] = P.Int(stage, "worldID");
			info["worldType"] = P.Int(world, "type");
			info["worldName"] = P.Str(world, "name", string.Empty);
			info["stageID"] = play.stageID;
			info["stageNo"] = P.Int(data, "stageNo");
			info["stageName"] = P.Str(data, "name", string.Empty);
			info["stageDesc"] = P.Str(data, "description", string.Empty);
			info["prefab"] = P.Str(data, "prefab", string.Empty);
			info["sizeX"] = P.Int(data, "sizeX");
			info["sizeY"] = P.Int(data, "sizeY");
			info["wave"] = P.Int(data, "wave", 1);
			info["story"] = P.Str(data, "story", string.Empty);
			info["money"] = P.Int(data, "rewardCoins");
			info["exp"] = P.Int(data, "rewardExp");
			info["param"] = P.Str(data, "param", string.Empty);

			Dictionary<string, object> d = new Dictionary<string, object>();
			d["stage"] = info;
			d["stageArea"] = Rows("stageArea", play.stageID);
			d["stageCamera"] = Rows("stageCamera", play.stageID);
			d["stageLimit"] = Rows("stageLimit", play.stageID);
			d["stageProps"] = Rows("stageProps", play.stageID);
			d["stageObjective"] = Rows("stageObjective", play.stageID);
			d["stageGameReward"] = Rows("stageGameReward", play.stageID);

			List<object> positions = P.List(data, "heroPos");
			List<object> stageHeroes = new List<object>();
			for (int i = 0; i < heroes.Count; i++)
				stageHeroes.Add(BattleHero(user, heroes[i], Store.NextId("stageHero"), play.teamID, false, i < positions.Count ? positions[i] : null));
			d["stageHero"] = stageHeroes;

			UserState partner = friendUserID != 0 && friendUserID != user.userID ? Store.Get(friendUserID) : null;
			if (partner != null)
			{
				Dictionary<string, object> team = partner.Find("team", "teamId", friendTeamID);
				List<Dictionary<string, object>> partnerHeroes = team == null ? new List<Dictionary<string, object>>() : TeamHeroes(partner, team);
				if (partnerHeroes.Count > 0)
				{
					int slot = heroes.Count;
					Dictionary<string, object> friend = BattleHero(partner, partnerHeroes[0], Store.NextId("stageHero"), friendTeamID, true, slot < positions.Count ? positions[slot] : null);
					friend["userID"] = friendUserID;
					friend["isFriend"] = user.Find("friend", "userID", friendUserID) != null ? 1 : 0;
					friend["card"] = new List<object> { new Dictionary<string, object> { { "teamID", friendTeamID } } };
					d["stageFriend"] = friend;
				}
			}

			List<object> monsters = new List<object>();
			foreach (Dictionary<string, object> sm in DataSet.FindAll("stageMonster", "stageID", play.stageID))
			{
				Dictionary<string, object> monster = DataSet.Find("monster", "monsterID", P.Int(sm, "monsterID"));
				if (monster == null)
					continue;
				double rate = P.Double(sm, "levelRate", 1);
				Dictionary<string, object> m = DataSet.Copy(monster);
				m["stageMonsterID"] = P.Int(sm, "stageMonsterID");
				m["waveNo"] = P.Int(sm, "waveNo", 1);
				m["x"] = P.Double(sm, "x");
				m["y"] = P.Double(sm, "y");
				m["isBoss"] = P.Int(sm, "isBoss");
				m["stageCameraID"] = P.Int(sm, "stageCameraID");
				m["hp"] = (int)(P.Int(monster, "hp") * rate);
				m["atk"] = (int)(P.Int(monster, "atk") * rate);
				m["def"] = (int)(P.Int(monster, "def") * rate);
				m["rcv"] = (int)(P.Int(monster, "rcv") * rate);
				m["reward"] = P.List(sm, "reward");
				List<object> skills = new List<object>();
				foreach (object id in P.List(monster, "skillIDs"))
				{
					Dictionary<string, object> skill = Skill(id);
					if (skill != null)
						skills.Add(skill);
				}
				m["skill"] = skills;
				monsters.Add(m);
			}
			d["stageMonster"] = monsters;
			return d;
		}

		static List<object> Rows(string table, int stageID)
		{
			List<object> rows = new List<object>();
			foreach (Dictionary<string, object> row in DataSet.FindAll(table, "stageID", stageID))
				rows.Add(DataSet.Copy(row));
			return rows;
		}

		static Reply End(Session s, Dictionary<string, object> p)
		{
			UserState user = s.User;
			object o;
			if (!user.memo.TryGetValue(PLAY, out o))
				return Reply.Error(ErrorCode.PROCESSING, "no stage in progress");
			Play play = (Play)o;
			if (P.Int(p, "userStageID") != play.userStageID || P.Int(p, "stageID") != play.stageID)
				return Reply.Error(ErrorCode.PROCESSING, "not the stage in progress");
			user.memo.Remove(PLAY);

			Reply r = new Reply(s);
			Rewards.Gains gains = new Rewards.Gains();
			bool win = P.Bool(p, "isWin") && !P.Bool(p, "isGiveUp");
			int rating = 0;
			int coins = 0;
			int exp = 0;
			if (win)
			{
				rating = Math.Max(1, Math.Min(3, P.Int(p, "rating", 1)));
				Dictionary<string, object> data = DataSet.Find("stage", "stageID", play.stageID);
				// Coins picked up in the battle: at most what the killed monsters and the props held.
				int held = 0;
				HashSet<int> killed = new HashSet<int>(P.IntList(p, "killMonster"));
				foreach (object m in P.List(play.stage, "stageMonster"))
				{
					Dictionary<string, object> monster = (Dictionary<string, object>)m;
					if (!killed.Contains(P.Int(monster, "stageMonsterID")))
						continue;
					foreach (object rw in P.List(monster, "reward"))
					{
						Dictionary<string, object> reward = (Dictionary<string, object>)rw;
						if (P.Int(reward, "type") == Rewards.COINS)
							held += P.Int(reward, "value");
						else
							Rewards.Give(r, P.Int(reward, "type"), P.Int(reward, "value"), P.Int(reward, "level"), gains);
					}
				}
				foreach (object pr in P.List(play.stage, "stageProps"))
					foreach (object rw in P.List((Dictionary<string, object>)pr, "reward"))
						if (P.Int((Dictionary<string, object>)rw, "type") == Rewards.COINS)
							held += P.Int((Dictionary<string, object>)rw, "value");
				int picked = Math.Max(0, Math.Min(P.Int(p, "money"), held));
				coins = P.Int(data, "rewardCoins") + picked;
				exp = P.Int(data, "rewardExp");
				Won(r, play.stageID, play.teamID, coins, exp, rating, gains);
				Partner(r, play.partnerUserID);
			}
			else
				Rewards.AddUserExp(r, 0, gains);
			Ranking(r, play.stageID, win, p);
			return Result(r, play.stageID, coins, exp, rating, gains);
		}

		/// <summary>
		/// A stage of a ranking: the play earns the points of the ranking's scores it meets (type as
		/// the stage objectives: 1 clear, 2 fewer moves than value), added to the player's total; his
		/// rank is his place among the players by total. The result's rankPoint tells them.
		/// </summary>
		static void Ranking(Reply r, int stageID, bool win, Dictionary<string, object> p)
		{
			Dictionary<string, object> ranking = DataSet.Find("stageRank", "stageID", stageID);
			if (ranking == null)
				return;
			int rankID = P.Int(ranking, "stageRankID");
			int point = 0;
			foreach (Dictionary<string, object> score in DataSet.FindAll("stageRankScore", "stageRankID", rankID))
			{
				int type = P.Int(score, "type");
				if (win && (type == 1 || (type == 2 && P.Int(p, "move") < P.Int(score, "value"))))
					point += P.Int(score, "point");
			}
			UserState user = r.session.User;
			Dictionary<string, object> mine = user.Find("userStageRank", "stageRankID", rankID)
				?? new Dictionary<string, object> { { "stageRankID", rankID }, { "point", 0 }, { "totalPoint", 0 } };
			int total = P.Int(mine, "totalPoint") + point;
			int rank = 1;
			foreach (UserState other in Store.Users.Values)
			{
				Dictionary<string, object> theirs = other == user ? null : other.Find("userStageRank", "stageRankID", rankID);
				if (theirs != null && P.Int(theirs, "totalPoint") > total)
					rank++;
			}
			mine["point"] = Math.Max(P.Int(mine, "point"), point);
			mine["totalPoint"] = total;
			mine["rank"] = rank;
			r.Update("userStageRank", mine);
			r.result["rankPoint"] = new Dictionary<string, object> { { "point", point }, { "total", total }, { "rank", rank } };
		}

		/// <summary>Sweeps a cleared stage: stamina and one more play, the rewards of a win without the battle's pick-ups.</summary>
		static Reply Clean(Session s, Dictionary<string, object> p)
		{
			UserState user = s.User;
			int stageID = P.Int(p, "stageID");
			Dictionary<string, object> stage = user.Find("stage", "stageID", stageID);
			Dictionary<string, object> data = DataSet.Find("stage", "stageID", stageID);
			if (stage == null || data == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown stage");
			if (P.Int(stage, "rating") <= 0 || !P.Bool(stage, "canClean"))
				return Reply.Error(ErrorCode.CLIENT, "the stage cannot be cleaned");
			Dictionary<string, object> team = user.Table("team").Find(t => P.Int(t, "teamNo") == 1);
			Reply r = new Reply(s);
			Dictionary<string, object> row = r.UserRow();
			Rewards.Stamina(user);
			int cost = P.Int(stage, "requiredAp");
			if (Limited(stage) && P.Int(stage, "times") <= 0)
				return Reply.Error(ErrorCode.CLIENT, "no plays left");
			if (P.Int(row, "ap") < cost)
				return Reply.Error(ErrorCode.CLIENT, "not enough stamina");
			row["ap"] = P.Int(row, "ap") - cost;
			r.Update("user", row);
			TakeTimes(r, stage);
			Rewards.Gains gains = new Rewards.Gains();
			int coins = P.Int(data, "rewardCoins");
			int exp = P.Int(data, "rewardExp");
			int rating = P.Int(stage, "rating");
			Won(r, stageID, team == null ? 0 : P.Int(team, "teamId"), coins, exp, rating, gains);
			return Result(r, stageID, coins, exp, rating, gains);
		}

		/// <summary>A win with another player's hero as partner gives friend points (more if he is a friend) and reports him.</summary>
		static void Partner(Reply r, int partnerUserID)
		{
			UserState partner = partnerUserID != 0 && partnerUserID != r.session.userID ? Store.Get(partnerUserID) : null;
			if (partner == null)
				return;
			bool isFriend = r.session.User.Find("friend", "userID", partnerUserID) != null;
			int pal = (int)Rewards.Config(isFriend ? "palGainFriend" : "palGainPartner", 0);
			Dictionary<string, object> row = r.UserRow();
			Rewards.AddAmount(row, "palPoint", pal);
			r.Update("user", row);
			r.result["palGain"] = pal;
			r.result["friend"] = Meta.FriendRow(partner, isFriend);
		}

		/// <summary>A won stage: coins, exp to the player and the team, the stage's drops, the stage progress.</summary>
		static void Won(Reply r, int stageID, int teamID, int coins, int exp, int rating, Rewards.Gains gains)
		{
			UserState user = r.session.User;
			// The first win ends the basic tutorial (passTutorial 0; the battle menu's give up is locked in it).
			user.Row["passTutorial"] = Math.Max(1, P.Int(user.Row, "passTutorial"));
			Rewards.Give(r, Rewards.COINS, coins, 0, gains);
			Rewards.AddUserExp(r, exp, gains);
			Dictionary<string, object> team = user.Find("team", "teamId", teamID);
			if (team != null)
				foreach (Dictionary<string, object> hero in TeamHeroes(user, team))
					Rewards.AddHeroExp(r, hero, exp, gains);
			lock (random)
				foreach (Dictionary<string, object> drop in DataSet.FindAll("stageDrop", "stageID", stageID))
				{
					if (random.NextDouble() >= P.Double(drop, "rate"))
						continue;
					Dictionary<string, object> reward = DataSet.Find("reward", "rewardID", P.Int(drop, "rewardID"));
					if (reward != null)
						Rewards.Give(r, P.Int(reward, "type"), P.Int(reward, "value") * Math.Max(1, P.Int(reward, "amount", 1)), 1, gains);
				}
			StageReward(r, stageID, rating, gains);
			Progress(r, stageID, rating);
		}

		/// <summary>
		/// The stage's rewards for the rating: its stageGameReward rows whose point the rating reaches are given, and
		/// the reply's stageReward (a JSON list of {name, rating, rewardIDs}, as the client reads it) tells them.
		/// </summary>
		static void StageReward(Reply r, int stageID, int rating, Rewards.Gains gains)
		{
			List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>>();
			List<object> ids = new List<object>();
			foreach (Dictionary<string, object> row in DataSet.FindAll("stageGameReward", "stageID", stageID))
			{
				Dictionary<string, object> reward = DataSet.Find("reward", "rewardID", P.Int(row, "rewardID"));
				if (reward == null || P.Int(row, "point") > rating)
					continue;
				rewards.Add(reward);
				ids.Add(P.Int(row, "rewardID").ToString());
			}
			if (ids.Count == 0)
				return;
			Meta.GiveAll(r, rewards, gains);
			string name = P.Str(DataSet.Find("stage", "stageID", stageID), "name", string.Empty);
			r["stageReward"] = Json.Serialize(new List<object> { new Dictionary<string, object> { { "name", name }, { "rating", rating }, { "rewardIDs", ids } } });
		}

		/// <summary>A stage opened: it goes to the sync as inserted, which is how the client learns of new stages (its stage table announces inserts).</summary>
		static void Opened(Reply r, Dictionary<string, object> stage)
		{
			r.session.User.Table("stage").Remove(stage);
			r.Insert("stage", stage);
		}

		/// <summary>Records the clear: best rating, play count; the first clear opens the next stage (or the next chapter).</summary>
		static void Progress(Reply r, int stageID, int rating)
		{
			UserState user = r.session.User;
			Dictionary<string, object> stage = user.Find("stage", "stageID", stageID);
			bool first = P.Int(stage, "rating") == 0;
			stage["rating"] = Math.Max(P.Int(stage, "rating"), rating);
			stage["canCleanNow"] = P.Bool(stage, "canClean");
			r.Update("stage", stage);
			if (!first)
				return;
			int chapterID = P.Int(stage, "chapterID");
			Dictionary<string, object> next = null;
			foreach (Dictionary<string, object> x in user.Table("stage"))
				if (P.Int(x, "chapterID") == chapterID && P.Int(x, "stageNo") > P.Int(stage, "stageNo") && (next == null || P.Int(x, "stageNo") < P.Int(next, "stageNo")))
					next = x;
			if (next != null)
			{
				if (P.Int(next, "status") != 1)
				{
					next["status"] = 1;
					Opened(r, next);
				}
				return;
			}
			Dictionary<string, object> chapter = user.Find("chapter", "chapterID", chapterID);
			if (chapter == null)
				return;
			chapter["clear"] = true;
			int stars = 0;
			foreach (Dictionary<string, object> x in user.Table("stage"))
				if (P.Int(x, "chapterID") == chapterID)
					stars += P.Int(x, "rating");
			chapter["rating"] = stars;
			chapter["complete"] = stars >= 3 * Math.Max(1, P.Int(chapter, "stages"));
			r.Update("chapter", chapter);
			Dictionary<string, object> nextChapter = user.Table("chapter").Find(c => P.Int(c, "worldID") == P.Int(chapter, "worldID") && P.Int(c, "chapterNo") == P.Int(chapter, "chapterNo") + 1);
			if (nextChapter == null)
				return;
			Dictionary<string, object> firstStage = null;
			foreach (Dictionary<string, object> x in user.Table("stage"))
				if (P.Int(x, "chapterID") == P.Int(nextChapter, "chapterID") && (firstStage == null || P.Int(x, "stageNo") < P.Int(firstStage, "stageNo")))
					firstStage = x;
			if (firstStage != null && P.Int(firstStage, "status") != 1)
			{
				firstStage["status"] = 1;
				Opened(r, firstStage);
			}
		}

		static Reply Result(Reply r, int stageID, int coins, int exp, int rating, Rewards.Gains gains)
		{
			Dictionary<string, object> data = DataSet.Find("stage", "stageID", stageID);
			gains.Into(r);
			r.result["code"] = 1;
			r.result["money"] = coins;
			r.result["moneyGain"] = coins;
			r.result["exp"] = exp;
			r.result["rating"] = rating;
			r.result["stage"] = new Dictionary<string, object> { { "stageID", stageID }, { "story", P.Str(data, "story", string.Empty) } };
			r.result["mission"] = new List<object>();
			return r;
		}
	}
}
