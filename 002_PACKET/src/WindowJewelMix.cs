/*
 * Builds a scrolling list of jewel recipes grouped by grade from JewelMixTable, and shows the
 * selected recipe's reward, gold cost and ingredients with owned and needed counts. Clicking a
 * list entry parses its object name back into grade and item id to select it. The mix button
 * checks gold and materials locally before sending the request. The reply updates player items and
 * gold, then redraws the same selection. _selectGroupId and _selectJewelId carry the selection
 * from SetMixItem to the send and reply handlers.
 */
using System;
using System.Collections.Generic;
using CallbackDefs;
using UnityEngine;

[WindowPrefab(WindowPrefabPath.M4_UI__WindowUI__WindowJewelMix)]
public class WindowJewelMix : BaseMainWindow
{
    private List<GameObject> _ingredientList = new List<GameObject>();
    private UIEtcItemIcon _rewardItemIcon;
    private UILabel _needGoldLabel;
    private UIGrid _grid;
    private GameObject _jewelBoxPrefab;
    private GameObject _jewelPrefab;
    private GameObject _jewelTitlePrefab;
    private int _selectGroupId;
    private int _selectJewelId;

    public WindowJewelMix()
    {
    }

    public override E_MAIN_WINDOW_ID GetMainWindowID()
    {
      return E_MAIN_WINDOW_ID.MW_ITEM_JEWEL_MIX;
    }

    public override E_MAIN_WINDOW_GROUP GetMainWindowGroup()
    {
      return E_MAIN_WINDOW_GROUP.WG_ITEM;
    }

    private void Start()
    {
    }

    private void Update()
    {
    }

    private void Awake()
    {
      // Collects the six ingredient slots, Slot0 to Slot5. SetMixItem indexes this list by
      // ingredient position, so a recipe with more than six ingredients would go past its end.
      if (this._ingredientList.Count == 0)
      {
        for (int index = 0; index < 6; ++index)
        {
          GameObject gameObject = this.transform.Find(string.Format("JewelMixbox/BaseItem/Slot{0}", (object) index)).gameObject;
          gameObject.transform.Find("EtcIcon").GetComponent<UIEtcItemIcon>().AddHoldEvent((CallbackDefs.IconHoldCallback) null);
          this._ingredientList.Add(gameObject);
        }
      }
      if ((UnityEngine.Object) this._needGoldLabel == (UnityEngine.Object) null)
        this._needGoldLabel = this.transform.Find("GoldCostBox/LabelNeedGold").GetComponent<UILabel>();
      if ((UnityEngine.Object) this._rewardItemIcon == (UnityEngine.Object) null)
      {
        this._rewardItemIcon = this.transform.Find("JewelMixbox/RewardItem/EtcIcon").GetComponent<UIEtcItemIcon>();
        this._rewardItemIcon.AddHoldEvent((CallbackDefs.IconHoldCallback) null);
      }
      if ((UnityEngine.Object) this._grid == (UnityEngine.Object) null)
        this._grid = this.transform.Find("JewelMixTip/Scroll View/Grid").GetComponent<UIGrid>();
      // Prefabs are loaded once: a grade box, an item row and a title row.
      if ((UnityEngine.Object) this._jewelBoxPrefab == (UnityEngine.Object) null)
        this._jewelBoxPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/JewelMixBox", "None");
      if ((UnityEngine.Object) this._jewelPrefab == (UnityEngine.Object) null)
        this._jewelPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/JewelMixItem", "None");
      if ((UnityEngine.Object) this._jewelTitlePrefab == (UnityEngine.Object) null)
        this._jewelTitlePrefab = jRes.LoadData<GameObject>("UI/M4_UI/ScrollViewItem/JewelTitleBox", "None");
      this.SetJewelItemList();
      // Shows a fixed initial recipe. If the table has no such id, SetMixItem returns and the
      // panel keeps its prefab contents.
      this.SetMixItem(1, 11302);
    }

    public override void Close()
    {
    }

