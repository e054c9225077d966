/*
 * Fills a grid with reward icons for gacha or pandora box results, and runs a one-shot callback
 * when the window is disabled. Each Init overload clears the grid, adds one icon per entry with a
 * hold event, names the icon by its kind, and then asks the grid to reposition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowGachaResult)]
public class WindowGachaResult : BaseMainWindow
{
    UIGrid _grid;

    public Action onCloseAction { get; set; }

    void Awake()
    {
        if (_grid == null)
        {
            _grid = this.transform.Find("Window/Grid").GetComponent<UIGrid>();
        }
    }

    void OnDisable()
    {
        // During shutdown the callback is neither run nor cleared.
        if (GameManager.isShuttingDown)
        {
            return;
        }

        // The callback is copied and cleared before it is invoked, so it runs once, and a callback
        // that sets a new onCloseAction keeps the new one.
        var onCloseAction = this.onCloseAction;
        this.onCloseAction = null;
        if (onCloseAction != null)
        {
            onCloseAction();
        }
    }

    public void Init(List<EquipData> listEquipData)
    {
        _grid.DeleteAllChild();
        for (int i = 0; i < listEquipData.Count; ++i)
        {
            var icon = StaticFunction.AddEquipIcon(_grid.gameObject, listEquipData[i], IconDisplayType.RARITY);
            icon.GetComponent<UIEquipIcon>().AddHoldEvent();
            icon.name = "Equip";
        }
        // Set after all icons are added, so the grid lays them out together.
        _grid.repositionNow = true;
    }

    public void Init(List<AvatarData> listAvatarData)
    {
        _grid.DeleteAllChild();
        for (int i = 0; i < listAvatarData.Count; ++i)
        {
            GameObject icon = StaticFunction.AddAvatarIcon(_grid.gameObject, listAvatarData[i], IconDisplayType.RARITY);
            icon.GetComponent<UIAvatarIcon>().AddHoldEvent();
            icon.name = "Avatar";
        }
        _grid.repositionNow = true;

    }
    /// <summary>
    /// RandomBoxData sets the order of the icons, while equipment and avatars are taken from their
    /// own lists by separate counters. For example, types [EquipItem, Etc, EquipItem] with one
    /// EquipmentData entry add an equip icon, a money icon and nothing for the third. Null entries
    /// are skipped.
    /// </summary>
    public void Init(JsonPandoraBoxData pandoraBoxData)
    {
        _grid.DeleteAllChild();
        var itemCount = 0;
        var avatarCount = 0;
        for (int i = 0; i < pandoraBoxData.RandomBoxData.Count; ++i)
        {
            var item = pandoraBoxData.RandomBoxData[i];
            if (item == null)
                continue;
            switch (item.rewardType())
            {
                case PandoraChestRewardType.Etc:
                    // Etc rewards appear as money icons; EtcItem rewards build an ItemData from
                    // the same ID and count.
                    GameObject moneyIconObj = StaticFunction.AddMoneyIcon(_grid.gameObject, item.RewardID, item.RewardCount, true);
                    moneyIconObj.name = "Etc";
                    break;

                case PandoraChestRewardType.EquipItem:
                    if (itemCount < pandoraBoxData.EquipmentData.Count)
                    {
                        var equipmentIcon = StaticFunction.AddEquipIcon(_grid.gameObject, pandoraBoxData.EquipmentData[itemCount], IconDisplayType.RARITY);
                        equipmentIcon.GetComponent<UIEquipIcon>().AddHoldEvent();
                        equipmentIcon.name = "Equip";
                        itemCount++;
                    }
                    break;

                case PandoraChestRewardType.AvatarItem:
                    if (avatarCount < pandoraBoxData.AvatarData.Count)
                    {
                        var avatarIcon = StaticFunction.AddAvatarIcon(_grid.gameObject, pandoraBoxData.AvatarData[avatarCount], IconDisplayType.RARITY);
                        avatarIcon.GetComponent<UIAvatarIcon>().AddHoldEvent();
                        avatarIcon.name = "Avatar";
                        avatarCount++;
                    }
                    break;

                case PandoraChestRewardType.EtcItem:
                    GameObject icon = StaticFunction.AddEtcIcon(_grid.gameObject, new ItemData(item.RewardID, item.RewardCount), IconDisplayType.RARITY);
                    icon.GetComponent<UIEtcItemIcon>().AddHoldEvent();
                    icon.name = "EtcItem";
                    break;
            }
        }
        _grid.repositionNow = true;

    }
}
