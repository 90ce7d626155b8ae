// Part of the game-server stand-in: the requests that give rewards: gifts ("gift": open, openAll), the
// daily gift ("dailyGift": open), login rewards ("loginReward": recheck), mystery bags ("mystery": open),
// card-set rewards ("collect": collect), codes ("redeem": redeem, "refer": refer), exchanges
// ("exchange": exchange), achievements ("ach": collect, collectAll) and ranking rewards ("rank":
// collect, collectAll). What was given comes back in the result (wallets, cards, equipments ...).
using System;
using System.Collections.Generic;

namespace GameServer
{
	public static class RewardHandlers
	{
		public static void Register()
		{
			FullSync.Parts.Add(MetaSetup.Fill);
			Handlers.Register("gift", "open", OpenGift);
			Handlers.Register("gift", "openAll", OpenAllGifts);
			Handlers.Register("dailyGift", "open", DailyGift);
			Handlers.Register("loginReward", "recheck", LoginReward);
			Handlers.Register("mystery", "open", MysteryBag);
			Handlers.Register("collect", "collect", CardSet);
			Handlers.Register("redeem", "redeem", Redeem);
			Handlers.Register("refer", "refer", Refer);
			Handlers.Register("exchange", "exchange", Exchange);
			Handlers.Register("ach", "collect", Achievement);
			Handlers.Register("ach", "collectAll", AllAchievements);
			Handlers.Register("rank", "collect", RankReward);
			Handlers.Register("rank", "collectAll", AllRankRewards);
		}

		/// <summary>
		/// Gives the rewards when they fit in the bags (else the bag-full error), lets collected mark on
		/// the reply what they were collected for, and answers with what was gained.
		/// </summary>
		static Reply Give(Session s, List<Dictionary<string, object>> rewards, Action<Reply> collected)
		{
			if (!Meta.Fits(s.User, rewards))
				return Reply.Error(ErrorCode.CLIENT, "the bag is full");
			Reply r = new Reply(s);
			Rewards.Gains gains = new Rewards.Gains();
			Meta.GiveAll(r, rewards, gains);
			collected(r);
			return Done(r, gains);
		}

		static Reply Done(Reply r, Rewards.Gains gains)
		{
			gains.Into(r);
			r.result["code"] = 0;
			return r;
		}

		static bool Expired(Dictionary<string, object> row, string key)
		{
			DateTime end = Meta.ReadTime(row, key);
			return end != DateTime.MinValue && end < Meta.Now;
		}

		#region Gifts

