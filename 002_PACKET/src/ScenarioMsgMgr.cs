/*
 * Connects NGUI button callbacks and tutorial trigger codes to the scenario singletons. The On*
 * handlers forward clicks, skip, auto-play and log requests to ScenarioControlMgr and
 * ScenarioUIMgr. SetEventCode hides the scenario object and finds the UIScenarioRoot object. It
 * then turns on the tutorial highlight for the trigger code and points that highlight's
 * UIButtonMessage at the matching screen object. EndEventCode reverses this and unpauses the
 * active scenario. The instance is a lazily found or created singleton kept across scene loads.
 */
using UnityEngine;

public class ScenarioMsgMgr : MonoBehaviour
{
    static ScenarioMsgMgr _instance;

    public static ScenarioMsgMgr Instance
    {	// read only
        get {
            if (_instance == null) {
                _instance = FindObjectOfType(typeof(ScenarioMsgMgr)) as ScenarioMsgMgr;

                if (_instance == null) {
                    var obj = new GameObject("ScenarioMsgMgr", typeof(ScenarioMsgMgr));

                    _instance = obj.GetComponent<ScenarioMsgMgr>();
                }
            }

            return _instance;
        }	// read only
    }

    void Awake()
    {
        DontDestroyOnLoad(this);
    }
    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// Forwards the click to ScenarioControlMgr.OnClick.
    /// </summary>
    public void OnScenarioClick()
    {
        ScenarioControlMgr.Instance.OnClick();
    }
    public void OnScenarioSkip()
    {
        // InitObj runs before OnSkip and unpauses the scenario when the root object exists.
        InitObj();
        ScenarioControlMgr.Instance.OnSkip();
    }
    public void OnToggleAuto()
    {
        // UIToggle.current is set by NGUI only during a toggle's callback, so calls made outside
        // one are ignored.
        if (UIToggle.current == null)
            return;

        ScenarioControlMgr.Instance.SetAutoPlay(UIToggle.current.value);
    }
    public void OnScenarioLog()
    {
        ScenarioUIMgr.Instance.OnLog();
    }

    public void SetCurrentPlayCode(ETriggerCode code)
    {
        ScenarioControlMgr.Instance.SetCurrentPlayCode(code);
    }

    /// <summary>
    /// Looks up the live screen object by name and makes the highlighted tutorial button send its
    /// messages there. If that object is not in the scene, the highlight is turned off and the
    /// scenario is skipped.
    /// </summary>
    private void SetButtonMessageTarget(string targetName, string objName, GameObject obj)
    {
        string path = "Camera_Scenario/UI_Tutorial/";

        GameObject target = GameObject.Find(targetName);

        if (target)
        {
            obj.transform.Find(path + objName).GetComponent<UIButtonMessage>().target = target;
        }
        else
        {
            obj.transform.Find(path + objName).gameObject.SetActive(false);
            ScenarioControlMgr.Instance.OnSkip();
        }
    }