    public void SetJewelItemList()
    {
      // Rebuilds the list from scratch: one box per grade group with a title row before its first
      // item. The title key uses the group key plus one, so key 0 reads "GameUI_JewelMix_Grade1".
      // An empty group still adds a box but no title.
      this._grid.DeleteAllChild();
      Dictionary<int, JewelGroupData>.Enumerator dataEtor = Singleton<TableManager>.instance.GetTable<JewelMixTable>().GetJewelGroupDataEtor();
      while (dataEtor.MoveNext())
      {
        GameObject child1 = NGUITools.AddChild(this._grid.gameObject, this._jewelBoxPrefab);
        for (int index = 0; index < dataEtor.Current.Value.jewelDataList.Count; ++index)
        {
          if (index == 0)
          {
            GameObject child2 = NGUITools.AddChild(child1, this._jewelTitlePrefab);
            child2.name = "Title";
            child2.transform.Find("Title").GetComponent<UILabel>().text = Singleton<TableManager>.instance.GetTable<String2Table>().GetStringData(string.Format("GameUI_JewelMix_Grade{0}", (object) (dataEtor.Current.Key + 1)));
          }
          GameObject child3 = NGUITools.AddChild(child1, this._jewelPrefab);
          JewelData data1 = dataEtor.Current.Value.jewelDataList[index];
          EtcItemTable etcItem = Singleton<TableManager>.instance.GetTable<ItemTableList>().GetEtcItem(data1.itemId);
          UILabel component = child3.transform.Find("ItemName").GetComponent<UILabel>();
          // The name comes from the etc item table when the item exists. Otherwise the icon name
          // is shown as plain text.
          if (etcItem != null)
            component.SetTextTag(etcItem.nameStringID + "(name)", Singleton<TableManager>.instance.GetTable<String2Table>().GetItemStringData(etcItem.nameStringID)[0], new object[0]);
          else
            component.SetText(data1.iconName, new object[0]);
          child3.transform.Find("Frame/ItemIcon").GetComponent<UITexture>().mainTexture = jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/Icon_EtcItem/{0}", (object) data1.iconName));
          // The row name encodes the group key and item id, for example "2_500". OnJewelItemClick
          // parses it, so neither part may contain an underscore.
          child3.name = string.Format("{0}_{1}", (object) dataEtor.Current.Key, (object) data1.itemId);
          // Sends this row's button message to this window.
          child3.GetComponent<UIButtonMessage>().target = this.gameObject;
        }
        child1.name = string.Format("GradeBox{0}", (object) dataEtor.Current.Key);
        child1.GetComponent<UIGrid>().Reposition();
      }
      this._grid.Reposition();
    }

    public void OnJewelItemClick(GameObject obj)
    {
      // int.Parse throws if the row name does not have the "key_itemId" form.
      string[] strArray = obj.name.Split('_');
      this.SetMixItem(int.Parse(strArray[0]), int.Parse(strArray[1]));
    }

    public void SetMixItem(int grade, int itemId)
    {
      JewelData jewelData = Singleton<TableManager>.instance.GetTable<JewelMixTable>().GetJewelData(itemId);
      if (jewelData == null)
        return;
      this._selectGroupId = grade;
      this._selectJewelId = itemId;
      this._needGoldLabel.text = jewelData.goldCost.ToString();
      ItemData itemData = GameManager.instance.playerData.GetEtcItemData(itemId);
      if (itemData == null)
        itemData = new ItemData() { itemId = itemId, itemCount = 0 };
      this._rewardItemIcon.UpdateItemData(itemData);
      // Only slots up to the recipe's ingredient count are updated; later slots keep their earlier
      // contents. A zero ingredient id hides the slot icon and clears its count. Otherwise the
      // count reads "owned / needed" and turns red with a blind when short; for example, owning 3
      // of 5 shows "3 / 5" in red.
      for (int index = 0; index < jewelData.ingredientItemList.Count; ++index)
      {
        UIEtcItemIcon component1 = this._ingredientList[index].transform.Find("EtcIcon").GetComponent<UIEtcItemIcon>();
        component1.SetActiveBlind(false);
        component1.gameObject.SetActive(jewelData.ingredientItemList[index].upgradeIngrediant != 0);
        UpgradeIngredient p = jewelData.ingredientItemList[index];
        Color white;
        if (p.upgradeIngrediant != 0)
        {
          int num = 0;
          white = Color.white;
          itemData = GameManager.instance.playerData.GetEtcItemData(jewelData.ingredientItemList[index].upgradeIngrediant);
          if (itemData != null)
          {
            num = itemData.itemCount;
          }
          else
          {
            itemData = new ItemData();
            itemData.itemId = jewelData.ingredientItemList[index].upgradeIngrediant;
            itemData.itemCount = 0;
          }
          if (num < jewelData.ingredientItemList[index].upgradeIngrediantQuantity)
          {
            white = Color.red;
            component1.SetActiveBlind(true);
          }
          this._ingredientList[index].transform.Find("Count").GetComponent<UILabel>().text = string.Format("{0} / {1}", (object) num, (object) jewelData.ingredientItemList[index].upgradeIngrediantQuantity);
          this._ingredientList[index].transform.Find("Count").GetComponent<UILabel>().color = white;
          component1.UpdateItemData(itemData);
        }
        else
          this._ingredientList[index].transform.Find("Count").GetComponent<UILabel>().text = string.Empty;
      }
    }

