/// <summary>
/// A Facebook friend on the referral (invite) list.
/// </summary>
public class UIFacebookInviteData
{
	public FacebookInviteData inviteServerData { get; private set; }

	public UIFacebookInviteData(FacebookInviteData inviteServerData)
	{
		this.inviteServerData = inviteServerData;
	}
}
