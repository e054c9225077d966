/*
 * Extends the reward popup with a guild-box variant. Its reward rows are built the same way as the
 * gift list, and it also writes two hero-point labels.
 */
using UnityEngine;
using System.Collections.Generic;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WINDOWUI__WindowRewardGuildBox)]
public class WindowRewardGuildBox : WindowReward
{
	public void SetGuildBoxRewardInfo(List<GuildBoxRewardData> listGuildBoxRewardData)
	{
		RewardListItemAllDeactives();
		
		DailyMissionRewardType rewardtype = DailyMissionRewardType.None;
		int contentsId = 0;
		int countValue = 0;
		
		List<SumRewardType> totalRewardList = new List<SumRewardType>();
		for (int i = 0; i < listGuildBoxRewardData.Count; i++)
		{
			// Each entry is broken into type, id and count, and the results are gathered through
			// AddRewardInfo before one row is drawn per gathered entry.
			StaticFunction.GetGuildBoxRewardInfo(listGuildBoxRewardData[i], out rewardtype, out contentsId, out countValue);
			StaticFunction.AddRewardInfo(totalRewardList, rewardtype, contentsId, countValue);
		}
		
		{
			WindowRewardListItem rewardListItem;
			
			for(int i = 0; i < totalRewardList.Count; ++i)
			{
				GetRewardListItem(out rewardListItem, i);
				
				rewardListItem.SetData(totalRewardList[i].rewardType, totalRewardList[i].rewardId, totalRewardList[i].rewardCount);
				rewardListItem.transform.localPosition = Vector3.zero;
			}
		}
	}
	
	public void SetHeroPointText(int heroPoint, int bonusHeroPoint)
	{
		// "N0" gives a whole number with group separators, for example 12345 becomes "12,345"
		// under a culture that uses commas.
		transform.FindChild("Window/DescriptionBox/PointValue").GetComponent<UILabel>().text = heroPoint.ToString("N0");
		transform.FindChild("Window/DescriptionBox/BounsValue").GetComponent<UILabel>().text = bonusHeroPoint.ToString("N0");
	}
}
