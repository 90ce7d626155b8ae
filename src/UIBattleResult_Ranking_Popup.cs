using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Result popup of a ranking stage: the header panels, then the ranking points of this play, the
/// total counting up from the total before it, and the rank.
/// </summary>
public class UIBattleResult_Ranking_Popup : UIBattleResult_Popup
{
	public RectTransform ranking_RT;
	public Text point_Label;
	public Text totalPoint_Label;
	public Text rank_Label;

	private const float countUpTime = 0.8f;

	protected override void OnSetup()
	{
		// Without a ranking result from the server the ranking block stays hidden.
		ranking_RT.gameObject.SetActive(resultData.haveRankingResult);
		if (resultData.haveRankingResult)
		{
			point_Label.text = "+" + resultData.rankingResult.point.ToNumberString();
			totalPoint_Label.text = (resultData.rankingResultTotalPoint - resultData.rankingResult.point).ToNumberString();
			rank_Label.text = resultData.rankingResult.rank > 0 ? resultData.rankingResult.rank.ToNumberString() : "--";
		}
	}

	protected override IEnumerator PlayExtra()
	{
		if (!resultData.haveRankingResult || resultData.rankingResult.point == 0)
			yield break;

		int from = resultData.rankingResultTotalPoint - resultData.rankingResult.point;
		int to = resultData.rankingResultTotalPoint;
		for (float t = 0; t < countUpTime; t += Time.deltaTime)
		{
			totalPoint_Label.text = Mathf.RoundToInt(Mathf.Lerp(from, to, t / countUpTime)).ToNumberString();
			yield return null;
		}
		totalPoint_Label.text = to.ToNumberString();
	}

	protected override void ForceDoneExtra()
	{
		if (resultData.haveRankingResult)
			totalPoint_Label.text = resultData.rankingResultTotalPoint.ToNumberString();
	}
}
