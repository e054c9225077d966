/*
 * Holds the character info page root with its per-character result entries, and groups the four
 * widgets that draw one reward item.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterInfoPage
{
	public GameObject								characterInfoPage			= null;
	public List<CharacterResultItem>				charcterResultItemList		= new List<CharacterResultItem>();
}

public class RewardItemInfo
{
	public UITexture		icon;
	public UISprite			frame;
	public UILabel			itemClass;
	public UILabel			count;
}
