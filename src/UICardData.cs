/// <summary>
/// Wraps card server sync data; the constructor leaves cardID unset.
/// </summary>
public class UICardData
{
    public int cardID;

    public UICardData(CardSyncData cardServerData) {
        this.cardServerData = cardServerData;
    }

    public CardSyncData cardServerData { get; private set; }
}
