/*
 * Runs as a component on the GameManager object and loads each popup prefab once, keeps the
 * instance under the popup parent, and reuses it. Message popups go onto a stack of MsgPopup
 * entries; the OK and Cancel buttons always call back into this manager, which closes the top
 * entry and then runs the callback stored with it. Taps that arrive within OPEN_DELAY of opening
 * are dropped. Queued popups live in a separate list, only the front one is open, and Dequeue
 * moves to the next. Room and board windows come from the same prefab cache, looked up by path.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the game's popups under Screen2D/PopupList. Message popups (one or two buttons) stack:
/// the top one receives OnClickOkButton / OnClickCancelButton and runs the callback it was shown
/// with. Queued popups (level up, recover) show one at a time, in order, until each calls Dequeue.
/// </summary>
public class PopupManager : MonoBehaviour
{
    /// <summary>
    /// ShowPopupUI handles only Character.
    /// </summary>
    public enum eWindow
    {
        Character,
    }

    /// <summary>
    /// One stack entry: the object shown and the callbacks to run after it closes.
    /// </summary>
    private class MsgPopup
    {
        public PopupPrefabPath path;
        public GameObject obj;
        public EventDelegate.Callback onOk;
        public EventDelegate.Callback onCancel;
    }

    /// <summary>
    /// The type is kept for duplicate checks and lookups; popup is null when its prefab could not
    /// be loaded, and such an entry is skipped when it reaches the front.
    /// </summary>
    private class QueuedPopup
    {
        public System.Type type;
        public object param;
        public BasePopup popup;
    }

    /// <summary>
    /// Prefix of the paths that ToPath builds from PopupPrefabPath names.
    /// </summary>
    private const string POPUP_PREFAB_PATH = "UI/";
    /// <summary>
    /// Seconds after a message popup opens during which OK and Cancel taps are ignored.
    /// </summary>
    private const float OPEN_DELAY = 0.2f;

    private static PopupManager _instance;

    private GameObject _popupParent;
    /// <summary>
    /// Keyed by full resource path; an entry whose object has been destroyed is replaced on the
    /// next request.
    /// </summary>
    private readonly Dictionary<string, GameObject> _popupObjs = new Dictionary<string, GameObject>();
    private readonly List<MsgPopup> _msgPopups = new List<MsgPopup>();
    private readonly List<QueuedPopup> _queue = new List<QueuedPopup>();
    /// <summary>
    /// float.MinValue means no open delay is pending.
    /// </summary>
    private float _openTime = float.MinValue;
    /// <summary>
    /// Text typed into the payment popup, read back through GetPopupInputResult.
    /// </summary>
    private string _inputResult = string.Empty;

    public bool isEnterNestWhereVilliage { get; set; }

    public static PopupManager instance
    {
        get
        {
            // The manager lives on GameManager's object; without a GameManager the getter returns
            // null.
            if (_instance == null && GameManager.instance != null)
            {
                _instance = GameManager.instance.gameObject.GetComponent<PopupManager>();
                if (_instance == null)
                {
                    _instance = GameManager.instance.gameObject.AddComponent<PopupManager>();
                }
            }

            return _instance;
        }
    }

    public GameObject popupParent
    {
        get
        {
            if (_popupParent == null && GameManager.instance != null)
            {
                _popupParent = GameManager.instance.CreatePopupListObj();
            }

            return _popupParent;
        }
    }

    public void Init()
    {
        // Always creates a new parent, replacing the cached one; popups already in the cache stay
        // under the parent they were created in.
        _popupParent = GameManager.instance.CreatePopupListObj();
    }

    #region Prefab loading

    private static string ToPath(string enumName)
    {
        // For example, M4_UI__PopupUI__PopupWindow0 becomes "UI/M4_UI/PopupUI/PopupWindow0".
        return POPUP_PREFAB_PATH + enumName.Replace("__", "/");
    }

    /// <summary>
    /// One instance per prefab path; a popup destroyed with its scene is made again.
    /// </summary>
    private GameObject GetPopupObject(string path)
    {
        GameObject obj;
        // Unity's null test fails for an object destroyed with its scene, so the code falls
        // through and loads a new instance.
        if (_popupObjs.TryGetValue(path, out obj) && obj != null)
        {
            return obj;
        }

        GameObject prefab = jRes.LoadData_UI<GameObject>(path);
        if (prefab == null)
        {
            GLog.Debug.LogError("Can't create the popup. The popup prefab is NULL. Path = " + path);
            return null;
        }

        obj = NGUITools.AddChild(popupParent, prefab);
        obj.name = prefab.name;
        // Created hidden; the caller decides when to show it.
        obj.SetActive(false);
        _popupObjs[path] = obj;
        return obj;
    }

    private GameObject GetPopupObject(PopupPrefabPath path)
    {
        return GetPopupObject(ToPath(path.ToString()));
    }

    private T GetPopup<T>() where T : BasePopup
    {
        // The prefab path comes from a PopupPrefabAttribute on T or a base type; with none, there
        // is no popup.
        object[] attributes = typeof(T).GetCustomAttributes(typeof(PopupPrefabAttribute), true);
        if (attributes.Length == 0)
        {
            return null;
        }

        // The attribute's typeName is used as the resource path unchanged, without going through
        // ToPath.
        GameObject obj = GetPopupObject(((PopupPrefabAttribute)attributes[0]).typeName);
        if (obj == null)
        {
            return null;
        }

        T popup = obj.GetComponent<T>();
        if (popup == null)
        {
            // Adds the component when the prefab instance does not carry it.
            popup = obj.AddComponent<T>();
        }

        return popup;
    }

    /// <summary>
    /// Works like GetPopup, but with an explicit path and any component type.
    /// </summary>
    private T GetWindowLike<T>(string path) where T : Component
    {
        GameObject obj = GetPopupObject(path);
        if (obj == null)
        {
            return null;
        }

        T comp = obj.GetComponent<T>();
        if (comp == null)
        {
            comp = obj.AddComponent<T>();
        }

        return comp;
    }

    /// <summary>Fills a serialized widget field that the prefab left empty, from the named child.</summary>
    private static T Child<T>(GameObject root, string path) where T : Component
    {
        // A missing child gives null; a child that exists but lacks T gets T added.
        Transform tf = root.transform.Find(path);
        if (tf == null)
        {
            return null;
        }

        T comp = tf.GetComponent<T>();
        if (comp == null)
        {
            comp = tf.gameObject.AddComponent<T>();
        }

        return comp;
    }

    #endregion

    #region Message popups

    private void PushMsgPopup(PopupPrefabPath path, GameObject obj, EventDelegate.Callback onOk, EventDelegate.Callback onCancel)
    {
        // The same prefab shown again replaces its older entry instead of stacking twice.
        for (int i = _msgPopups.Count - 1; i >= 0; --i)
        {
            if (_msgPopups[i].obj == obj)
            {
                _msgPopups.RemoveAt(i);
            }
        }

        // The new entry goes on top, so the next OK or Cancel tap is routed to it.
        MsgPopup msg = new MsgPopup();
        msg.path = path;
        msg.obj = obj;
        msg.onOk = onOk;
        msg.onCancel = onCancel;
        _msgPopups.Add(msg);

        obj.SetActive(true);
        // Starts the OPEN_DELAY window that PopTopMsgPopup checks.
        _openTime = Time.unscaledTime;
    }

    private void SetButton(GameObject root, string path, string text, EventDelegate.Callback callback)
    {
        UIButton button = Child<UIButton>(root, path);
        if (button == null)
        {
            return;
        }

        // Shown again in case an earlier one-button use of the same prefab hid it.
        button.gameObject.SetActive(true);
        // Every button calls back into the manager, which looks up the callback on the top stack
        // entry, not on the button.
        EventDelegate.Set(button.onClick, callback);
        UILabel label = Child<UILabel>(root, path + "/Label");
        if (label != null)
        {
            label.text = text;
        }
    }

    private void SetLabel(GameObject root, string path, string text)
    {
        UILabel label = Child<UILabel>(root, path);
        if (label != null)
        {
            label.text = text;
        }
    }

    private GameObject ShowGenericPopup(PopupPrefabPath path, string title, string message, string okText, string cancelText, EventDelegate.Callback onOk, EventDelegate.Callback onCancel)
    {
        GameObject obj = GetPopupObject(path);
        if (obj == null)
        {
            return null;
        }

        SetLabel(obj, "Window/LabelTitle", title);
        SetLabel(obj, "Window/LabelMessage", message);
        SetButton(obj, "Window/BtnOk", okText, OnClickOkButton);
        // Looked up before the branch so that the one-button case can hide it.
        Transform cancel = obj.transform.Find("Window/BtnCancel");
        // A null cancelText means one button; an empty string still shows a Cancel button with no
        // text.
        if (cancelText != null)
        {
            SetButton(obj, "Window/BtnCancel", cancelText, OnClickCancelButton);
        }
        else if (cancel != null)
        {
            cancel.gameObject.SetActive(false);
        }

        PushMsgPopup(path, obj, onOk, onCancel);
        // Logs, for example, "[Popup] Title Message [OK] [Cancel]", leaving out the cancel part
        // for one-button popups.
        GLog.Debug.Log(string.Format("[Popup] {0} {1} [{2}]{3}", title, message, okText, cancelText != null ? " [" + cancelText + "]" : string.Empty));
        return obj;
    }

    public void ShowOnebuttonPopup(string title, string message, string buttonText, EventDelegate.Callback onOk = null)
    {
        // The same callback is stored as both OK and Cancel, so Back, which acts as Cancel, also
        // runs onOk.
        ShowGenericPopup(PopupPrefabPath.M4_UI__PopupUI__PopupWindow0, title, message, buttonText, null, onOk, onOk);
    }

    public void ShowOnebuttonPopupLocalized(string titleID, string messageID, string buttonTextID, EventDelegate.Callback onOk = null)
    {
        ShowOnebuttonPopup(Localize(titleID), Localize(messageID), Localize(buttonTextID), onOk);
    }

    public void ShowTwobuttonPopup(string message, string okText, EventDelegate.Callback onOk, string cancelText, EventDelegate.Callback onCancel = null)
    {
        TwoButtonPopup popup = GetPopup<TwoButtonPopup>();
        if (popup == null)
        {
            return;
        }

        GameObject root = popup.gameObject;
        // Fills any widget fields the prefab left unassigned before Show uses them.
        if (popup.messageLabel == null) popup.messageLabel = Child<UILabel>(root, "Window/LabelMessage");
        if (popup.button1 == null) popup.button1 = Child<UIButton>(root, "Window/BtnYes");
        if (popup.button1Label == null) popup.button1Label = Child<UILabel>(root, "Window/BtnYes/Label");
        if (popup.button2 == null) popup.button2 = Child<UIButton>(root, "Window/BtnNo");
        if (popup.button2Label == null) popup.button2Label = Child<UILabel>(root, "Window/BtnNo/Label");

        // Pushed before Show, so the stack entry already exists when the popup fills its own
        // labels.
        PushMsgPopup(PopupPrefabPath.M4_UI__PopupUI__PopupYesNo, root, onOk, onCancel);
        popup.Show(message, okText, cancelText);
        GLog.Debug.Log(string.Format("[Popup] {0} [{1}] [{2}]", message, okText, cancelText));
    }

    public void ShowTwobuttonPopupLocalized(string messageID, string okTextID, EventDelegate.Callback onOk, string cancelTextID, EventDelegate.Callback onCancel = null)
    {
        ShowTwobuttonPopup(Localize(messageID), Localize(okTextID), onOk, Localize(cancelTextID), onCancel);
    }

    /// <summary>Two-button popup with a ready message and the common Yes/No buttons.</summary>
    public void ShowTwobuttonPopupLocalizedMessage(string message, EventDelegate.Callback onOk, EventDelegate.Callback onCancel)
    {
        ShowTwobuttonPopup(message, Localize("GameUI_Common_Yes"), onOk, Localize("GameUI_Common_No"), onCancel);
    }

    private static string Localize(string stringID)
    {
        // Null or empty IDs give empty text without a table lookup.
        if (string.IsNullOrEmpty(stringID))
        {
            return string.Empty;
        }

        return TableManager.instance.GetStringData(stringID);
    }

    /// <summary>
    /// OK of the top message popup: the popup closes first, then its OK callback runs (which may
    /// open the next popup).
    /// </summary>
    public void OnClickOkButton()
    {
        MsgPopup msg = PopTopMsgPopup();
        // When the tap is dropped by the open delay, nothing is popped, no callback runs and the
        // popup stays open.
        if (msg != null && msg.onOk != null)
        {
            msg.onOk();
        }
    }

    public void OnClickCancelButton()
    {
        MsgPopup msg = PopTopMsgPopup();
        if (msg != null && msg.onCancel != null)
        {
            msg.onCancel();
        }
    }

    private MsgPopup PopTopMsgPopup()
    {
        if (_msgPopups.Count == 0)
        {
            return null;
        }

        // A tap that lands in the same instant the popup opened is ignored.
        if (Time.unscaledTime - _openTime < OPEN_DELAY && Time.unscaledTime >= _openTime)
        {
            // Opened at 10.00 s, a tap at 10.15 s is 0.15 < 0.2 and is dropped, while one at 10.25
            // s passes; if the clock reads earlier than _openTime, the tap passes too.
            return null;
        }

        // Only the top entry closes; the entries below stay open and take the next taps.
        MsgPopup msg = _msgPopups[_msgPopups.Count - 1];
        _msgPopups.RemoveAt(_msgPopups.Count - 1);
        if (msg.obj != null)
        {
            BasePopup popup = msg.obj.GetComponent<BasePopup>();
            if (popup != null)
            {
                // BasePopup.Close runs first when the object has one, and the object is hidden
                // either way.
                popup.Close();
            }
            msg.obj.SetActive(false);
        }

        return msg;
    }

    /// <summary>The popup just opened takes taps at once.</summary>
    public void RemoveOpenDelay()
    {
        // With float.MinValue the elapsed-time test fails, so the next tap is accepted.
        _openTime = float.MinValue;
    }

    public bool IsMsgPopupActive()
    {
        // Counts any entry whose object still exists, visible or not; IsMsgPopupVisible also
        // requires it to be active in the hierarchy.
        for (int i = 0; i < _msgPopups.Count; ++i)
        {
            if (_msgPopups[i].obj != null)
            {
                return true;
            }
        }

        return false;
    }

    public bool IsMsgPopupVisible
    {
        get
        {
            for (int i = 0; i < _msgPopups.Count; ++i)
            {
                if (_msgPopups[i].obj != null && _msgPopups[i].obj.activeInHierarchy)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Back closes the top message popup as Cancel would (a one-button popup as its OK); returns
    /// whether it used the press.
    /// </summary>
    public bool ProcessBackButton()
    {
        if (_msgPopups.Count > 0)
        {
            // Back is accepted even inside the open delay.
            RemoveOpenDelay();
            OnClickCancelButton();
            return true;
        }

        // An open queued popup takes the Back press but stays open until it calls Dequeue itself.
        if (_queue.Count > 0 && _queue[0].popup != null && _queue[0].popup.gameObject.activeInHierarchy)
        {
            return true;
        }

        return false;
    }

    /// <summary>Hides every message popup without running its callbacks.</summary>
    public void HideAllPopup()
    {
        for (int i = _msgPopups.Count - 1; i >= 0; --i)
        {
            GameObject obj = _msgPopups[i].obj;
            if (obj != null)
            {
                obj.SetActive(false);
            }
        }

        // The callbacks are dropped along with the entries, so none of them ever runs.
        _msgPopups.Clear();
        TryToHidePopupItemToolTip();
    }

    /// <summary>Hides message popups and drops the popup queue.</summary>
    public void ClearAll()
    {
        HideAllPopup();
        for (int i = 0; i < _queue.Count; ++i)
        {
            BasePopup popup = _queue[i].popup;
            if (popup != null)
            {
                popup.Close();
                popup.gameObject.SetActive(false);
            }
        }

        // The queue is emptied without opening anything else.
        _queue.Clear();
    }

    #endregion

    #region Popup queue

    /// <summary>Queues a popup; it opens (Init with the parameter) when it reaches the front.</summary>
    public void Enqueue<T>(object param) where T : BasePopup
    {
        QueuedPopup entry = new QueuedPopup();
        entry.type = typeof(T);
        entry.param = param;
        // The popup is resolved right away and may be null; OpenQueueFront skips such entries.
        entry.popup = GetPopup<T>();
        _queue.Add(entry);
        // Only an entry that arrives at an empty queue opens at once; the rest wait for Dequeue.
        if (_queue.Count == 1)
        {
            OpenQueueFront();
        }
    }

    /// <summary>Queues the popup only when no popup of this type is queued already.</summary>
    public void EnqueueIfNot<T>(object param) where T : BasePopup
    {
        for (int i = 0; i < _queue.Count; ++i)
        {
            // Matches by exact type only; the parameter is not compared.
            if (_queue[i].type == typeof(T))
            {
                return;
            }
        }

        Enqueue<T>(param);
    }

    /// <summary>Closes the front popup and opens the next one.</summary>
    public void Dequeue()
    {
        if (_queue.Count == 0)
        {
            return;
        }

        QueuedPopup front = _queue[0];
        // The front is removed, closed and hidden before the new front opens.
        _queue.RemoveAt(0);
        if (front.popup != null)
        {
            front.popup.Close();
            front.popup.gameObject.SetActive(false);
        }

        if (_queue.Count > 0)
        {
            OpenQueueFront();
        }
    }

    private void OpenQueueFront()
    {
        QueuedPopup front = _queue[0];
        // Entries whose popup failed to load are dropped and the next one is tried, recursively,
        // until one opens or the queue is empty.
        if (front.popup == null)
        {
            _queue.RemoveAt(0);
            if (_queue.Count > 0)
            {
                OpenQueueFront();
            }
            return;
        }

        // Activated before Init so the popup's object is live when it receives its parameter.
        front.popup.gameObject.SetActive(true);
        front.popup.Init(front.param);
    }

    /// <summary>The queued popup of this type (matching the parameter when one is given), or null.</summary>
    public T GetPopupInQueue<T>(object param = null) where T : BasePopup
    {
        for (int i = 0; i < _queue.Count; ++i)
        {
            // A null param matches any entry of the type; otherwise object.Equals compares them,
            // so boxed numbers match by value.
            if (_queue[i].type == typeof(T) && (param == null || object.Equals(param, _queue[i].param)))
            {
                // Returns the first match anywhere in the queue, which need not be the open front.
                return _queue[i].popup as T;
            }
        }

        return null;
    }

    #endregion

    #region Named popups

    public void ShowPopupCloseValtevik()
    {
        PopupCloseValtevik popup = GetPopup<PopupCloseValtevik>();
        if (popup != null)
        {
            popup.Init(null);
            // Pushed with no callbacks, so OK or Back only closes this popup through the stack.
            PushMsgPopup(PopupPrefabPath.M4_UI__PopupUI__PopEndMsg, popup.gameObject, null, null);
            popup.Show();
        }
    }

    public void ShowPopupEnd()
    {
        PopupEndOk popup = GetPopup<PopupEndOk>();
        if (popup != null)
        {
            popup.Init(null);
            PushMsgPopup(PopupPrefabPath.M4_UI__PopupUI__PopupEndOk, popup.gameObject, null, null);
            popup.Show();
        }
    }

    public void ShowPopupAppraisal()
    {
        PopupAppraisal popup = GetPopup<PopupAppraisal>();
        if (popup != null)
        {
            popup.Init(null);
            PushMsgPopup(PopupPrefabPath.M4_UI__PopupUI__PopupAppraisal, popup.gameObject, null, null);
            popup.Show();
        }
    }

    public void ShowPopupCheat4QA()
    {
        PopupCheat4QA popup = GetPopup<PopupCheat4QA>();
        if (popup != null)
        {
            popup.Init(null);
            PushMsgPopup(PopupPrefabPath.M4_UI__PopupUI__PopupCheat4QA, popup.gameObject, null, null);
            popup.Show();
        }
    }

    public void ShowPopupGuildLevelUp(int guildLevel)
    {
        PopupGuildLevelUp popup = GetPopup<PopupGuildLevelUp>();
        if (popup != null)
        {
            // The level is passed to both Init and Show.
            popup.Init(guildLevel);
            PushMsgPopup(PopupPrefabPath.M4_UI__PopupUI__PopupGuildLevelUp, popup.gameObject, null, null);
            popup.Show(guildLevel);
        }
    }

    public void ShowPopupEquipSellInfo(string stringKey, PopupSellInfo.SellInfo info, EventDelegate.Callback onOk)
    {
        PopupSellInfo popup = GetPopup<PopupSellInfo>();
        if (popup == null)
        {
            return;
        }

        GameObject root = popup.gameObject;
        // Unassigned fields are filled from named children the same way as in ShowTwobuttonPopup.
        if (popup._sellGoldLabel == null) popup._sellGoldLabel = Child<UILabel>(root, "Window/LabelGold");
        if (popup._sellCrystalLabel == null) popup._sellCrystalLabel = Child<UILabel>(root, "Window/LabelCrystal");
        if (popup._messageLabel == null) popup._messageLabel = Child<UILabel>(root, "Window/LabelMessage");
        popup.Init(info);
        // Only onOk is stored; Cancel or Back closes the popup without a callback.
        PushMsgPopup(PopupPrefabPath.M4_UI__PopupUI__PopupSellInfo, root, onOk, null);
        popup.Show(stringKey, info.sellGold, info.sellCrystalMin, info.sellCrystalMax);
    }

    public void ShowPopupUseExpBook(object itemData)
    {
        PopupUseExpBook popup = GetPopup<PopupUseExpBook>();
        if (popup != null)
        {
            popup.Init(itemData);
            PushMsgPopup(PopupPrefabPath.M4_UI__PopupUI__PopupUseExpBook, popup.gameObject, null, null);
            popup.Show(itemData);
        }
    }

    public void ShowPopupSelectItem(ItemData itemData)
    {
        PopupSelectItem popup = GetPopup<PopupSelectItem>();
        if (popup != null)
        {
            popup.Init(itemData);
            PushMsgPopup(PopupPrefabPath.M4_UI__PopupUI__PopSelectItem, popup.gameObject, null, null);
            popup.Show(itemData);
        }
    }

    public void ShowPopupBuyEmoticon(string title, PeriodShopData data, EventDelegate.Callback onOk, EventDelegate.Callback onCancel = null)
    {
        PopupBuyEmoticon popup = GetPopup<PopupBuyEmoticon>();
        if (popup != null)
        {
            popup.Init(data);
            PushMsgPopup(PopupPrefabPath.M4_UI__PopupUI__PopupBuyEmoticon, popup.gameObject, onOk, onCancel);
            popup.Show(data);
        }
    }

    /// <summary>
    /// Uses the same prefab as the PeriodShopData overload but fills it through
    /// ShowColosseumShopDataItem.
    /// </summary>
    public void ShowPopupBuyEmoticon(string title, ColosseumShopDataItem data, EventDelegate.Callback onOk, EventDelegate.Callback onCancel = null)
    {
        PopupBuyEmoticon popup = GetPopup<PopupBuyEmoticon>();
        if (popup != null)
        {
            popup.Init(data);
            PushMsgPopup(PopupPrefabPath.M4_UI__PopupUI__PopupBuyEmoticon, popup.gameObject, onOk, onCancel);
            popup.ShowColosseumShopDataItem(data);
        }
    }

    /// <summary>Asks to buy more inventory slots with the bag's price (or ticket).</summary>
    public void ShowPopupBuyInventory(string title, BuyinventoryData data, EventDelegate.Callback onOk, EventDelegate.Callback onCancel = null)
    {
        // The message and the Yes/No texts are fixed; only the title comes from the caller.
        GameObject obj = ShowGenericPopup(PopupPrefabPath.M4_UI__PopupUI__PopupBuyInventory, title,
            Localize("GameUI_Popup_YesNo_BuyInventory"), Localize("GameUI_Common_Yes"), Localize("GameUI_Common_No"), onOk, onCancel);
        if (obj != null && data != null)
        {
            // What is bought: the bag's next inventory shop step (its slots), for which bag, paid with a ticket or with
            // the step's currency and price.
            InventoryShopInfo next = TableManager.instance.GetTable<ItemTableList>().GetInventoryNextShopInfo(data.type, data.buycnt);
            SetLabel(obj, "Window/LabelType", data.type.ToString());
            // A next step with ExpandCount 10 shows "+10"; when there is no next step it shows
            // "+0".
            SetLabel(obj, "Window/LabelSlot", "+" + (next != null ? next.ExpandCount : 0));
            SetLabel(obj, "Window/LabelBuyCount", data.buycnt.ToString());
            // Ticket purchases show the ticket text; otherwise the currency name and amount in N0
            // format, e.g. 1500 as "1,500" under an en-US culture, or an empty label when there is
            // no next step.
            SetLabel(obj, "Window/LabelPay", data.ticketType ? Localize("GameUI_Common_Ticket")
                : next != null ? Localize(UIHelper.instance.GetEtcRewardName(next.CostID)) + " " + next.CostAmount.ToString("N0") : string.Empty);
        }
    }

    public void ShowPopupMaterialIteminfo(ItemData itemData)
    {
        // A null item still opens the popup, with an empty title and no count.
        string name = itemData != null ? itemData.GetNameString() : string.Empty;
        GameObject obj = ShowGenericPopup(PopupPrefabPath.M4_UI__PopupUI__PopMaterialItemInfo, name, string.Empty,
            Localize("GameUI_Common_Ok"), null, null, null);
        if (obj != null && itemData != null)
        {
            SetLabel(obj, "Window/LabelCount", itemData.itemCount.ToString());
        }
    }

    public void ShowPopupMaterialIteminfo(EquipData equipData)
    {
        string name = equipData != null ? equipData.GetNameString() : string.Empty;
        GameObject obj = ShowGenericPopup(PopupPrefabPath.M4_UI__PopupUI__PopMaterialItemInfo, name, string.Empty,
            Localize("GameUI_Common_Ok"), null, null, null);
        if (obj != null && equipData != null)
        {
            // Equipment shows its level in the count slot, e.g. "Lv.5".
            SetLabel(obj, "Window/LabelCount", "Lv." + equipData.level);
        }
    }

    public void ShowPopupChapterClear(QuestTable.ChapterData chapterData, EventDelegate.Callback callBack)
    {
        string chapterName = chapterData != null ? Localize(chapterData.chapterNameID) : string.Empty;
        EventDelegate.Callback onOk = callBack;

        // The callback runs on both OK and Back.
        ShowGenericPopup(PopupPrefabPath.M4_UI__PopupUI__PopupChapterClear, chapterName, string.Empty,
            Localize("GameUI_Common_Ok"), null, onOk, onOk);
    }

    public void ShowPopupAccountLevelUp(EventDelegate.Callback onOk)
    {
        // The level goes in the message slot, and the title is left empty.
        string level = GameManager.instance.playerData.accountLevel.ToString();
        ShowGenericPopup(PopupPrefabPath.M4_UI__PopupUI__PopupAccountLevelUp, string.Empty, level,
            Localize("GameUI_Common_Ok"), null, onOk, onOk);
    }

    public void ShowPopupMissionFailedRecommend()
    {
        ShowGenericPopup(PopupPrefabPath.M4_UI__PopupUI__PopupMissionFailedRecommend, string.Empty,
            string.Empty, Localize("GameUI_Common_Ok"), null, null, null);
    }

    /// <summary>Age input before a purchase; the typed text is read back by GetPopupInputResult.</summary>
    public void ShowPaymentPopup(EventDelegate.Callback onOk, EventDelegate.Callback onCancel)
    {
        // Cleared first, so a cancelled popup leaves an empty result.
        _inputResult = string.Empty;
        GameObject obj = ShowGenericPopup(PopupPrefabPath.M4_UI__PopupUI__PopupPayment, string.Empty, string.Empty,
            Localize("GameUI_Common_Ok"), Localize("GameUI_Common_Cancel"), null, onCancel);
        if (obj == null)
        {
            return;
        }

        UIInput input = Child<UIInput>(obj, "Window/InputBox");
        input.value = string.Empty;
        // Replaces the null onOk just pushed: OK first copies the typed text into _inputResult and
        // then calls the caller's onOk; the popup is already hidden by then, but the input still
        // holds its value.
        _msgPopups[_msgPopups.Count - 1].onOk = () =>
        {
            _inputResult = input.value;
            if (onOk != null)
            {
                onOk();
            }
        };
    }

    public string GetPopupInputResult()
    {
        return _inputResult;
    }

    /// <summary>Shows the equipment window of the selected character.</summary>
    public void ShowPopupUI(eWindow window, bool show)
    {
        switch (window)
        {
            case eWindow.Character:
                if (show)
                {
                    // Showing pushes a new window; hiding only calls SetWindowActive(false) on the
                    // window PeekWindow returns, and nothing is popped here.
                    WindowManager.instance.PushWindow<WindowCharacterEquip_New>();
                }
                else
                {
                    WindowCharacterEquip_New equip = WindowManager.instance.PeekWindow<WindowCharacterEquip_New>();
                    if (equip != null)
                    {
                        equip.SetWindowActive(false);
                    }
                }
                break;
        }
    }

    public void TryToHidePopupItemToolTip()
    {
        if (GameManager.instance == null)
        {
            return;
        }

        // The hiding itself is done by GameManager, and only when it returns an activator.
        PopupItemToolTipActivator activator = GameManager.instance.GetItemTooltipActivator();
        if (activator != null)
        {
            GameManager.instance.DeActivateItemTooltip(activator);
        }
    }

    #endregion

    #region Room and board windows

    public WindowMergedWaitingRoom windowMergedWaitingRoom
    {
        get { return GetWindowLike<WindowMergedWaitingRoom>("UI/M4_UI/WindowUI/WindowMergedWaitingRoom"); }
    }

    /// <summary>The normal-nest list inside the merged waiting-room popup.</summary>
    public WindowWaitingRoom windowWaitingRoom
    {
        // Each access goes through the merged window's getter, which loads and caches that popup
        // if needed.
        get { return windowMergedWaitingRoom.windowNormalNest; }
    }

    public WindowChapterWaitingRoom windowChapterWaitingRoom
    {
        get { return windowMergedWaitingRoom.windowChapterNest; }
    }

    public WindowEventWaitingRoom windowEventWaitingRoom
    {
        get { return windowMergedWaitingRoom.windowEventNest; }
    }

    public WindowNestBoard windowNestBoard
    {
        get { return GetWindowLike<WindowNestBoard>("UI/M4_UI/WindowUI/WindowNestBoard"); }
    }

    public WindowGuildBoard windowGuildBoard
    {
        get { return GetWindowLike<WindowGuildBoard>("UI/M4_UI/WindowUI/WindowGuildBoard"); }
    }

    public PopupNestInvite popupNestInvite
    {
        get { return GetWindowLike<PopupNestInvite>("UI/M4_UI/PopupUI/PopupNestInvite"); }
    }

    /// <summary>
    /// Checks only the cache: a window that was never loaded reports false and is not loaded by
    /// this check.
    /// </summary>
    private bool IsLoadedAndActive(string path)
    {
        GameObject obj;
        return _popupObjs.TryGetValue(path, out obj) && obj != null && obj.activeInHierarchy;
    }

    public bool IsActiveWindowMergedWaitingRoom()
    {
        return IsLoadedAndActive("UI/M4_UI/WindowUI/WindowMergedWaitingRoom");
    }

    public bool IsActiveWindowNestBoard()
    {
        return IsLoadedAndActive("UI/M4_UI/WindowUI/WindowNestBoard");
    }

    public bool IsActiveWindowGuildBoard()
    {
        return IsLoadedAndActive("UI/M4_UI/WindowUI/WindowGuildBoard");
    }

    #endregion
}
