/*
 * Shows one selectable guild emblem icon and reports clicks by emblem id. Awake finds the Icon,
 * Select and optional EventIcon children by name, so SetGuildEmblemData must come after Awake; the
 * owner assigns clickHandler, which receives the stored emblem's id.
 */
using System;
using UnityEngine;

public class GuildEmblemItem : MonoBehaviour 
{
	private GuildEmblemData	guildEmblemData;

	private UISprite		emblem;
	private GameObject		selected;
    private GameObject      eventIcon;

	public  Action<int>		clickHandler;

	private void Awake()
	{
		emblem = transform.Find("Icon").GetComponent<UISprite>();
		selected = transform.Find("Select").gameObject;

        if (transform.Find("EventIcon") != null)
        {
            eventIcon = transform.Find("EventIcon").gameObject;
        }
	}

	public void SetGuildEmblemData(GuildEmblemData emblemData)
	{
		this.guildEmblemData = emblemData;
		emblem.spriteName = emblemData.iconName;
        // The prefab may have no EventIcon child, in which case eventIcon is null and is skipped.
        if (eventIcon != null)
        {
            eventIcon.SetActive(emblemData.isEvent);
        }
	}

	public void SetSelect(bool select)
	{
		selected.SetActive(select);
	}

	public void SetSelectByIndex(int index)
	{
		// The owner can pass the one selected id to every item; only the item whose emblem id
		// matches turns its Select object on, and the rest turn it off.
		SetSelect(guildEmblemData.id == index ? true : false);
	}

	public void OnClickEmblem()
	{
		if (clickHandler != null)
		{
			clickHandler(guildEmblemData.id);
		}
	}
}
