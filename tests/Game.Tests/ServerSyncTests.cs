/*
 * Runs ServerConnection requests against a FakeGameServer in this process, then checks both what
 * the server received and what the client did with each reply. The constructor resets the world
 * and saves a user id and secret, so the first request always brings the two auth calls that Login
 * answers before the test's own reply function is asked. Start builds the server, points
 * GAME_SERVER_URL at it and registers the probe for the chosen event types. PumpUntilEvents then
 * steps engine frames until that many ServerEvents have reached the probe. Pack can compress and
 * encrypt every reply, so one test covers the packed reply path with the same assertions as the
 * plain ones.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using CompressString;
using UnityEngine;
using Xunit;

namespace GameTests
{
	/// <summary>
	/// ServerConnection's requests against a fake server, the reply's sync applied to DB and
	/// (through SYNC_DONE and RuntimeDBListener) to RuntimeDB, and the ServerEvent sent out.
	/// The device holds an account (user 7) but no token, so each request is parked and sent
	/// after the token renewal (auth "authorization", then auth "token"), as the game does.
	/// </summary>
	public class ServerSyncTests : IDisposable
	{
		/// <summary>
		/// EventManager calls OnServerEvent by name on the probe's GameObject, so the probe must be
		/// a component; events keeps arrival order, which the tests index by position.
		/// </summary>
		public class EventProbe : MonoBehaviour
		{
			public List<ServerEvent> events = new List<ServerEvent>();

			void OnServerEvent(ServerEvent e)
			{
				events.Add(e);
			}
		}

		/// <summary>
		/// A fresh key for each test instance; it becomes GAME_CIPHER_KEY and is also given to the
		/// fake server and to Pack, so client and server always share it.
		/// </summary>
		readonly string key = "test-" + Guid.NewGuid().ToString("N");
		/// <summary>
		/// A separate persistent-data directory per test instance, so no test reads another's saved
		/// DB; Dispose deletes it.
		/// </summary>
		readonly string dataPath = Path.Combine(Path.GetTempPath(), "j2-" + Guid.NewGuid().ToString("N"));
		FakeGameServer server;
		GameObject probeObject;
		EventProbe probe;
		/// <summary>
		/// Set by a test before Start; while false, Pack returns replies unchanged as plain JSON.
		/// </summary>
		bool encryptReplies;

		public ServerSyncTests()
		{
			TestWorld.Reset();
			Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA_PATH", dataPath);
			Environment.SetEnvironmentVariable("GAME_CIPHER_KEY", key);
			// The auth assertions in the first test expect exactly these two values in the
			// authorization request's userID and userSecret.
			PlayerPrefs.SetInt("UserId", 7);
			PlayerPrefs.SetString("Secret", "s3cret");
			PlayerPrefs.Save();
		}

		public void Dispose()
		{
			if (probeObject != null)
				UnityEngine.Object.Destroy(probeObject);
			// The probe is destroyed before TestWorld.Quit, and the server is disposed after it.
			TestWorld.Quit();
			if (server != null)
				server.Dispose();
			// The server URL and key are cleared so a later test in the same process cannot reach
			// this test's server or use its key; the directory delete ignores every error.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", null);
			Environment.SetEnvironmentVariable("GAME_CIPHER_KEY", null);
			try { Directory.Delete(dataPath, true); } catch (Exception) { }
		}

		static string Hero(int bagID, bool favourite)
		{
			// For example, Hero(11, true) gives
			// {"bagID":11,"userID":7,"cardID":5,"favourite":true}, a bag row of card 5 owned by
			// user 7.
			return "{\"bagID\":" + bagID + ",\"userID\":7,\"cardID\":5,\"favourite\":" + (favourite ? "true" : "false") + "}";
		}

		// The login replies; the token reply syncs the player's bag and user row.
		static string Login(FakeGameServer.Call call)
		{
			// A null for any path other than auth makes Start fall through to the test's own reply
			// function.
			if (call.path != "auth")
				return null;
			// The first auth call gets the authorization string; every other auth call gets the
			// token, whose sync replaces the bag with rows 11 and 12 (both not favourite) and the
			// user row with name Neo, the state the tests compare against.
			if ((string)call.param["action"] == "authorization")
				return "{\"authorization\":\"auth-7\"}";
			return "{\"token\":\"tok-7\",\"sync\":{\"bag\":{\"action\":\"replace\",\"data\":[" + Hero(11, false) + "," + Hero(12, false) + "]},"
				+ "\"user\":{\"action\":\"replace\",\"data\":[{\"userID\":7,\"name\":\"Neo\"}]}}}";
		}

		void Start(Func<FakeGameServer.Call, string> reply, params string[] eventTypes)
		{
			// Login is tried first, so a test's reply function only ever sees non-auth calls, and
			// every reply, login included, goes through Pack.
			server = new FakeGameServer(key, call => Pack(Login(call) ?? reply(call)));
			// The URL is only known after the server has been created, so the variable is set here
			// and not in the constructor.
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", server.Url);
			// The main screen builds the runtime tables (and their sync listener) from the DB.
			Assert.NotNull(RuntimeData._instance.db);
			probeObject = new GameObject("probe");
			probe = probeObject.AddComponent<EventProbe>();
			// Only the listed event types are routed to the probe, so other server events never
			// count toward PumpUntilEvents.
			foreach (string type in eventTypes)
				EventManager.GetInstance().addEventListener(type, probeObject, "OnServerEvent");
		}

		string Pack(string reply)
		{
			// A null reply stays null whether or not packing is on, so a test's "no reply" is
			// kept.
			if (reply == null || !encryptReplies)
				return reply;
			// Compression comes first and encryption second, so the client must decrypt before it
			// decompresses.
			return Crypto.Encrypt(StringCompressor.CompressString(reply), key);
		}

		void PumpUntilEvents(int count)
		{
			// ServerEvents reach listeners only while EngineLoop.Step runs; the short sleep gives
			// the server threads time to answer.
			Stopwatch clock = Stopwatch.StartNew();
			while (probe.events.Count < count)
			{
				// The failure message carries the number of server calls, which shows whether the
				// request ever left the client.
				Assert.True(clock.Elapsed.TotalSeconds < 15, "ServerEvent #" + count + " did not come within 15 s; server calls: " + server.Calls.Count);
				EngineLoop.Step();
				Thread.Sleep(2);
			}
		}

		[Fact]
		public void SetFavourite_SendsTheListWithTheRenewedToken_AndTheSyncedRowReachesDBAndRuntimeDB()
		{
			// Only hero calls get an answer; its sync updates row 11 alone, so row 12 must keep
			// the false set by the login's bag replace.
			Start(call => call.path == "hero" ? "{\"result\":{},\"sync\":{\"bag\":{\"updateData\":[" + Hero(11, true) + "]}}}" : null, ServerEvent.SET_FAV);

			ServerConnection.GetInstance().SetFavourite(new List<int> { 11 });
			PumpUntilEvents(1);

			List<FakeGameServer.Call> calls = server.Calls;
			// Auth, auth, then hero shows the favourite request was held until the token renewal
			// had finished.
			Assert.Equal(new[] { "auth", "auth", "hero" }, calls.Select(c => c.path));
			Assert.Equal("authorization", calls[0].param["action"]);
			Assert.Equal("7", calls[0].param["userID"]);
			Assert.Equal("s3cret", calls[0].param["userSecret"]);
			Assert.Equal("token", calls[1].param["action"]);
			Assert.Equal("auth-7", calls[1].authorization);
			FakeGameServer.Call favourite = calls[2];
			Assert.Equal("tok-7", favourite.authorization);
			Assert.Equal("favourite", favourite.param["action"]);
			// The list arrives as a List<object> of JSON numbers; Convert.ToInt64 turns whatever
			// numeric type the parser produced into long for the comparison.
			Assert.Equal(new long[] { 11 }, ((List<object>)favourite.param["list"]).Select(Convert.ToInt64));

			ServerEvent e = Assert.Single(probe.events);
			Assert.Equal(ServerEvent.SET_FAV, e.type);
			Assert.Equal(ServerEvent.ServerResultCode.SUCCESS, e.result);
			Assert.True(DB.GetInstance().getBagByID(11).favourite);
			Assert.False(DB.GetInstance().getBagByID(12).favourite);
			Assert.True(RuntimeData._instance.db.heroBagTable.FindByKey(11).isFavourite);
			Assert.False(RuntimeData._instance.db.heroBagTable.FindByKey(12).isFavourite);
		}

		[Fact]
		public void Rename_ErrorReply_IsReportedWithoutApplyingItsSync_AndARetryWithNoReplyFailsAfterOneAutoRetry()
		{
			int renames = 0;
			// The counter is raised with Interlocked because the reply function runs on the
			// server's threads; only the first rename gets the error with its sync, every later
			// one gets null.
			Start(call => Interlocked.Increment(ref renames) == 1
				? "{\"error\":{\"code\":1100,\"message\":\"Name taken\"},\"sync\":{\"user\":{\"updateData\":[{\"userID\":7,\"name\":\"Taken\"}]}}}"
				: null, ServerEvent.RENAME);

			ServerConnection.GetInstance().Rename("Taken");
			PumpUntilEvents(1);

			ServerEvent e = probe.events[0];
			Assert.Equal(ServerEvent.ServerResultCode.ERROR, e.result);
			Assert.Equal(1100, e.error.errorCode);
			Assert.Equal("Name taken", e.error.message);
			Assert.Equal(ErrorHandler.ErrorHandle.HANDLE_BY_YOURSELF, e.error.errorHandleCode);
			// The name is still the login's Neo, so the error reply's sync, which would set it to
			// Taken, was not applied.
			Assert.Equal("Neo", DB.GetInstance().getUser().name);
			Assert.NotNull(e.request);

			// The popup's retry resends the same form; the server now gives no reply at all.
			e.request.Retry();
			PumpUntilEvents(2);

			ServerEvent failed = probe.events[1];
			Assert.Equal(ServerEvent.ServerResultCode.ERROR, failed.result);
			Assert.Equal(GameStringCode.ERROR_SERVER_CONNECTION_FAILED, failed.error.errorCode);
			Assert.Equal(ErrorHandler.ErrorHandle.RETRY, failed.error.errorHandleCode);
			// Three acc calls: the first rename, the popup's retry, and one automatic retry after
			// the unanswered retry, after which the failure event is sent.
			List<FakeGameServer.Call> renameCalls = server.Calls.Where(c => c.path == "acc").ToList();
			Assert.Equal(3, renameCalls.Count);
			// Every call must carry the same raw form as the first, so the retries resend it
			// unchanged.
			Assert.All(renameCalls, c => Assert.Equal(renameCalls[0].rawParam, c.rawParam));
			Assert.Equal("Neo", DB.GetInstance().getUser().name);
		}

		[Fact]
		public void Rename_EncryptedCompressedReplies_AreParsedAndSyncedLikePlainOnes()
		{
			// Set before Start, so the login replies are packed as well and the token renewal must
			// get through the same decoding.
			encryptReplies = true;
			Start(call => call.path == "acc" ? "{\"result\":{},\"sync\":{\"user\":{\"updateData\":[{\"userID\":7,\"name\":\"Neo Two\"}]}}}" : null, ServerEvent.RENAME);

			ServerConnection.GetInstance().Rename("Neo Two");
			PumpUntilEvents(1);

			Assert.Equal(new[] { "auth", "auth", "acc" }, server.Calls.Select(c => c.path));
			// The name reaches the server URL-encoded, with the space sent as %20.
			Assert.Equal("Neo%20Two", server.Calls[2].param["name"]);
			Assert.Equal(ServerEvent.ServerResultCode.SUCCESS, probe.events[0].result);
			Assert.Equal("Neo Two", DB.GetInstance().getUser().name);
			Assert.Equal("Neo Two", GlobalData.GetInstance().playerProfile.username);
			// Two rows from the login's bag replace: the user sync leaves the runtime hero bag
			// table unchanged.
			Assert.Equal(2, RuntimeData._instance.db.heroBagTable.rowCount);
		}
	}
}
