/*
 * Sends hero, equipment, friend and team requests, turns each server reply into a ServerEvent for
 * EventManager, and offers read-only lookups that pass through to DB. Each sender shows the
 * loading UI, packs its inputs into nested Dictionary and List payloads keyed by "action", creates
 * a ServerRequest bound to its matching handler, and calls SendRequest with a category string:
 * "hero", "equip", "friend" or "team". Each handler reads request.jsonObj and takes the first path
 * that fits: no body, a non-zero error code, a usable result, or none of these. Success paths call
 * DestroyRequest before dispatching, while error paths leave the request alone. The getters query
 * DB.GetInstance() and return its data, some of it copied item by item.
 */
using System.Collections.Generic;

using UnityEngine;
using System.Collections;


public partial class ServerConnection : MonoBehaviour {
	/// <summary>
	/// 히어로 승급 핸들러입니다.
	/// </summary>
	protected virtual void ProgressionHandler(ServerRequest request) {
		// The checks run in a fixed order: a missing body first, then a server error, then a
		// result. A body whose error object has code 0 is not an error and falls through to the
		// result check.
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.POWERUP, ServerEvent.ServerResultCode.ERROR);
			// Local code 1005 is the fixed error every handler in this file reports when jsonObj
			// is null, so listeners can tell a missing body from a server-side failure.
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			ServerEvent e = new ServerEvent(ServerEvent.POWERUP, ServerEvent.ServerResultCode.ERROR);
			// The server's error code goes through Parser.JsonParse<int> before ErrorHandling
			// looks it up, and the server's own message then replaces whatever message
			// ErrorHandling produced.
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			// The raw result is parsed into ProgressionResultServerData before DestroyRequest
			// runs. POWERUP subscribers receive this parsed object under "result", not the raw
			// server data.
			ProgressionResultServerData result = ProgressionResultServerData.Parse(data.result);
			
			//이벤트 디스패치
			ServerEvent e2 = new ServerEvent(ServerEvent.POWERUP, ServerEvent.ServerResultCode.SUCCESS);
			
			//request 삭제
			DestroyRequest(request);
			
