/*
 * Runs the equipment tier-up screen and its smith animation. Awake caches the base card, the cost
 * label, the fixed-option labels and four before/after option rows by hierarchy path. Init fills
 * those from an EquipData and starts loading the smith directing prefab. When the server reply
 * arrives, OnRecvTierUp merges it into player data, calls Init again with the refreshed item and
 * plays the directing. FinishTierUpDirecting tears that down, restores lighting and music, opens
 * the equip info window and leaves this one. Init needs Awake's cached objects, and
 * PlayTierUpDirecting needs _smithPrefab loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

[WindowPrefabAttribute(WindowPrefabPath.M4_UI__WindowUI__WindowTierUp)]
public class WindowTierUp : BaseWindow
{
    /// <summary>
    /// Surface that shows the directing render. Init hides it, PlayTierUpDirecting parents the
    /// result card to it and shows it, and FinishTierUpDirecting clears and hides it.
    /// </summary>
    public UITexture directingTextureUi;

    /// <summary>
    /// Initialized with the refreshed item before each directing. Its OpenCard is handed to the
    /// directing as a callback.
    /// </summary>
    public TierUpResult tierUpResult;

    /// <summary>
    /// Taken from the directing object spawned in PlayTierUpDirecting. FinishTierUpDirecting
    /// destroys that object through it.
    /// </summary>
    public SmithDirecting smithDirecting {get; private set;}

    /// <summary>
    /// Filled once by LoadDirecting and kept across Init calls, so later tier-ups reuse the loaded
    /// prefab.
    /// </summary>
    private GameObject _smithPrefab = null;

    // 티어업 완료시 켜지는 카드 UI
    private GameObject _equipCardGo = null;

    // 연출용 재료 개수
    private int _ingredientCount;

    private UILabel _gradeGoldCostLabel = null;

    private UIEquipCard _baseCard = null;

    private EquipData _equipData = null;

    /// <summary>
    /// Init clears the item list. For the object list it destroys each object's children but keeps
    /// the objects themselves.
    /// </summary>
    private List<ItemData> _etcItemList = new List<ItemData>();
    private List<GameObject> _etcItemObjList = new List<GameObject>();

    private GameObject _etcItemPrafab = null;

    private UILabel _currentFixOptionLabel;
    private UILabel _afterFixOptionLabel;

    /// <summary>
    /// Four slots per side, indexed 0 to 3, mapped to the hierarchy's Option1 to Option4.
    /// </summary>
    private UISprite[] _currentOptionIconSprite;
    private UILabel[] _currentOptionLabel;

    private UISprite[] _afterOptionIconSprite;
    private UILabel[] _afterOptionLabel;

    private void Start()
    {
        
    }

    private void Update()
    {
        
    }


    private void Awake()
    {
        // Each block below caches its object only while the field is still unset.
        if (_baseCard == null)
        {
            var equipItemUiPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard");
            // Emptying the slot before adding leaves exactly one base card in it.
            NGUITools.DestroyChildren(transform.Find("BaseCardBox/Slot"));
            var go = NGUITools.AddChild(transform.Find("BaseCardBox/Slot").gameObject, equipItemUiPrefab);
            _baseCard = go.GetComponent<UIEquipCard>();
        }

        if (_etcItemPrafab == null)
        {
            _etcItemPrafab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EtcIcon");
        }

        if (_gradeGoldCostLabel == null)
        {
            _gradeGoldCostLabel = transform.Find("GoldCostBox/LabelNeedGold").GetComponent<UILabel>();
        }

        if (_currentFixOptionLabel == null)
        {
            _currentFixOptionLabel = transform.Find("OptionBox/After/FixOption/LabelOptionName").GetComponent<UILabel>();
        }

        if (_afterFixOptionLabel == null)
        {
            _afterFixOptionLabel = transform.Find("OptionBox/Before/FixOption/LabelOptionName").GetComponent<UILabel>();
        }

        if(_currentOptionIconSprite == null)
        {
            _currentOptionIconSprite = new UISprite[4];

            for (int i = 0; i < 4; ++i)
            {
                // Hierarchy names start at 1, so i = 0 finds
                // "OptionBox/Before/Option1/IconBox/Icon".
                string path = string.Format("OptionBox/Before/Option{0}/IconBox/Icon",i + 1);
                _currentOptionIconSprite[i] = transform.Find(path).GetComponent<UISprite>();
            }
        }

        if (_currentOptionLabel == null)
        {
            _currentOptionLabel = new UILabel[4];

            for (int i = 0; i < 4; ++i)
            {
                string path = string.Format("OptionBox/Before/Option{0}/LabelOptionName", i + 1);
                _currentOptionLabel[i] = transform.Find(path).GetComponent<UILabel>();
            }
        }

        if (_afterOptionIconSprite == null)
        {
            _afterOptionIconSprite = new UISprite[4];

            for (int i = 0; i < 4; ++i)
            {
                string path = string.Format("OptionBox/After/Option{0}/IconBox/Icon", i + 1);
                _afterOptionIconSprite[i] = transform.Find(path).GetComponent<UISprite>();
            }
        }

        if (_afterOptionLabel == null)
        {
            _afterOptionLabel = new UILabel[4];

            for (int i = 0; i < 4; ++i)
            {
                string path = string.Format("OptionBox/After/Option{0}/LabelOptionName", i + 1);
                _afterOptionLabel[i] = transform.Find(path).GetComponent<UILabel>();
            }
        }
    }

    public override void Close()
    {
    }

    public void Init(EquipData data)
    {
        // Must be assigned before SetOptionList, which reads tier, options and grade from it.
        _equipData = data;

        _etcItemList.Clear();
        // Only the children are destroyed, so the holder objects remain in the list.
        for(int i = 0; i < _etcItemObjList.Count; ++i)
        {
            NGUITools.DestroyChildren(_etcItemObjList[i].transform);
        }
  
        _baseCard.UpdateEquipData(data);
        SetOptionList();
        SetMeterialItem();

        // 연출 오브젝트를 로드
        if (_smithPrefab == null)
        {
            // The load is asynchronous, and _smithPrefab stays null until it completes. An Init
            // call before then starts another load.
            StartCoroutine(LoadDirecting());
        }

        directingTextureUi.gameObject.SetActive(false);
    }

    IEnumerator LoadDirecting()
    {
        if (_smithPrefab == null)
        {
            if (GameManager.instance.useBundleFX)
            {
                bool loadshow = false;
                // Shows the indicator only if none is active, and records that, so it only hides
                // an indicator it showed itself.
                if (!Overlay.instance.IsActiveLoadingIndicator())
                {
                    Overlay.instance.ActivateLoadingIndicator(true, "LoadDirecting");
                    loadshow = true;
                }

                // Waits for the bundle, then takes the prefab from it under the same key.
                yield return ABDownloader.Instance.LoadBundleOfAssetAsync("Directing/Smith", false);
                _smithPrefab = ABDownloader.Instance.GetLoadedAsset<GameObject>("Directing/Smith", false);
                if (loadshow)
                {
                    Overlay.instance.ActivateLoadingIndicator(false, "LoadDirecting");
                }
            }
            else
            {
                _smithPrefab = jRes.LoadData<GameObject>("Directing/Smith");
            }
        }
    }

    public override void OnBack()
    {
        base.OnBack();

        if (_baseCard != null)
        {
            _baseCard.DestroyItemUiRenderer();
        }
        // Hides the inventory window together with this one.
        WindowInventory window = WindowManager.instance.GetWindow<WindowInventory>();
        window.gameObject.SetActive(false);
        gameObject.SetActive(false);
    }

    public void SetMeterialItem()
    {
    }

    private void SetOptionList()
    {
        // Hides every row first; the steps below show only the rows that apply.
        for (int i = 0; i < 4; ++i)
        {
            _currentOptionIconSprite[i].gameObject.SetActive(false);
            _currentOptionLabel[i].gameObject.SetActive(false);

            _afterOptionIconSprite[i].gameObject.SetActive(false);
            _afterOptionLabel[i].gameObject.SetActive(false);
        }

        // 티어에 해당하는 옵션을 세팅해준다.
        if (_equipData.tier < 4)
        {
            // For tiers 1 to 3, the after-side row at index tier - 1 becomes a placeholder for the
            // option this tier-up adds. For example, tier 2 gives index 1, so the second row shows
            // question marks with the socket icon. Tier 4 and above get no placeholder.
            SetRandomOption(_equipData.tier - 1);
        }
        
        var fixedOptionData = TableManager.instance.GetTable<ItemTableList>().GetItemOption(_equipData.equipBaseTable.fixedOptionID);

        // The fixed option stays through a tier-up, so both sides show it; an item without one
        // (id 0) shows neither.
        bool hasFixedOption = _equipData.equipBaseTable.fixedOptionID != 0;
        _currentFixOptionLabel.gameObject.SetActive(hasFixedOption);
        _afterFixOptionLabel.gameObject.SetActive(hasFixedOption);
        if (hasFixedOption)
        {
            fixedOptionData.SetStringData(_currentFixOptionLabel, false);
            fixedOptionData.SetStringData(_afterFixOptionLabel, false);
        }

        // A tier 1 item has no existing options to list.
        if (_equipData.tier == 1)
            return;

        // Rows 0 to tier - 2 show the existing options on both sides from the same options[i]. For
        // example, tier 3 fills rows 0 and 1, and SetOption's return value sets each row's
        // visibility. The loop stops before row tier - 1, so the placeholder stays.
        for(int i = 0; i < _equipData.tier - 1; ++i)
        {
            // 현재 옵션
            bool isActive = StaticFunction.SetOption(_currentOptionLabel[i],_currentOptionIconSprite[i],_equipData.options[i], _equipData.grade);
            _currentOptionLabel[i].gameObject.SetActive(isActive);
            _currentOptionIconSprite[i].gameObject.SetActive(isActive);

            // 티어 업이후 옵션
            isActive = StaticFunction.SetOption(_afterOptionLabel[i], _afterOptionIconSprite[i], _equipData.options[i], _equipData.grade);
            _afterOptionLabel[i].gameObject.SetActive(isActive);
            _afterOptionIconSprite[i].gameObject.SetActive(isActive);
        }
    }

    private void SetRandomOption(int index)
    {
        _afterOptionLabel[index].text = "??????????";
        _afterOptionLabel[index].gameObject.SetActive(true);

        _afterOptionIconSprite[index].spriteName = "icon_socket";
        _afterOptionIconSprite[index].gameObject.SetActive(true);
    }

    public void OnRecvTierUp(object req,ApiClient client)
    {
        Overlay.instance.DeactivateLoadingIndicatorReq(req);
        // The request object carries the response used below.
        var qph_req = (TierUP)req;

        // Adds every returned equipment entry to the player data, then passes the response gold to
        // UpdateGold.
        for (int i = 0; i < qph_req.response.EquipmentData.Count; ++i)
        {
            GameManager.instance.playerData.AddEquipData(qph_req.response.EquipmentData[i]);
        }

        GameManager.instance.playerData.UpdateGold(qph_req.response.Gold);

        // 장비 리스트 갱신
        GameManager.instance.playerData.needToUpdate = true;
        // Looks the item up by the card's current guid, so the window and directing use the data
        // just merged in.
        var updatedEquip = GameManager.instance.playerData.GetEquipData(_baseCard.GetEquipData().guid);
        Init(updatedEquip);

        // 갱신된 장비 정보를 사용하여 티어업 연출을 재생
        PlayTierUpDirecting(updatedEquip);
    }

    public void OnTierUp()
    {
    }

    public void PlayTierUpDirecting(EquipData resultEquipData)
    {
        // 모든 사운드를 끊어주고 효과음만 재생시킨다.
        SoundManager.instance.PauseBgm(true);

        // 연출 종료후 불릴 카드를 미리 켜둔다.
        var equipItemUiPrefab = jRes.LoadData<GameObject>("UI/M4_UI/ItemUI/EquipCard");
        if (equipItemUiPrefab != null)
        {
            // Parented under the directing texture and kept hidden until OpenCardDirecting.
            // FinishTierUpDirecting destroys it.
            _equipCardGo = NGUITools.AddChild(this.directingTextureUi.gameObject, equipItemUiPrefab);
            if (_equipCardGo != null)
            {
                var uiEquip = _equipCardGo.GetComponent<UIEquipCard>();
                if (uiEquip != null)
                {
                    uiEquip.UpdateEquipData(resultEquipData);
                }
                uiEquip.ActivateItemUiRenderer(false);
                _equipCardGo.SetActive(false);
            }
        }


        // 라이트가 과장된것 같아서 조정한다.
        RenderSettings.ambientLight = new Color(58/255f, 36/255f, 42/255f);
        // Pairs with FinishTierUpDirecting, which restores a brighter colour and intensity 0.7.
        // Change both places together.
        RenderSettings.ambientIntensity = 1f;

        // 결과창을 초기화한다.
        tierUpResult.Init(this, resultEquipData);

        // 대장간 연출을 위치 이동 시킨다.
        GameObject directingGo = Instantiate(_smithPrefab, new Vector3(0, -100, 0), Quaternion.identity) as GameObject;
        // Spawned at y = -100, away from the window, with its image routed into directingTextureUi
        // through DirectingTexture.
        if (directingGo != null)
        {
            DirectingTexture directingTexture = directingGo.GetComponent<DirectingTexture>();
            if (directingTexture != null)
            {
                directingTexture.SetTextureTo(this.directingTextureUi);
            }

            smithDirecting = directingGo.GetComponent<SmithDirecting>();
            if (smithDirecting != null)
            {
                // Passes the refreshed item, 0, _ingredientCount and Result.NONE, with
                // tierUpResult.OpenCard as the callback.
                smithDirecting.Init(resultEquipData, 0, _ingredientCount,SmithDirecting.Result.NONE,tierUpResult.OpenCard, null);
            }
        }

        // 연출 텍스쳐를 켠다.
        this.directingTextureUi.gameObject.SetActive(true);
    }

    public void OpenCardDirecting()
    {
        // Reveals the card that PlayTierUpDirecting created hidden.
        _equipCardGo.SetActive(true);
    }

    public void FinishTierUpDirecting(EquipData equipData)
    {
        // 연출텍스쳐를 끈다.
        if (this.directingTextureUi != null)
        {
            // Drops the texture reference before its directing object is destroyed below.
            directingTextureUi.mainTexture = null;
            directingTextureUi.gameObject.SetActive(false);
        }

        if (_equipCardGo != null)
        {
            // Destroying the card and directing object lets the next tier-up create fresh ones.
            Destroy(_equipCardGo);
        }

        if (smithDirecting != null)
        {
            Destroy(smithDirecting.gameObject);
        }

        // 라이트 설정을 원상복구한다.
        RenderSettings.ambientLight = new Color(135 / 255f, 106/255f, 106/255f);
        RenderSettings.ambientIntensity = 0.7f;

        // 티어업 이후 카드 정보를 보여주는 창을 켠다.
        WindowEquipInfo window = WindowManager.instance.GetWindow<WindowEquipInfo>();
        window.Init(equipData);
        // When the info window closes, the grade-up window opens.
        window.onCloseAction = TurnOnGradeUpWindow;
        window.SetWindowActive(true);

        // 현재 창을 Back한다.
        OnBack();

        // Music resumes last, undoing the PauseBgm(true) in PlayTierUpDirecting.
        SoundManager.instance.PauseBgm(false);
    }

    // 티어업 창 없이 바로 승급창을 켜준다.
    private void TurnOnGradeUpWindow()
    {
        WindowGradeUp window = WindowManager.instance.GetWindow<WindowGradeUp>();
        // Uses the base card's item, which Init refreshed to the post-tier-up data in
        // OnRecvTierUp.
        window.Init(_baseCard.GetEquipData());
        window.gameObject.SetActive(true);
    }
}
