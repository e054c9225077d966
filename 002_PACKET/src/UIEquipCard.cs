/*
 * Drives a two-sided equipment card. UpdateEquipData sets the rank frame and the name label, then
 * asks ItemUiRenderer.manager for a renderer sized to the preview texture. SetItemTexture puts a
 * RenderTexture on that preview. The card owns at most one renderer. OnEnable and OnDisable switch
 * it on and off with the card, and OnDestroy releases it. Bind finds the Front and Back halves
 * lazily, so the public methods work even if they are called before Awake.
 */
using UnityEngine;

/// <summary>
/// Flip card for one piece of equipment: the front shows its rotating 3D preview (rendered by an
/// ItemUiRenderer into a texture), the back its name and rank frame. Tapping flips it.
/// </summary>
public class UIEquipCard : MonoBehaviour
{
    private EquipData _equipData;
    private ItemUiRenderer _itemUiRenderer;
    private GameObject _frontObject;
    private GameObject _backObject;

    private void Bind()
    {
        // Front is found together with Back, so a set front means both are bound.
        if (_frontObject != null)
        {
            return;
        }

        _frontObject = transform.Find("Front").gameObject;
        _backObject = transform.Find("Back").gameObject;
    }

    void Awake()
    {
        Bind();
    }

    public EquipData GetEquipData()
    {
        return _equipData;
    }

    public void UpdateEquipData(EquipData data)
    {
        Bind();
        _equipData = data;
        // With null data only the stored data changes. The previous frame, name and renderer stay.
        if (data == null)
        {
            return;
        }

        EquipBaseTable baseTable = data.equipBaseTable;
        transform.Find("Front/FrameTexture").GetComponent<UITexture>().mainTexture =
            jRes.LoadData_UI<Texture>(string.Format("Textures/M4_Textures/UITextures/ItemFrameImg/illust_frame_equip_{0}", baseTable.equipRank));
        string[] names = TableManager.instance.GetTable<String2Table>().GetItemStringData(baseTable.nameStringId);
        // When no item strings exist for the id, the name string id itself is shown.
        transform.Find("Back/ItemName").GetComponent<UILabel>().SetTextTag(baseTable.nameStringId + "(name)", names != null && names.Length > 0 ? names[0] : baseTable.nameStringId);

        UITexture itemTexture = transform.Find("Front/Preview/Texture").GetComponent<UITexture>();
        // The pixel size accounts for the parent's scale. A 256x256 texture under a parent scaled
        // 0.5 asks for a 128x128 render.
        Vector3 scale = transform.parent != null ? transform.parent.localScale : Vector3.one;
        Vector2 size = new Vector2(itemTexture.width * scale.x, itemTexture.height * scale.y);

        // The previous renderer is destroyed before a new one is made, so reusing the card for
        // another item keeps a single renderer.
        if (_itemUiRenderer != null)
        {
            ItemUiRenderer.manager.Destroy(_itemUiRenderer);
        }

        _itemUiRenderer = ItemUiRenderer.manager.CreateRenderer(this, data, size, 0);
        ToFront();
    }

    public void SetItemTexture(RenderTexture renderTexture)
    {
        transform.Find("Front/Preview/Texture").GetComponent<UITexture>().mainTexture = renderTexture;
    }

    public void ActivateItemUiRenderer(bool active)
    {
        if (_itemUiRenderer != null)
        {
            ItemUiRenderer.manager.Activate(_itemUiRenderer, active);
        }
    }

    public void DestroyItemUiRenderer()
    {
        if (_itemUiRenderer != null)
        {
            ItemUiRenderer.manager.Destroy(_itemUiRenderer);
            // Clearing the field makes a later call, such as from OnDestroy, a no-op.
            _itemUiRenderer = null;
        }
    }

    void OnEnable()
    {
        ActivateItemUiRenderer(true);
    }

    void OnDisable()
    {
        ActivateItemUiRenderer(false);
    }

    void OnDestroy()
    {
        DestroyItemUiRenderer();
    }

    void OnClick()
    {
        Bind();
        // The side to show is the opposite of the front's current state: a visible front flips to
        // the back, and the reverse.
        bool showFront = !_frontObject.activeSelf;
        _frontObject.SetActive(showFront);
        _backObject.SetActive(!showFront);
    }

    public void ToFront()
    {
        Bind();
        _frontObject.SetActive(true);
        _backObject.SetActive(false);
    }
}