			e2.arguments["result"] = result;
			EventManager.GetInstance ().dispatchEvent (e2);
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.POWERUP, ServerEvent.ServerResultCode.ERROR);
			// Reached when the body has neither a non-zero error nor a result. It is reported with
			// local code 1002, and the request is not destroyed.
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
	
	/// <summary>
	/// 히어로 유저 - 스킬업입니다.
	/// </summary>
	public virtual void SkillUp(int bagID, List<int> bagIds) {
		//로딩창
		UIController.getInstance ().showLoading ();
		
		//입력 데이터 dictionary
		List<object> list = new List<object> ();
		// Each material bag ID becomes its own {"bagID": id} entry in the order given. An empty
		// bagIds sends an empty "list" array rather than omitting the key.
		foreach (int theBagID in bagIds) {
			Dictionary<string, object> dictUpleveling = new Dictionary<string, object> ();
			dictUpleveling["bagID"] = theBagID;
			
			list.Add(dictUpleveling);
		}
		
		
		// The top-level bagID is sent apart from the list entries. For bagID 10 and bagIds [3, 4],
		// the payload is {action: "skillUp", bagID: 10, list: [{bagID: 3}, {bagID: 4}]}.
		Dictionary<string, object> dictData = new Dictionary<string, object> ();
		dictData ["action"] = "skillUp";
		dictData ["bagID"] = bagID;
		dictData ["list"] = list;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(SkillUpHandler), "request");
		// Every sender in this file passes "request" to ServerRequest.Create and two false flags
		// to SendRequest, so only the category, the payload and the handler differ between them.
		SendRequest("hero", dictData, serverRequest, false, false);
	}
	
	/// <summary>
	/// 히어로 유저 - 스킬업 핸들러입니다.
	/// </summary>
	protected virtual void SkillUpHandler(ServerRequest request) {
		// Unlike ProgressionHandler, the success path forwards data.result unparsed under
		// "result", so SKILLUP subscribers must handle the raw result type themselves.
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.SKILLUP, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			ServerEvent e = new ServerEvent(ServerEvent.SKILLUP, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			//이벤트 디스패치
			ServerEvent e2 = new ServerEvent(ServerEvent.SKILLUP, ServerEvent.ServerResultCode.SUCCESS);
			
			//request 삭제
			DestroyRequest(request);
			
			e2.arguments["result"] = data.result;
			EventManager.GetInstance ().dispatchEvent (e2);
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.SKILLUP, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
	
	/// <summary>
	/// 장비 승급입니다.
	/// </summary>
	public virtual void EquipmentProgression(List<UIEquipFuseHistory> equipBagIDs) {
		//로딩창
		UIController.getInstance ().showLoading ();
		
		//입력 데이터 dictionary
		List<object> list = new List<object> ();
		// Each fuse history yields one upgrade entry keyed by the target equipment's bagID, with a
		// nested list that always holds exactly one entry: the resolve equipment's bagID. For
		// target 7 and resolve 9 the entry is {equipBagID: 7, list: [{equipBagID: 9}]}. Two
		// histories with the same target become two separate entries, not one merged list.
		foreach (UIEquipFuseHistory history in equipBagIDs) {
			Dictionary<string, object> dictUpgrade = new Dictionary<string, object> ();
			dictUpgrade ["equipBagID"] = history.targetEquip.bagID;
			
			List<object> subList = new List<object> ();
			Dictionary<string, object> dictUpgrade2 = new Dictionary<string, object> ();
			dictUpgrade2 ["equipBagID"] = history.resolveEquip.bagID;
			
			subList.Add (dictUpgrade2);
			dictUpgrade ["list"] = subList;
			
			list.Add (dictUpgrade);
		}
		
		Dictionary<string, object> dictData = new Dictionary<string, object> ();
		// The action is "upgrade" under the "equip" category, and the entries go under
		// "upgradeList" rather than the "list" key used by the hero senders.
		dictData ["action"] = "upgrade";
		dictData ["upgradeList"] = list;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(EquipmentProgressionHandler), "request");
		SendRequest("equip", dictData, serverRequest, false, false);
	}

	/// <summary>
	/// 장비 승급 핸들러입니다.
	/// </summary>
	protected virtual void EquipmentProgressionHandler(ServerRequest request) {
		// Follows the same four-way branch as ProgressionHandler and parses the result into the
		// same ProgressionResultServerData type, but dispatches POWERUP_EQUIPMENT, so listeners
		// for the two upgrades stay separate.
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.POWERUP_EQUIPMENT, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			ServerEvent e = new ServerEvent(ServerEvent.POWERUP_EQUIPMENT, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			ProgressionResultServerData result = ProgressionResultServerData.Parse(data.result);
			
			//이벤트 디스패치
			ServerEvent e2 = new ServerEvent(ServerEvent.POWERUP_EQUIPMENT, ServerEvent.ServerResultCode.SUCCESS);
			
			//request 삭제
			DestroyRequest(request);
			
			e2.arguments["result"] = result;
			EventManager.GetInstance ().dispatchEvent (e2);
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.POWERUP_EQUIPMENT, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
	
	/// <summary>
	/// 친구 요청을 수락합니다.
	/// </summary>
	public virtual void AcceptFriendRequest(int friendRequestID) {
		//로딩창
		UIController.getInstance ().showLoading ();
		
		// Accept, reject and cancel identify the pending request by friendRequestID. Delete and
		// buff instead send a user ID under "friendUserID".
		Dictionary<string, object> dictList3 = new Dictionary<string, object> ();
		dictList3["action"] = "accept";
		dictList3["friendRequestID"] = friendRequestID;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(AcceptFriendRequestHandler), "request");
		SendRequest("friend", dictList3, serverRequest, false, false);
	}
	
	/// <summary>
	/// 친구 요청을 수락하는 핸들러입니다.
	/// </summary>
	protected virtual void AcceptFriendRequestHandler(ServerRequest request) {
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_ACCEPT, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_ACCEPT, ServerEvent.ServerResultCode.ERROR);
			// Only this handler and RequestFriendRequestHandler attach the request to an error
			// event. The other handlers here dispatch errors without it.
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			
			e.request = request; //next 요청을 하는 경우가 있으므로 request는 삭제하지 않는다.
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			//이벤트 디스패치
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_ACCEPT, ServerEvent.ServerResultCode.SUCCESS);
			
			//request 삭제
			DestroyRequest(request);
			
			// The success event carries no arguments, so listeners learn only that the accept
			// succeeded and must refresh any friend data themselves.
			EventManager.GetInstance ().dispatchEvent (e);
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_ACCEPT, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
	
	/// <summary>
	/// 친구 요청을 거절합니다.
	/// </summary>
	public virtual void RejectFriendRequest(int friendRequestID) {
		//로딩창
		UIController.getInstance ().showLoading ();
		
		Dictionary<string, object> dictList3 = new Dictionary<string, object> ();
		// The payload has the same shape as AcceptFriendRequest. The two differ only in the action
		// string and the handler bound to the reply.
		dictList3["action"] = "reject";
		dictList3["friendRequestID"] = friendRequestID;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(RejectFriendRequestHandler), "request");
		SendRequest("friend", dictList3, serverRequest, false, false);
	}
	
	/// <summary>
	/// 친구 요청 수락을 거절하는 핸들러입니다.
	/// </summary>
	protected virtual void RejectFriendRequestHandler(ServerRequest request) {
		// Same branch order as the accept handler, but errors are dispatched without the request
		// attached, and success dispatches FRIEND_REJECT with no arguments.
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_REJECT, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_REJECT, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			//이벤트 디스패치
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_REJECT, ServerEvent.ServerResultCode.SUCCESS);
			
			//request 삭제
			DestroyRequest(request);
			
			EventManager.GetInstance ().dispatchEvent (e);
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_REJECT, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
	
	/// <summary>
	/// 친구 요청을 합니다.
	/// </summary>
	public virtual void RequestFriendRequest(int userID) {
		//로딩창
		UIController.getInstance ().showLoading ();
		
		Dictionary<string, object> dictList3 = new Dictionary<string, object> ();
		dictList3["action"] = "request";
		// The target user goes under "toUserID", a key that no other sender in this file uses, so
		// it cannot share a payload builder with delete or buff.
		dictList3["toUserID"] = userID;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(RequestFriendRequestHandler), "request");
		SendRequest("friend", dictList3, serverRequest, false, false);
	}
	
	/// <summary>
	/// 친구 요청을 하는 핸들러입니다.
	/// </summary>
	protected virtual void RequestFriendRequestHandler(ServerRequest request) {
		// Success carries no arguments. On a server error the request stays on the event, as in
		// AcceptFriendRequestHandler.
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_REQUEST, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_REQUEST, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			
			e.request = request; //next 요청을 하는 경우가 있으므로 request는 삭제하지 않는다.
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			//이벤트 디스패치
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_REQUEST, ServerEvent.ServerResultCode.SUCCESS);
			
			//request 삭제
			DestroyRequest(request);
			
			EventManager.GetInstance ().dispatchEvent (e);
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_REQUEST, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
	
	/// <summary>
	/// 친구를 삭제합니다.
	/// </summary>
	public virtual void DeleteFriend(int userID) {
		//로딩창
		UIController.getInstance ().showLoading ();
		
		Dictionary<string, object> dictList3 = new Dictionary<string, object> ();
		dictList3["action"] = "delete";
		// Delete and buff both address the friend by user ID under "friendUserID", not by the
		// request ID that accept, reject and cancel use.
		dictList3["friendUserID"] = userID;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(DeleteFriendHandler), "request");
		SendRequest("friend", dictList3, serverRequest, false, false);
	}
	
	/// <summary>
	/// 친구를 삭제하는 핸들러입니다.
	/// </summary>
	protected virtual void DeleteFriendHandler(ServerRequest request) {
		// The same four paths as the other friend handlers apply. Only a present result counts as
		// success, and FRIEND_DELETE is dispatched without arguments.
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_DELETE, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_DELETE, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			//이벤트 디스패치
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_DELETE, ServerEvent.ServerResultCode.SUCCESS);
			
			//request 삭제
			DestroyRequest(request);
			
			EventManager.GetInstance ().dispatchEvent (e);
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_DELETE, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
	
	/// <summary>
	/// 친구 버프를 합니다.
	/// </summary>
	public virtual void BuffFriend(int userID) {
		//로딩창
		UIController.getInstance ().showLoading ();

		Dictionary<string, object> dictList3 = new Dictionary<string, object> ();
		dictList3["action"] = "buff";
		dictList3["friendUserID"] = userID;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(BuffFriendHandler), "request");
		SendRequest("friend", dictList3, serverRequest, false, false);
	}
	
	/// <summary>
	/// 친구 버프를 하는 핸들러입니다.
	/// </summary>
	protected virtual void BuffFriendHandler(ServerRequest request) {
		// A success dispatches FRIEND_BUFF with no arguments. A server error keeps the server's
		// message and does not attach the request.
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_BUFF, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_BUFF, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			//이벤트 디스패치
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_BUFF, ServerEvent.ServerResultCode.SUCCESS);
			
			//request 삭제
			DestroyRequest(request);
			
			EventManager.GetInstance ().dispatchEvent (e);
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_BUFF, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
	
	/// <summary>
	/// 친구 요청을 취소합니다.
	/// </summary>
	public virtual void CancelFriendRequest(int friendRequestID) {
		//로딩창
		UIController.getInstance ().showLoading ();
		
		Dictionary<string, object> dictList3 = new Dictionary<string, object> ();
		dictList3["action"] = "cancel";
		// Cancel sends friendRequestID like accept and reject, under the action "cancel".
		dictList3["friendRequestID"] = friendRequestID;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(CancelFriendRequestHandler), "request");
		SendRequest("friend", dictList3, serverRequest, false, false);
	}
	
	/// <summary>
	/// 친구 요청을 취소하는 핸들러입니다.
	/// </summary>
	protected virtual void CancelFriendRequestHandler(ServerRequest request) {
		// Error events are dispatched without the request, and success calls DestroyRequest before
		// FRIEND_CANCEL is sent.
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_CANCEL, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_CANCEL, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			//이벤트 디스패치
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_CANCEL, ServerEvent.ServerResultCode.SUCCESS);
			
			//request 삭제
			DestroyRequest(request);
			
			EventManager.GetInstance ().dispatchEvent (e);
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_CANCEL, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
	
	/// <summary>
	/// 친구 검색을 시도합니다.
	/// </summary>
	public virtual void SearchFriendRequest(int userID) {
		//로딩창
		UIController.getInstance ().showLoading ();
		
		Dictionary<string, object> dictList3 = new Dictionary<string, object> ();
		dictList3["action"] = "search";
		// The searched ID goes under "userID" with the action "search". Whether a match exists is
		// decided entirely from the reply in SearchFriendRequestHandler.
		dictList3["userID"] = userID;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(SearchFriendRequestHandler), "request");
		SendRequest("friend", dictList3, serverRequest, false, false);
	}
	
	/// <summary>
	/// 친구 검색을 시도하는 핸들러입니다.
	/// </summary>
	protected virtual void SearchFriendRequestHandler(ServerRequest request) {
		// Success is decided by data.user being present with a non-zero userID, not by
		// data.result. A reply that has a result but no user therefore falls through to the final
		// branch, where the result code is inspected.
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_SEARCH, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_SEARCH, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.message;
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.user != null && data.user.userID != 0) {
			//이벤트 디스패치
			ServerEvent e = new ServerEvent(ServerEvent.FRIEND_SEARCH, ServerEvent.ServerResultCode.SUCCESS);
			
			//request 삭제
			DestroyRequest(request);
			
			// The found user and card are wrapped, and the type comes from the first check that
			// matches, in this order: the current user, an existing friend, someone who invited
			// this user, someone this user invited. If none match, type keeps whatever value
			// SearchFriendResultDataServerData starts with.
			SearchFriendResultDataServerData result = new SearchFriendResultDataServerData(data.user, data.card);
			
			// The comparison is against mUserId, so searching your own ID yields Myself even if a
			// DB list would also match.
			if(mUserId == data.user.userID)
			{
				result.type = SearchFriendResultDataServerData.FriendType.Myself;
			}
			else if(DB.GetInstance().isThisMyFriend(result.user.userID))
			{
				result.type = SearchFriendResultDataServerData.FriendType.AlreadyFriend;
			}
			else if(DB.GetInstance().isThisInvitedMe(result.user.userID))
			{
				result.type = SearchFriendResultDataServerData.FriendType.HeRequestedMe;
			}
			else if(DB.GetInstance().isMeInviteThis(result.user.userID))
			{
				result.type = SearchFriendResultDataServerData.FriendType.MeRequestedHim;
			}
			
			e.arguments["result"] = result;
			
			EventManager.GetInstance ().dispatchEvent (e);
		} else {
			//찾는 user가 없는 경우는 이벤트 핸들러 처리가 좀 틀림
			if(data.result != null) {
				// Result code 3001 is dispatched as a successful FRIEND_SEARCH, not an error. Its
				// result holds a fresh UserReturnData, a null card and type NoThisUser, and the
				// request is destroyed as on any other success.
				if(data.result.code == 3001) {
					ServerEvent e = new ServerEvent(ServerEvent.FRIEND_SEARCH, ServerEvent.ServerResultCode.SUCCESS);
					
					//request 삭제
					DestroyRequest(request);
					
					SearchFriendResultDataServerData result = new SearchFriendResultDataServerData(new UserReturnData(), null);
					result.type = SearchFriendResultDataServerData.FriendType.NoThisUser;
					
					e.arguments["result"] = result;
					EventManager.GetInstance ().dispatchEvent (e);
				} else {
					// Any other result code without a user is reported as local error 1002, and
					// the request is not destroyed.
					ServerEvent e = new ServerEvent(ServerEvent.FRIEND_SEARCH, ServerEvent.ServerResultCode.ERROR);
					e.error = ErrorHandler.ErrorHandling (1002);
					EventManager.GetInstance ().dispatchEvent (e);
				}
			} else {
				ServerEvent e = new ServerEvent(ServerEvent.FRIEND_SEARCH, ServerEvent.ServerResultCode.ERROR);
				e.error = ErrorHandler.ErrorHandling (1002);
				EventManager.GetInstance ().dispatchEvent (e);
			}
		}
	}
	
	/// <summary>
	/// 친구 리스트를 받아옵니다.
	/// </summary>
	public virtual List<FriendData> GetFriendList() {
		List<FriendData> friendListOrigin = DB.GetInstance ().friendList(string.Empty, string.Empty);
		List<FriendData> friendListOriginClone = new List<FriendData>();

		// A friend with no card is only logged with Debug.LogError and is not skipped, so callers
		// can still receive FriendData entries whose card is null.
		foreach (FriendData origin in friendListOrigin) {
			FriendData clone = new FriendData(origin);
			if(origin.card == null) {
				Debug.LogError("No card data for this friend : " + origin.userID);
			}
			friendListOriginClone.Add(clone);
		}
		return friendListOrigin;
	}
	
	/// <summary>
	/// 팀에서 부팀장을 찾아낸다. 팀 번호도 넘겨준다.
	/// </summary>
	/// <returns>
	/// The partner.
	/// </returns>
	public virtual FriendData GetPartner(int userID, int teamID) {
		// The DB result is copied with the FriendData copy constructor and the copy is returned.
		// The missing-card check reads the original, and it only logs.
		FriendData friend = DB.GetInstance ().GetPartner(userID, teamID);
		FriendData friendClone = new FriendData(friend);
		
		if(friend.card == null) {
			Debug.LogError("No card data for this friend : " + friend.userID);
		}
		return friendClone;
	}
	
	/// <summary>
	/// 전세계 유저 리스를 받아옵니다.
	/// </summary>
	public virtual List<FriendData> GetForeignerList() {
		// The foreigner list is returned as DB supplies it, with no copying and no card check.
		List<FriendData> friendListOrigin = DB.GetInstance ().foreignerList();
		return friendListOrigin;
	}
	
	/// <summary>
	/// 친구 요청 여부를 확인합니다.
	/// </summary>
	public virtual bool IsFriendRequest(int _uid)
	{
		// Returns true if _uid appears as either userID or requestUserID in any pending entry, and
		// false for an empty list. For a single entry {userID 5, requestUserID 8}, both 5 and 8
		// return true and any other ID returns false.
		List<FriendRequestData> friendRequestListOrigin = DB.GetInstance ().friendRequestList();

		foreach(FriendRequestData friend in friendRequestListOrigin)
		{
			if(friend.userID == _uid)
			{
				return true;
			}
			else if(friend.requestUserID == _uid)
			{
				return true;
			}
		}

		return false;
	}
	
	/// <summary>
	/// 친구 요청 리스트를 받아옵니다.
	/// </summary>
	public virtual List<FriendRequestData> GetFriendRequest(UIDefine.ListOrder theOrder = UIDefine.ListOrder.NO, int theFilter = 0) {
		// Each entry is copied with the FriendRequestData copy constructor, and the list of copies
		// is returned in DB order.
		List<FriendRequestData> friendListOrigin = DB.GetInstance ().friendRequestList();
		List<FriendRequestData> friendListOriginClone = new List<FriendRequestData>();

		foreach (FriendRequestData origin in friendListOrigin) {
			FriendRequestData clone = new FriendRequestData(origin);
			friendListOriginClone.Add(clone);
		}
		return friendListOriginClone;
	}
	
	/// <summary>
	/// 장비 리스트를 받아옵니다.
	/// </summary>
	public virtual List<EquipBagSyncData> GetEquipmentList() {
		// Looks up the equipment bag for this connection's own mUserId, so it always reflects the
		// logged-in user and never a friend's.
		List<EquipBagSyncData> equipListOrigin = DB.GetInstance().getEquipBag(this.mUserId);
		return equipListOrigin;
	}
	
	public virtual int GetEquipRequiredMoney(int equipID, int level) {
		// Fetches the upgrade row for the given equipment ID and level and returns only its money
		// field.
		EquipmentUpgradeSyncData upgradeInfo = DB.GetInstance ().getEquipmentUpgrade (equipID, level);
		return upgradeInfo.money;
	}
	
	/// <summary>
	/// 장비를 받아옵니다.
	/// </summary>
	public virtual EquipBagSyncData GetEquipByID(int equipmentID, int level = 1) {
		// When the caller omits level it defaults to 1. The DB entry is returned directly, without
		// a copy.
		EquipBagSyncData origin = DB.GetInstance().getEquipLevel(equipmentID, level);
		return origin;
	}
	
	/// <summary>
	/// 팀 리스트를 받아옵니다.
	/// </summary>
	public virtual List<Team> GetTeamList() {
		List<Team> teamListOrigin = DB.GetInstance().getTeam();
		
		return teamListOrigin;
	}

	public virtual BagHeroes GetHeroById(int theBagId)
	{
		BagHeroes theHero = DB.GetInstance().getBagByID(theBagId);
		return theHero;
	}
	
	/// <summary>
	/// 팀을 설정합니다.
	/// </summary>
	public virtual void SetTeam(List<Team> theTeams) {
		//로딩창
		UIController.getInstance ().showLoading ();
		
		//입력 데이터 dictionary
		List<object> teamList = new List<object> ();
		// Builds one entry per team, holding its teamID and a "members" list. Each member is sent
		// as its bagID, plus an "equips" list of equipBagID entries only when it has at least one
		// equipment. For team 1 with hero 20 wearing equipment 31 and hero 21 wearing none,
		// members becomes [{equips: [{equipBagID: 31}], bagID: 20}, {bagID: 21}].
		foreach (Team theTeam in theTeams) {
			
			Dictionary<string, object> dictTeam = new Dictionary<string, object> ();
			
			//입력 데이터 dictionary
			List<object> bagHeroesList = new List<object> ();
			List<BagHeroes> heroes = theTeam.heroes;
			foreach (BagHeroes theHeroes in heroes) {
				Dictionary<string, object> dictBagHeroes = new Dictionary<string, object> ();
				
				Dictionary<string, object> dictUser = new Dictionary<string, object>();
				// equips is read through Count before anything else, so each hero's equips list
				// must be non-null. When the list is empty, the "equips" key is left out rather
				// than sent empty.
				if (theHeroes.equips.Count > 0)
				{
					List<object> bagHeroesEquips = new List<object>();
					foreach (EquipBagSyncData theEquip in theHeroes.equips)
					{
						Dictionary<string, object> dictBagEquip = new Dictionary<string, object>();
						dictBagEquip["equipBagID"] = theEquip.equipBagID;
						bagHeroesEquips.Add(dictBagEquip);
					}
					dictBagHeroes ["equips"] = bagHeroesEquips;
				}
				
				dictBagHeroes ["bagID"] = theHeroes.bagID;
				bagHeroesList.Add(dictBagHeroes);
			}
			
			dictTeam ["teamID"] = theTeam.teamId;
			dictTeam ["members"] = bagHeroesList;
			
			teamList.Add (dictTeam);
		}
		
		Dictionary<string, object> dictData = new Dictionary<string, object> ();
		dictData ["action"] = "formation";
		// Every team passed in goes out in one "formation" request under the "team" category, so a
		// single reply covers all of them.
		dictData ["teams"] = teamList;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(SetTeamHandler), "request");
		SendRequest("team", dictData, serverRequest, false, false);
	}
	
	/// <summary>
	/// The null-body and error paths match the other handlers, but success also depends on the
	/// result code cast to SET_TEAM_MESSAGE.
	/// </summary>
	protected void SetTeamHandler(ServerRequest request) {
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.FORMATION, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			
			ServerEvent e = new ServerEvent(ServerEvent.FORMATION, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			//data의 결과가 TEAM_CHANGED인 경우 이벤트를 디스패치합니다.
			SET_TEAM_MESSAGE result = (SET_TEAM_MESSAGE)data.result.code;
			// Only TEAM_CHANGED destroys the request and dispatches a FORMATION success. For any
			// other code this method returns without dispatching an event or calling
			// DestroyRequest.
			if (result == SET_TEAM_MESSAGE.TEAM_CHANGED)
			{
				ServerEvent e = new ServerEvent(ServerEvent.FORMATION, ServerEvent.ServerResultCode.SUCCESS);
				DestroyRequest(request);
				EventManager.GetInstance ().dispatchEvent (e);
			}
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.FORMATION, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
	
	/// <summary>
	/// 팀 부팀장을 설정합니다.
	/// </summary>
	public virtual void SetTeamLeader(int teamId) {
		//로딩창
		UIController.getInstance ().showLoading ();
		
		Dictionary<string, object> dictData = new Dictionary<string, object> ();
		dictData ["action"] = "leader";
		// Only the team ID is sent, with the action "leader" under the "team" category.
		dictData ["teamID"] = teamId;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(SetTeamLeaderHandler), "request");
		SendRequest("team", dictData, serverRequest, false, false);
	}
	
	/// <summary>
	/// Mirrors SetTeamHandler but dispatches SET_TEAM_LEADER, so formation and leader listeners
	/// never receive each other's events.
	/// </summary>
	protected void SetTeamLeaderHandler(ServerRequest request) {
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.SET_TEAM_LEADER, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			
			ServerEvent e = new ServerEvent(ServerEvent.SET_TEAM_LEADER, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			//data의 결과가 TEAM_CHANGED인 경우 이벤트를 디스패치합니다.
			SET_TEAM_MESSAGE result = (SET_TEAM_MESSAGE)data.result.code;
			// As in SetTeamHandler, result codes other than TEAM_CHANGED dispatch nothing and
			// leave the request in place.
			if (result == SET_TEAM_MESSAGE.TEAM_CHANGED)
			{
				ServerEvent e = new ServerEvent(ServerEvent.SET_TEAM_LEADER, ServerEvent.ServerResultCode.SUCCESS);
				DestroyRequest(request);
				EventManager.GetInstance ().dispatchEvent (e);
			}
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.SET_TEAM_LEADER, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
	
	/// <summary>
	/// 히어로 - 판매.
	/// </summary>
	public virtual void SellHeroes(List<BagHeroes> heroes) {
		// Converts the heroes to their bag IDs, keeping their order, and delegates to the
		// List<int> overload, so both overloads produce the same payload.
		List<int> list = new List<int> ();
		foreach (BagHeroes hero in heroes) {
			list.Add(hero.bagID);
		}
		
		SellHeroes (list);
	}
	
	/// <summary>
	/// 히어로 - 판매.
	/// </summary>
	public virtual void SellHeroes(List<int> heroes) {
		//로딩창
		UIController.getInstance ().showLoading ();
		
		// Each ID becomes {bagID: id} under "list". The request shares the "hero" category with
		// SkillUp and is told apart by the action "sell".
		List<object> list = new List<object>();
		foreach (int id in heroes) {
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict["bagID"] = id;
			list.Add(dict);
		}
		
		Dictionary<string, object> dictData = new Dictionary<string, object> ();
		dictData ["action"] = "sell";
		dictData ["list"] = list;
		
		ServerRequest serverRequest = ServerRequest.Create(new ServerRequest.ServerResponseHandler(SellHeroesHandler), "request");
		SendRequest("hero", dictData, serverRequest, false, false);
	}
	
	protected void SellHeroesHandler(ServerRequest request) {
		ServerReturnData data = request.jsonObj;
		if (data == null) {
			ServerEvent e = new ServerEvent(ServerEvent.SELL_HERO, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1005);
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.error != null && data.error.code != 0) {
			//error가 있는 경우
			ServerEvent e = new ServerEvent(ServerEvent.SELL_HERO, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (Parser.JsonParse<int>(data.error.code));
			e.error.message = data.error.message;
			EventManager.GetInstance ().dispatchEvent (e);
		} else if (data.result != null) {
			// Only moneyGain is read from the result. It is forwarded in a Hashtable under the
			// "result" key, so SELL_HERO subscribers read it as map["moneyGain"].
			int moneyGain = data.result.moneyGain;
			Hashtable map = new Hashtable();
			map["moneyGain"] = moneyGain;
			
			ServerEvent e = new ServerEvent(ServerEvent.SELL_HERO, ServerEvent.ServerResultCode.SUCCESS);
			DestroyRequest(request);
			e.arguments["result"] = map;
			EventManager.GetInstance ().dispatchEvent (e);
		} else {
			ServerEvent e = new ServerEvent(ServerEvent.SELL_HERO, ServerEvent.ServerResultCode.ERROR);
			e.error = ErrorHandler.ErrorHandling (1002);
			EventManager.GetInstance ().dispatchEvent (e);
		}
	}
}
