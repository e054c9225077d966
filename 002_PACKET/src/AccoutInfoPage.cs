/*
 * Plain container of NGUI widget references for a result screen. It covers the chapter and stage
 * names, the gold, cash and experience rows, the current level with its experience slider, a
 * rank-up box comparing max AP before and after, a scrolling grid of opened contents, and the
 * reward items. It holds no logic; whatever owns it fills and reads these fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class AccoutInfoPage
{
	/// <summary>
	/// Reward item objects, kept beside rewardItemInfoList, which holds the widgets for each entry.
	/// </summary>
	public List<GameObject>			rewardItemList			= new List<GameObject>();
	public List<RewardItemInfo>		rewardItemInfoList		= new List<RewardItemInfo>();

	public GameObject	accountInfoPage					= null;

	public UILabel		chapterName						= null;
	public UILabel		stageName						= null;

	public GameObject	resultGoldBox					= null;
	public UILabel		resultGoldName					= null;
	public UILabel		resultGoldValue					= null;

	public GameObject	resultCashBox					= null;
	public UILabel		resultCashName					= null;
	public UILabel		resultCashValue					= null;

	public GameObject	resultRankBox					= null;
	public UILabel		resultExpName					= null;
	public UILabel		resultExpValue					= null;

	public LocalizeLabel	curLevel						= null;
	public UISlider		curExpSlider					= null;
	public UILabel		remainExp						= null;

	/// <summary>
	/// Rank-up widgets: beforeMaxAP and afterMaxAP are two labels joined by changeMaxAPArrow.
	/// </summary>
	public GameObject	rankUpBox						= null;
	public GameObject	rankUpEff						= null;
	public UILabel		beforeMaxAP						= null;
	public GameObject	changeMaxAPArrow				= null;
	public UILabel		afterMaxAP						= null;

	public UIScrollView	openContents					= null;
	public UIGrid		openContentsGrid				= null;

	public GameObject	rewardItemBox					= null;
}