		static Reply OpenGift(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			MetaSetup.Ensure(u);
			int id = P.Int(param, "giftID");
			Dictionary<string, object> gift = u.Find("gift", "giftID", id);
			if (gift == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown gift " + id);
			if (Expired(gift, "expireDate"))
				return Reply.Error(ErrorCode.CLIENT, "the gift has expired");
			List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>> { gift };
			return Give(s, rewards, r =>
			{
				r.Delete("gift", gift);
			});
		}

		/// <summary>Opens every gift that has not expired and fits in the bags; expired ones go away.</summary>
		static Reply OpenAllGifts(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			MetaSetup.Ensure(u);
			Reply r = new Reply(s);
			Rewards.Gains gains = new Rewards.Gains();
			int opened = 0;
			foreach (Dictionary<string, object> gift in u.Table("gift").ToArray())
			{
				if (Expired(gift, "expireDate"))
				{
					r.Delete("gift", gift);
					continue;
				}
				List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>> { gift };
				if (!Meta.Fits(u, rewards))
					continue;
				Meta.GiveAll(r, rewards, gains);
				r.Delete("gift", gift);
				opened++;
			}
			if (opened == 0)
				return Reply.Error(ErrorCode.CLIENT, "no gift can be opened");
			return Done(r, gains);
		}

		/// <summary>The daily gift: one reward drawn from dailyGiftList when its time has come; the next one is due tomorrow.</summary>
		static Reply DailyGift(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			Dictionary<string, object> user = u.Row;
			DateTime due = Meta.ReadTime(user, "dailyGiftDate");
			if (due > Meta.Now)
				return Reply.Error(ErrorCode.CLIENT, "the daily gift is not ready yet");
			Dictionary<string, object> reward = Meta.Draw(DataSet.Table("dailyGiftList"));
			if (reward == null)
				return Reply.Error(ErrorCode.PROCESSING, "no daily gift");
			List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>> { reward };
			return Give(s, rewards, r =>
			{
				user = r.UserRow();
				user["dailyGiftDate"] = Meta.Time(Meta.Now.Date.AddDays(1));
				r.Update("user", user);
			});
		}

		/// <summary>The login reward of a day: days are taken in order, one a day.</summary>
		static Reply LoginReward(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			MetaSetup.Ensure(u);
			int day = P.Int(param, "day");
			Dictionary<string, object> row = u.Find("userLoginReward", "day", day);
			if (row == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown day " + day);
			if (P.Bool(row, "collected"))
				return Reply.Error(ErrorCode.CLIENT, "day " + day + " is already collected");
			if (MetaSetup.CollectedToday(u))
				return Reply.Error(ErrorCode.CLIENT, "today's login reward is already collected");
			foreach (Dictionary<string, object> other in u.Table("userLoginReward"))
			{
				if (P.Int(other, "day") < day && !P.Bool(other, "collected"))
					return Reply.Error(ErrorCode.CLIENT, "day " + P.Int(other, "day") + " comes first");
			}
			List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>> { row };
			return Give(s, rewards, r =>
			{
				row["collected"] = true;
				r.Update("userLoginReward", row);
				u.memo["loginRewardDate"] = Meta.Now.Date;
			});
		}

		#endregion

		#region Mystery bag, card sets, codes, exchange

		static bool Open(Dictionary<string, object> row)
		{
			DateTime start = Meta.ReadTime(row, "startDate");
			return start <= Meta.Now && !Expired(row, "endDate");
		}

		/// <summary>A mystery bag (0: the first one open now): its price, then times draws from its items by rate.</summary>
		static Reply MysteryBag(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int id = P.Int(param, "mysteryBagID");
			Dictionary<string, object> bag = id == 0 ? DataSet.Table("mysteryBag").Find(Open) : DataSet.Find("mysteryBag", "mysteryBagID", id);
			if (bag == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown mystery bag " + id);
			if (!Open(bag))
				return Reply.Error(ErrorCode.CLIENT, "the mystery bag is closed");
			List<Dictionary<string, object>> items = DataSet.FindAll("mysteryBagItem", "mysteryBagID", P.Int(bag, "mysteryBagID"));
			int times = Math.Max(1, P.Int(bag, "times", 1));
			List<Dictionary<string, object>> drawn = new List<Dictionary<string, object>>();
			for (int i = 0; i < times; i++)
			{
				Dictionary<string, object> item = Meta.Draw(items);
				if (item == null)
					return Reply.Error(ErrorCode.PROCESSING, "the mystery bag is empty");
				drawn.Add(item);
			}
			if (!Meta.Fits(u, drawn))
				return Reply.Error(ErrorCode.CLIENT, "the bag is full");
			Reply r = new Reply(s);
			if (!Rewards.Spend(r, P.Int(bag, "currencyType"), P.Int(bag, "cost")))
				return Reply.Error(ErrorCode.CLIENT, "not enough to open the mystery bag");
			Rewards.Gains gains = new Rewards.Gains();
			Meta.GiveAll(r, drawn, gains);
			return Done(r, gains);
		}

		static List<int> Collected(UserState u, string name)
		{
			object list;
			if (!u.memo.TryGetValue(name, out list))
			{
				list = new List<int>();
				u.memo[name] = list;
			}
			return (List<int>)list;
		}

		static bool SetComplete(UserState u, Dictionary<string, object> set)
		{
			List<object> history = u.Plain("userCardHistory");
			foreach (int cardID in P.IntList(set, "cards"))
			{
				if (!history.Exists(x => P.ToInt(x) == cardID) && !u.Table("bag").Exists(x => P.Int(x, "cardID") == cardID))
					return false;
			}
			return true;
		}

		/// <summary>A card set's reward, once, when the player has owned every card of the set (0: the first such set).</summary>
		static Reply CardSet(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int id = P.Int(param, "cardCollectionID");
			List<int> done = Collected(u, "cardCollections");
			Dictionary<string, object> set = id != 0 ? DataSet.Find("cardCollection", "cardCollectionID", id)
				: DataSet.Table("cardCollection").Find(x => !done.Contains(P.Int(x, "cardCollectionID")) && SetComplete(u, x));
			if (set == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown card set " + id);
			id = P.Int(set, "cardCollectionID");
			if (done.Contains(id))
				return Reply.Error(ErrorCode.CLIENT, "the card set reward is already collected");
			if (!SetComplete(u, set))
				return Reply.Error(ErrorCode.CLIENT, "the card set is not complete");
			List<Dictionary<string, object>> rewards = Meta.RewardsOf(set);
			return Give(s, rewards, r =>
			{
				done.Add(id);
			});
		}

		/// <summary>A redeem code's rewards, once per player, while redeeming is on (config redeemActive).</summary>
		static Reply Redeem(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			if (Rewards.ConfigText("redeemActive", "false") != "true")
				return Reply.Error(ErrorCode.CLIENT, "codes cannot be redeemed now");
			string code = P.Str(param, "code", string.Empty).Trim();
			Dictionary<string, object> row = DataSet.Table("redeemCode").Find(x => string.Equals(P.Str(x, "code"), code, StringComparison.OrdinalIgnoreCase));
			if (row == null || !Open(row))
				return Reply.Error(ErrorCode.CLIENT, "unknown code");
			List<int> done = Collected(u, "redeemCodes");
			int id = P.Int(row, "redeemID");
			if (done.Contains(id))
				return Reply.Error(ErrorCode.CLIENT, "this code was already used");
			List<Dictionary<string, object>> rewards = Meta.RewardsOf(row);
			return Give(s, rewards, r =>
			{
				done.Add(id);
			});
		}

		/// <summary>
		/// A referral: the code is the referring player's id. Once per player; the player gets the
		/// referReward rewards at once, the referrer the same as gifts.
		/// </summary>
		static Reply Refer(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			if (u.memo.ContainsKey("referredBy"))
				return Reply.Error(ErrorCode.CLIENT, "a referral was already made");
			int referrerID;
			if (!int.TryParse(P.Str(param, "code", string.Empty).Trim(), out referrerID))
				return Reply.Error(ErrorCode.CLIENT, "unknown code");
			UserState referrer = Store.Get(referrerID);
			if (referrer == null)
				return Reply.Error(ErrorCode.USER_NOT_FOUND, "no such user");
			if (referrerID == u.userID)
				return Reply.Error(ErrorCode.CLIENT, "you cannot refer yourself");
			List<Dictionary<string, object>> rewards = DataSet.Table("referReward");
			return Give(s, rewards, r =>
			{
				foreach (Dictionary<string, object> reward in rewards)
				{
					int type, value, amount, level;
					Meta.ReadReward(reward, out type, out value, out amount, out level);
					referrer.Table("gift").Add(new Dictionary<string, object> {
						{ "giftID", Store.NextId("gift") }, { "userID", referrerID }, { "type", type }, { "value", value }, { "amount", amount }, { "level", level },
						{ "message", "GIFT_REFER" }, { "createDate", Meta.Time(Meta.Now) }, { "expireDate", Meta.Time(Meta.Now.AddDays(30)) } });
				}
				u.memo["referredBy"] = referrerID;
			});
		}

		/// <summary>
		/// An exchange, times over: the listed heroes and equipment must be exactly the exchange's
		/// material cards and equipment (times each) and free to use up; they go for its reward.
		/// </summary>
		static Reply Exchange(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int id = P.Int(param, "exchangeID");
			Dictionary<string, object> exchange = DataSet.Find("exchange", "exchangeID", id);
			if (exchange == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown exchange " + id);
			int times = Math.Max(1, P.Int(param, "times", 1));
			List<Dictionary<string, object>> heroes = new List<Dictionary<string, object>>();
			List<Dictionary<string, object>> equips = new List<Dictionary<string, object>>();
			HashSet<string> seen = new HashSet<string>();
			foreach (object o in P.List(param, "list"))
			{
				Dictionary<string, object> item = o as Dictionary<string, object>;
				if (item == null)
					return Reply.Error(ErrorCode.CLIENT, "bad material");
				if (item.ContainsKey("bagID"))
				{
					Dictionary<string, object> hero = Meta.Hero(u, P.Int(item, "bagID"));
					if (hero == null || !seen.Add("h" + P.Int(item, "bagID")))
						return Reply.Error(ErrorCode.CLIENT, "unknown hero " + P.Int(item, "bagID"));
					if (!Meta.Disposable(u, hero))
						return Reply.Error(ErrorCode.CLIENT, "hero " + P.Int(item, "bagID") + " is in a team, favourite or locked");
					heroes.Add(hero);
				}
				else
				{
					Dictionary<string, object> equip = Meta.Equip(u, P.Int(item, "equipBagID"));
					if (equip == null || !seen.Add("e" + P.Int(item, "equipBagID")))
						return Reply.Error(ErrorCode.CLIENT, "unknown equipment " + P.Int(item, "equipBagID"));
					if (!Meta.Disposable(equip))
						return Reply.Error(ErrorCode.CLIENT, "equipment " + P.Int(item, "equipBagID") + " is worn or favourite");
					equips.Add(equip);
				}
			}
			if (!Same(P.IntList(exchange, "materialCards"), heroes, "cardID", times) || !Same(P.IntList(exchange, "materialEquipments"), equips, "equipmentID", times))
				return Reply.Error(ErrorCode.CLIENT, "the materials do not match the exchange");
			Dictionary<string, object> reward = new Dictionary<string, object>(exchange);
			int type = P.Int(exchange, "type");
			Dictionary<string, object> card = P.Dict(exchange, "card");
			Dictionary<string, object> equipment = P.Dict(exchange, "equipment");
			if (type == Rewards.HERO && card != null)
			{
				reward["value"] = P.Int(card, "cardID");
				reward["level"] = P.Int(card, "level", 1);
			}
			else if (type == Rewards.EQUIPMENT && equipment != null)
			{
				reward["value"] = P.Int(equipment, "equipmentID");
				reward["level"] = P.Int(equipment, "level", 1);
			}
			List<Dictionary<string, object>> rewards = new List<Dictionary<string, object>> { reward };
			int freed = type == Rewards.HERO ? heroes.Count : type == Rewards.EQUIPMENT ? equips.Count : 0;
			if (!Meta.Fits(u, rewards, times) && !(freed >= P.Int(exchange, "amount", 1) * times))
				return Reply.Error(ErrorCode.CLIENT, "the bag is full");
			Reply r = new Reply(s);
			foreach (Dictionary<string, object> hero in heroes)
				Meta.RemoveHero(r, u, hero);
			foreach (Dictionary<string, object> equip in equips)
				r.Delete("equipBag", equip);
			Rewards.Gains gains = new Rewards.Gains();
			Meta.GiveAll(r, rewards, gains, times);
			return Done(r, gains);
		}

		/// <summary>Whether the rows' ids (field) are exactly the needed ids, times over.</summary>
		static bool Same(List<int> needed, List<Dictionary<string, object>> rows, string field, int times)
		{
			List<int> want = new List<int>();
			for (int i = 0; i < times; i++)
				want.AddRange(needed);
			List<int> have = new List<int>();
			foreach (Dictionary<string, object> row in rows)
				have.Add(P.Int(row, field));
			want.Sort();
			have.Sort();
			return string.Join(",", want) == string.Join(",", have);
		}

		#endregion

		#region Achievements and ranking

		static Reply Achievement(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			MetaSetup.Ensure(u);
			int id = P.Int(param, "achievementID");
			Dictionary<string, object> row = u.Find("achievement", "achievementID", id);
			if (row == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown achievement " + id);
			if (!P.Bool(row, "completed") || P.Bool(row, "collected"))
				return Reply.Error(ErrorCode.CLIENT, "the achievement cannot be collected");
			List<Dictionary<string, object>> rewards = Meta.RewardsOf(row);
			return Give(s, rewards, r =>
			{
				row["collected"] = true;
				r.Update("achievement", row);
				AfterCollect(r, u);
			});
		}

		static Reply AllAchievements(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			MetaSetup.Ensure(u);
			Reply r = new Reply(s);
			Rewards.Gains gains = new Rewards.Gains();
			int collected = 0;
			foreach (Dictionary<string, object> row in u.Table("achievement").ToArray())
			{
				if (!P.Bool(row, "completed") || P.Bool(row, "collected"))
					continue;
				List<Dictionary<string, object>> rewards = Meta.RewardsOf(row);
				if (!Meta.Fits(u, rewards))
					continue;
				Meta.GiveAll(r, rewards, gains);
				row["collected"] = true;
				r.Update("achievement", row);
				collected++;
			}
			if (collected == 0)
				return Reply.Error(ErrorCode.CLIENT, "no achievement can be collected");
			AfterCollect(r, u);
			return Done(r, gains);
		}

		// Rewards may complete other achievements (more heroes, a higher level ...).
		static void AfterCollect(Reply r, UserState u)
		{
			foreach (Dictionary<string, object> row in u.Table("achievement"))
			{
				if (MetaSetup.Progress(u, row))
					r.Update("achievement", row);
			}
		}

		/// <summary>
		/// Whether a ranking reward (stageRankReward row) is due to the player: his rank in that ranking
		/// (userStageRank) is within rankFrom..rankTo, the ranking has ended, and he has not collected it.
		/// </summary>
		static bool RankDue(UserState u, Dictionary<string, object> reward)
		{
			int rankID = P.Int(reward, "stageRankID");
			Dictionary<string, object> mine = u.Find("userStageRankReward", "stageRankRewardID", P.Int(reward, "stageRankRewardID"));
			if (mine != null && P.Bool(mine, "collected"))
				return false;
			Dictionary<string, object> ranking = u.Find("stageRank", "stageRankID", rankID) ?? DataSet.Find("stageRank", "stageRankID", rankID);
			if (ranking != null && Meta.ReadTime(ranking, "endDate") > Meta.Now)
				return false;
			Dictionary<string, object> rank = u.Find("userStageRank", "stageRankID", rankID);
			int place = rank == null ? 0 : P.Int(rank, "rank");
			return place > 0 && place >= P.Int(reward, "rankFrom") && place <= P.Int(reward, "rankTo");
		}

		static List<Dictionary<string, object>> RankRewards(Dictionary<string, object> reward)
		{
			Dictionary<string, object> row = DataSet.Find("reward", "rewardID", P.Int(reward, "rewardID"));
			return row == null ? new List<Dictionary<string, object>>() : new List<Dictionary<string, object>> { row };
		}

		static void CollectRank(Reply r, Dictionary<string, object> reward, Rewards.Gains gains)
		{
			Meta.GiveAll(r, RankRewards(reward), gains);
			r.Update("userStageRankReward", new Dictionary<string, object> { { "stageRankRewardID", P.Int(reward, "stageRankRewardID") }, { "stageRankID", P.Int(reward, "stageRankID") }, { "collected", true } });
		}

		static Reply RankReward(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int id = P.Int(param, "stageRankRewardID");
			Dictionary<string, object> reward = DataSet.Find("stageRankReward", "stageRankRewardID", id);
			if (reward == null)
				return Reply.Error(ErrorCode.CLIENT, "unknown ranking reward " + id);
			if (!RankDue(u, reward))
				return Reply.Error(ErrorCode.CLIENT, "this ranking reward is not due");
			if (!Meta.Fits(u, RankRewards(reward)))
				return Reply.Error(ErrorCode.CLIENT, "the bag is full");
			Reply r = new Reply(s);
			Rewards.Gains gains = new Rewards.Gains();
			CollectRank(r, reward, gains);
			return Done(r, gains);
		}

		/// <summary>Every due ranking reward of a type (Stage.RankRewardType: daily, weekly).</summary>
		static Reply AllRankRewards(Session s, Dictionary<string, object> param)
		{
			UserState u = s.User;
			int type = P.Int(param, "type");
			Reply r = new Reply(s);
			Rewards.Gains gains = new Rewards.Gains();
			int collected = 0;
			foreach (Dictionary<string, object> reward in DataSet.Table("stageRankReward"))
			{
				if (P.Int(reward, "type") != type || !RankDue(u, reward) || !Meta.Fits(u, RankRewards(reward)))
					continue;
				CollectRank(r, reward, gains);
				collected++;
			}
			if (collected == 0)
				return Reply.Error(ErrorCode.CLIENT, "no ranking reward is due");
			return Done(r, gains);
		}

		#endregion
	}
}