    private bool IsMakeJewelItem()
    {
      JewelData jewelData = Singleton<TableManager>.instance.GetTable<JewelMixTable>().GetJewelData(this._selectJewelId);
      if (jewelData == null)
        return false;
      for (int index = 0; index < jewelData.ingredientItemList.Count; ++index)
      {
        if (jewelData.ingredientItemList[index].upgradeIngrediant != 0)
        {
          ItemData etcItemData = GameManager.instance.playerData.GetEtcItemData(jewelData.ingredientItemList[index].upgradeIngrediant);
          if (etcItemData == null)
            return false;
          if (etcItemData.itemCount < jewelData.ingredientItemList[index].upgradeIngrediantQuantity)
            return false;
        }
      }
      return true;
    }

    public override void OnClickBackButton()
    {
      this.TryToPopWindow();
    }

    public void OnRecvJewelMix(object req, ApiClient client)
    {
      MetaNetworkManager.Log.Invoke(client.debugLogString);
      Overlay.instance.DeactivateLoadingIndicatorReq(req);
      // Applies the server's updated item list and gold, flags player data for refresh, then
      // redraws the current recipe so counts reflect the result.
      PktJewelComposite pktJewelComposite = (PktJewelComposite) req;
      for (int index = 0; index < pktJewelComposite.response.UpdateItemList.Count; ++index)
        GameManager.instance.playerData.AddEtcItemData(pktJewelComposite.response.UpdateItemList[index]);
      GameManager.instance.playerData.UpdateGold(pktJewelComposite.response.Gold);
      GameManager.instance.playerData.needToUpdate = true;
      this.SetMixItem(this._selectGroupId, this._selectJewelId);
      // For this one id, the reward icon instead shows the first updated item, which requires the
      // response list to be non-empty.
      if (this._selectJewelId != 99999)
        return;
      ItemData etcItemData = GameManager.instance.playerData.GetEtcItemData(pktJewelComposite.response.UpdateItemList[0].itemId);
      if (etcItemData == null)
        return;
      this._rewardItemIcon.UpdateItemData(etcItemData);
    }

    public void OnJewelMix()
    {
      // The gold cost is read back from the label that SetMixItem filled, so a recipe must have
      // been shown first. Gold is checked before materials, and the request is sent only when both
      // pass.
      if (int.Parse(this._needGoldLabel.text) > GameManager.instance.playerData.gold)
      {
        Overlay.instance.ActivateToastMessage(Singleton<TableManager>.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughGold"));
      }
      else
      {
        if (!this.IsMakeJewelItem())
        {
          Overlay.instance.ActivateToastMessage(Singleton<TableManager>.instance.GetTable<String2Table>().GetStringData("GameUI_Popup_Toast_NotEnoughMaterial"));
          return;
        }
        MetaNetworkManager.SendJewelMix(new ApiClient.OnRecvHandler(this.OnRecvJewelMix), this._selectJewelId);
      }
    }
}
