using System;
using UnityEngine;

namespace API
{
	/// <summary>
	/// Base of the API calls: listens (through EventManager) for the ServerEvent a ServerConnection
	/// request reports, sends the request, and hands the reply to the subclass. Errors are shown
	/// with the standard error popup; for a "retry" error the call keeps listening, since the
	/// popup's retry sends the same request again.
	/// </summary>
	public abstract class Request
	{
		private GameObject listener_GO;

		private string eventType;

		/// <summary>
		/// Listens for eventType, then calls send (which starts the ServerConnection request).
		/// </summary>
		protected void Send(string eventType, Action send)
		{
			this.eventType = eventType;
			listener_GO = new GameObject("API." + GetType().Name);
			UnityEngine.Object.DontDestroyOnLoad(listener_GO);
			ServerEventListener listener = listener_GO.AddComponent<ServerEventListener>();
			listener.onEvent = OnServerEvent;
			EventManager.GetInstance().addEventListener(eventType, listener_GO, "OnServerEvent");
			send();
		}

		private void OnServerEvent(ServerEvent e)
		{
			UIController.getInstance().hideLoading();
			if (e.result == ServerEvent.ServerResultCode.SUCCESS)
			{
				Finish();
				OnSuccess(e);
				return;
			}
			if (e.error != null && e.error.errorHandleCode == ErrorHandler.ErrorHandle.RETRY)
			{
				UIController.getInstance().showErrorPopup(e.error);
				return;
			}
			Finish();
			if (!OnFailed(e))
			{
				UIController.getInstance().showErrorPopup(e.error);
			}
		}

		private void Finish()
		{
			if (listener_GO != null)
			{
				EventManager.GetInstance().removeEventListener(eventType, listener_GO);
				UnityEngine.Object.Destroy(listener_GO);
				listener_GO = null;
			}
		}

		protected abstract void OnSuccess(ServerEvent e);

		/// <summary>
		/// A failed reply; true when the subclass has handled it (no error popup then).
		/// </summary>
		protected virtual bool OnFailed(ServerEvent e)
		{
			return false;
		}

		/// <summary>
		/// Whether the hero bag or the equipment bag is full, so that rewards could not be taken.
		/// </summary>
		protected static bool IsAnySlotFull()
		{
			UserAsset heroSlot = new UserAsset(UserAsset.Type.HERO_SLOT);
			UserAsset equipSlot = new UserAsset(UserAsset.Type.EQUIP_SLOT);
			return heroSlot.slotCurrentCount >= heroSlot.slotMaxCount || equipSlot.slotCurrentCount >= equipSlot.slotMaxCount;
		}
	}

	/// <summary>
	/// The object an API call listens with: EventManager sends the event to OnServerEvent.
	/// </summary>
	public class ServerEventListener : MonoBehaviour
	{
		public Action<ServerEvent> onEvent;

		public void OnServerEvent(ServerEvent e)
		{
			if (onEvent != null)
			{
				onEvent(e);
			}
		}
	}
}