    /// <summary>
    /// Each trigger code maps to a child path under Camera_Scenario/UI_Tutorial. eNickNameView
    /// returns after only hiding the scenario object. A code with no branch still turns on the
    /// tutorial root and its fade object.
    /// </summary>
    public void SetEventCode(ETriggerCode code)
    {
        if (ScenarioUIMgr.Instance.GetScenarioObj() != null)
        {
            ScenarioUIMgr.Instance.GetScenarioObj().SetActive(false);
        }

        // Unity appends "(Clone)" to instantiated objects, so the instantiated root is looked for
        // first and the plain name second; with neither, nothing else happens.
        GameObject obj = GameObject.Find("UIScenarioRoot(Clone)");

        if (obj == null)
        {
            obj = GameObject.Find("UIScenarioRoot");

            if (obj == null)
            {
                return;
            }
        }

        string path = "Camera_Scenario/UI_Tutorial/";

        if (code == ETriggerCode.eNickNameView)
        {
            return;
        }
        else if (code == ETriggerCode.eAdventureBtn)
        {
            obj.transform.Find(path + "1_Btn_Adventure_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("UI_Lobby_View", "1_Btn_Adventure_Tuto", obj);
        }
        else if (code == ETriggerCode.eEp01Btn)
        {
            obj.transform.Find(path + "2_Btn_Ep01_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("UI_AdventureMap_View", "2_Btn_Ep01_Tuto", obj);
        }
        else if (code == ETriggerCode.eStage01Btn)
        {
            obj.transform.Find(path + "3_UI_AdvenStageBtn_01_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("UI_AdventureStage_View", "3_UI_AdvenStageBtn_01_Tuto/Btn_Active_Tuto", obj);
        }
        else if (code == ETriggerCode.eGameStart)
        {
            obj.transform.Find(path + "4_Panel_start_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("UI_AdventureStage_View", "4_Panel_start_Tuto/startadv_btn_Tuto", obj);
        }
        else if (code == ETriggerCode.eStrikerPopupStart)
        {
            obj.transform.Find(path + "5_gamebegin_btn_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("UI_AdventureReady_Popup", "5_gamebegin_btn_Tuto", obj);
        }
        else if (code == ETriggerCode.eGameResult_Lobby)
        {
            obj.transform.Find(path + "Anchor_TR/6_Btn_Lobby_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("Panel_GameResult", "Anchor_TR/6_Btn_Lobby_Tuto", obj);
        }
        else if (code == ETriggerCode.eElementalBtn)
        {
            // The unlock effect sits under Obj_UnLockEffect. EndEventCode hides it only by turning
            // off the whole UI_Tutorial root.
            obj.transform.Find(path + "Obj_UnLockEffect/7_UnLock_Effect").gameObject.SetActive(true);
            obj.transform.Find(path + "7_Btn_02Elemental_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("UI_Lobby_Frame", "7_Btn_02Elemental_Tuto/7_Btn_02Elemental_Tuto", obj);
        }
        else if (code == ETriggerCode.eElemental_Slot1)
        {
            obj.transform.Find(path + "8_entry_0_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("UI_Inventory_View", "8_entry_0_Tuto", obj);
        }
        else if (code == ETriggerCode.eElemental_Inven1)
        {
            obj.transform.Find(path + "9_UI_Icon_Elemental_nopanel_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("UI_Inventory_View", "9_UI_Icon_Elemental_nopanel_Tuto", obj);
        }
        else if (code == ETriggerCode.eElemental_Inven_Select)
        {
            obj.transform.Find(path + "10_Btn_Select_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("UI_Inventory_View", "10_Btn_Select_Tuto", obj);
        }
        else if (code == ETriggerCode.eCharacterBtn)
        {
            obj.transform.Find(path + "Obj_UnLockEffect/11_UnLock_Effect").gameObject.SetActive(true);
            obj.transform.Find(path + "11_Btn_01Character_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("UI_Lobby_Frame", "11_Btn_01Character_Tuto/11_Btn_01Character_Tuto", obj);
        }
        else if (code == ETriggerCode.eNormalSkillUpgrade)
        {
            obj.transform.Find(path + "12_Skillup_00Normal_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("Skillup_00Normal", "12_Skillup_00Normal_Tuto/Btn_SkillUp_Tuto", obj);
        }
        else if (code == ETriggerCode.eSkillUpgradeOk)
        {
            obj.transform.Find(path + "13_Btn_Ok_Tuto").gameObject.SetActive(true);

            SetButtonMessageTarget("UI_SkillUpgradeConfirm_Popup", "13_Btn_Ok_Tuto", obj);
        }

        // The tutorial root and its first fade object are turned on after the specific highlight,
        // for every code that reaches this point.
        obj.transform.Find("Camera_Scenario/UI_Tutorial").gameObject.SetActive(true);
        obj.transform.Find("Camera_Scenario/UI_Tutorial/Anchor_CT/Object_FadeBG/Obj_Active_1").gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the scenario object again, hides this code's highlight and the tutorial root, then
    /// unpauses the active scenario. If no root object is found, it returns before unpausing.
    /// </summary>
    public void EndEventCode(ETriggerCode code)
    {
        if (ScenarioUIMgr.Instance.GetScenarioObj() != null)
        {
            ScenarioUIMgr.Instance.GetScenarioObj().SetActive(true);
        }

        GameObject obj = GameObject.Find("UIScenarioRoot(Clone)");

        if (obj == null)
        {
            obj = GameObject.Find("UIScenarioRoot");

            if (obj == null)
            {
                return;
            }
        }

        string path = "Camera_Scenario/UI_Tutorial/";

        if (code == ETriggerCode.eNickNameView)
        {

        }
        else if (code == ETriggerCode.eAdventureBtn)
        {
            obj.transform.Find(path + "1_Btn_Adventure_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eEp01Btn)
        {
            obj.transform.Find(path + "2_Btn_Ep01_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eStage01Btn)
        {
            obj.transform.Find(path + "3_UI_AdvenStageBtn_01_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eGameStart)
        {
            obj.transform.Find(path + "4_Panel_start_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eStrikerPopupStart)
        {
            obj.transform.Find(path + "5_gamebegin_btn_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eGameResult_Lobby)
        {
            obj.transform.Find(path + "Anchor_TR/6_Btn_Lobby_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eElementalBtn)
        {
            obj.transform.Find(path + "7_Btn_02Elemental_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eElemental_Slot1)
        {
            obj.transform.Find(path + "8_entry_0_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eElemental_Inven1)
        {
            obj.transform.Find(path + "9_UI_Icon_Elemental_nopanel_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eElemental_Inven_Select)
        {
            obj.transform.Find(path + "10_Btn_Select_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eCharacterBtn)
        {
            obj.transform.Find(path + "11_Btn_01Character_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eNormalSkillUpgrade)
        {
            obj.transform.Find(path + "12_Skillup_00Normal_Tuto").gameObject.SetActive(false);
        }
        else if (code == ETriggerCode.eSkillUpgradeOk)
        {
            obj.transform.Find(path + "13_Btn_Ok_Tuto").gameObject.SetActive(false);
        }

        obj.transform.Find("Camera_Scenario/UI_Tutorial").gameObject.SetActive(false);

        // Unpausing comes last and also runs when the code matched no branch.
        ScenarioControlMgr.Instance.SetActiveScenarioPause(false);
    }

    /// <summary>
    /// Only unpauses the active scenario, and only when a UIScenarioRoot object exists.
    /// </summary>
    public void InitObj()
    {
        GameObject obj = GameObject.Find("UIScenarioRoot(Clone)");

        if (obj == null)
        {
            obj = GameObject.Find("UIScenarioRoot");

            if (obj == null)
            {
                return;
            }
        }

        ScenarioControlMgr.Instance.SetActiveScenarioPause(false);
    }

    public void ActiveStartGame(int stage)
    {
    }
}
