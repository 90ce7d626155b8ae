/// <summary>
/// A row of the reward table as a displayable asset (what the reward gives), keyed by rewardID.
/// </summary>
public class UIRewardData : UserAsset
{
	public RewardSyncData rewardServerData { get; private set; }

	public int rewardID { get { return rewardServerData.rewardID; } }

	public UIRewardData(RewardSyncData rewardServerData) : base(rewardServerData)
	{
		this.rewardServerData = rewardServerData;
	}
}
