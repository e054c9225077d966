/*
 * Renders a 3D item prefab through its own preview camera into a temporary RenderTexture and
 * passes that texture to a UI card through a callback. The nested Manager is a lazily created
 * singleton that keeps renderers in creation order. Creating a renderer switches off the newest
 * existing one, and only the newest one may be switched back on, so one preview is visible at a
 * time. Each renderer shifts its camera rig and item along x by its index so rigs built with
 * different indices do not overlap. When bundle loading is on, the texture is built and handed
 * over right away with no item, and the item is added when the async load finishes, unless the
 * renderer was destroyed first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ItemUiRenderer
{
	/// <summary>
	/// Receives the texture the preview camera renders into; the cards pass their SetItemTexture
	/// here, and it may be called twice for one renderer on the bundle path.
	/// </summary>
	public delegate void funcSetItemTexture(RenderTexture rt);

	/// <summary>
	/// X position of the camera rig and item for index 0; each higher index moves one further step
	/// in the negative direction, so index 2 gives -200 - 2 * 200 = -600.
	/// </summary>
	private const float PREVIEW_CAMERA_OFFSET_X = -200f;
	private const float PREVIEW_CAMERA_OFFSET_STEP_X = 200f;

	private static Manager _manager = null;

	private Camera _previewCamera = null;
	private ItemUiRotator _itemUiRotator = null;
	private GameObject _itemPrefab = null;
	/// <summary>
	/// Remembers the last requested active state, so an item that arrives later from an async load
	/// is shown or hidden to match it.
	/// </summary>
	private bool _itemUiRotatorActive = true;
	/// <summary>
	/// Set by Destroy so that a pending bundle load callback does nothing once the renderer is
	/// gone.
	/// </summary>
	private bool _destroyed = false;

	public static Manager manager
	{
		get
		{
			if (_manager == null)
			{
				_manager = new Manager();	
			}
			return _manager;
		}
	}
	/// <summary>
	/// Holds the camera's target texture after SetItem2 and is what gets passed to the card
	/// callback.
	/// </summary>
	public RenderTexture renderTexture
	{
		get;
		set;
	}

	public class Manager
	{
		/// <summary>
		/// Creation order matters here: the last entry is the only renderer that Activate will
		/// switch on.
		/// </summary>
		private List<ItemUiRenderer> _itemUiRenderers = new List<ItemUiRenderer>();

		/// <summary>
		/// The current newest renderer is switched off before the new one is added, so the new
		/// renderer becomes the only candidate for activation.
		/// </summary>
		public ItemUiRenderer CreateRenderer(UIEquipCard equipCard, EquipData equipData, Vector3 size, int index)
		{
			if (_itemUiRenderers.Count > 0)
			{
				_itemUiRenderers[_itemUiRenderers.Count - 1].Activate(false);
			}
			ItemUiRenderer itemUiRenderer = new ItemUiRenderer();
			itemUiRenderer.SetItem(new funcSetItemTexture(equipCard.SetItemTexture), equipData.equipBaseTable.itemUiPrefabPath, equipData.rarity, equipData.equipBaseTable.equipRank, size, index);
			_itemUiRenderers.Add(itemUiRenderer);
			return itemUiRenderer;
		}
		public ItemUiRenderer CreateRenderer(UIAvatarCard avatarCard, AvatarData avatarData, Vector3 size, int index)
		{
			if (_itemUiRenderers.Count > 0)
			{
				_itemUiRenderers[_itemUiRenderers.Count - 1].Activate(false);
			}
			ItemUiRenderer itemUiRenderer = new ItemUiRenderer();
			// Avatars pass rarity -1, so SetItem switches on no rarity object under the camera and
			// only the rank background.
			itemUiRenderer.SetItem(new funcSetItemTexture(avatarCard.SetItemTexture), avatarData.avatarTable.itemUiPrefabPath, -1, avatarData.avatarTable.equipRank , size, index);
			_itemUiRenderers.Add(itemUiRenderer);
			return itemUiRenderer;
		}
		/// <summary>
		/// Switching off works for any renderer, but a request to switch on is ignored unless the
		/// renderer is the newest in the list.
		/// </summary>
		public void Activate(ItemUiRenderer itemUiRenderer, bool active)
		{
			if (itemUiRenderer == null)
				return;

			if (active && itemUiRenderer != _itemUiRenderers[_itemUiRenderers.Count - 1])
				return;

			itemUiRenderer.Activate(active);
		}
		/// <summary>
		/// Only renderers still in the list are destroyed, so destroying the same renderer twice,
		/// or a null one, does nothing.
		/// </summary>
		public void Destroy(ItemUiRenderer itemUiRenderer)
		{
			if (itemUiRenderer == null)
				return;

			if (_itemUiRenderers.Contains(itemUiRenderer))
			{
				itemUiRenderer.Destroy();
				_itemUiRenderers.Remove(itemUiRenderer);
			}
		}
	}

	/// <summary>
	/// The camera prefab is instantiated at most once per renderer; the Camera sits on the child
	/// "Parts_Camera", and its parent is the rig that is moved, shown, hidden and destroyed.
	/// </summary>
	private void InitPreviewCamera()
	{
		if (_previewCamera == null)
		{
			GameObject itemUiCameraPrefab = jRes.LoadData_UI<GameObject>("UI/M4_UI/ItemUI/EquipCamera");
			if (itemUiCameraPrefab != null)
			{
				GameObject go = (GameObject)UnityEngine.Object.Instantiate(itemUiCameraPrefab);
				if (go != null)
				{
					_previewCamera = go.transform.Find("Parts_Camera").GetComponent<Camera>();
				}
			}
		}
	}
	private void SetItem(funcSetItemTexture setItemTexture, string prefabPath, int rarity, int rank, Vector3 size, int index)
	{
		// Rarity and rank children under the camera are only switched on here; each renderer has
		// its own camera instance, so no earlier selection has to be cleared.
		InitPreviewCamera();
		if (_previewCamera != null)
		{
			if (rarity >= 0)
			{
				Transform t = _previewCamera.transform.Find("equip_rarity_" + rarity);
				if (t != null)
				{
					t.gameObject.SetActive(true);
				}
			}

			if (rank >= 0)
			{
				Transform t = _previewCamera.transform.Find("Background_" + rank);
				if (t != null)
				{
					t.gameObject.SetActive(true);
				}
			}
		}

		_previewCamera.transform.parent.localPosition = new Vector3(PREVIEW_CAMERA_OFFSET_X - index * PREVIEW_CAMERA_OFFSET_STEP_X, 0, 0);
		// A rotator from an earlier SetItem on this renderer is removed before a new item is
		// loaded.
		if (_itemUiRotator != null)
		{
			UnityEngine.Object.Destroy(_itemUiRotator.gameObject);
			_itemUiRotator = null;
		}

		if (GameManager.instance.useBundleEquip)
		{
			ABDownloader.LoadAssetCompleteListener<GameObject> onLoadComplete = (GameObject obj) =>
			{
				if (_destroyed)
					return;
				SetItem2(obj, size, index);
				setItemTexture(renderTexture);
			};
			// Calling SetItem2 with null allocates the target texture so the card can show it at
			// once; the later completion call reuses the same texture because targetTexture is
			// already set.
			SetItem2(null, size, index);
			setItemTexture(renderTexture);
			ABDownloader.Instance.LoadAssetAsync<GameObject>(prefabPath, onLoadComplete);
			GLog.Debug.Log("LoadAssetAsync");
		}
		else
		{
			var itemPrefab = jRes.LoadData<GameObject>(prefabPath);
			SetItem2(itemPrefab, size, index);
			setItemTexture(renderTexture);
		}
	}

	/// <summary>
	/// Exactly one of _itemUiRotator or _itemPrefab ends up tracking the new instance, depending on
	/// whether it carries an ItemUiRotator, and that is what Activate and Destroy act on.
	/// </summary>
	private void SetItem2(GameObject itemPrefab, Vector3 size, int index)
	{
		InitPreviewCamera();
		if (itemPrefab != null)
		{
			GameObject itemCountPrefab = (GameObject)UnityEngine.Object.Instantiate(itemPrefab);
			if (itemCountPrefab != null)
			{
				_itemUiRotator = itemCountPrefab.GetComponent<ItemUiRotator>();
				if (_itemUiRotator != null)
				{
					_itemUiRotator.transform.localPosition = new Vector3(PREVIEW_CAMERA_OFFSET_X - index * PREVIEW_CAMERA_OFFSET_STEP_X, 0, 0);
					_itemUiRotator.rotate = true;
					// A rotator instance is made to spin at 7.5 degrees per second and takes the
					// remembered active state.
					_itemUiRotator.degreePerSecond = 7.5f;
					_itemPrefab = null;
					_itemUiRotator.gameObject.SetActive(_itemUiRotatorActive);
				}
				else
				{
					// Without a rotator only x is set; the prefab's own y and z are kept.
					itemCountPrefab.transform.localPosition = new Vector3(PREVIEW_CAMERA_OFFSET_X - index * PREVIEW_CAMERA_OFFSET_STEP_X, itemCountPrefab.transform.localPosition.y, itemCountPrefab.transform.localPosition.z);
					_itemPrefab = itemCountPrefab;
				}
				Animation itemAnimation = itemCountPrefab.GetComponentInChildren<Animation>();
				if (itemAnimation != null)
				{
					// Only the first clip is sampled at time 0, because of the break, and it is
					// switched off again afterwards so nothing plays.
					foreach (AnimationState animationState in itemAnimation)
					{
						// 한번 재생하지 않은 에니메이션의 transform.localPosition 이 이상한 값으로 되어 있는 경우가 있어
						// Sample() 호출 해 주면서 transform.localPosition 이 정상으로 되도록 한다. 장비 UI 캠 정 아래쪽에 있다던가
						itemAnimation[animationState.clip.name].time = 0f;
						itemAnimation[animationState.clip.name].enabled = true;
						itemAnimation[animationState.clip.name].layer = 0;
						itemAnimation[animationState.clip.name].weight = 1f;
						itemAnimation.Sample();
						itemAnimation[animationState.clip.name].enabled = false;
						break;
					}
					SetHairPrefab("Units/Army/Common/DummyHead/NpcDummy", itemAnimation.transform);
				}
			}
		}
		// The texture is allocated only on the first call, with a 16-bit depth buffer and 4x
		// anti-aliasing; size is truncated to int, so 180.6 becomes 180, and later calls keep the
		// first size.
		if (_previewCamera.targetTexture == null)
		{
			_previewCamera.targetTexture = RenderTexture.GetTemporary((int)size.x, (int)size.y, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default, 4);
		}
		renderTexture = _previewCamera.targetTexture;
	}

	/// <summary>
	/// Loads the head prefab, either async from a bundle or synchronously, then rebinds every
	/// skinned renderer in the new instance onto the bones under animRoot.
	/// </summary>
	private void SetHairPrefab(string hairPrefabName, Transform animRoot)
	{
		if (!string.IsNullOrEmpty(hairPrefabName))
		{
			ABDownloader.LoadAssetCompleteListener<GameObject> onLoadComplete = (GameObject prefab) =>
			{
				if (prefab != null)
				{
					GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
					if (go != null)
					{
						var renderers = GameUtility.GetComponentsInChildrenEx<SkinnedMeshRenderer>(go.transform);
						for (var i = 0; i < renderers.Count; ++i)
						{
							ProcessBonedObject(animRoot, renderers[i]);
						}
					}
				}
			};
			if (!string.IsNullOrEmpty(hairPrefabName))
			{
				if (GameManager.instance.useBundleEquip)
				{
					ABDownloader.Instance.LoadAssetAsync<GameObject>(hairPrefabName, onLoadComplete);
				}
				else
				{
					GameObject prefab = jRes.LoadData_Equip<GameObject>(hairPrefabName);
					onLoadComplete(prefab);
				}
			}
		}
	}

	/// <summary>
	/// Swaps each bone and the root bone for the transform of the same name under parent, then
	/// moves the renderer under parent so it follows that skeleton.
	/// </summary>
	private static void ProcessBonedObject(Transform parent, SkinnedMeshRenderer sren)
	{
		Transform[] bones = new Transform[sren.bones.Length];
		for (int c = 0; c < sren.bones.Length; c++)
		{
			bones[c] = Game3DObject.FindChildByName(sren.bones[c].name, parent);
		}
		sren.bones = bones;
		sren.rootBone = Game3DObject.FindChildByName(sren.rootBone.name, parent);
		sren.transform.parent = parent;
	}

	/// <summary>
	/// The state is stored before the objects are toggled, so an item that arrives later still gets
	/// it.
	/// </summary>
	private void Activate(bool active)
	{
		_itemUiRotatorActive = active;
		if (_itemUiRotator != null)
		{
			_itemUiRotator.gameObject.SetActive(active);
		}
		if (_itemPrefab != null)
		{
			_itemPrefab.SetActive(active);
		}
		if (_previewCamera != null)
		{
			_previewCamera.transform.parent.gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// The temporary texture is released and cleared before the rig that owns the camera is
	/// destroyed.
	/// </summary>
	private void Destroy()
	{
		_destroyed = true;
		if (_itemUiRotator != null)
		{
			UnityEngine.Object.Destroy(_itemUiRotator.gameObject);
			_itemUiRotator = null;
		}

		if (_previewCamera != null)
		{
			if (_previewCamera.targetTexture != null)
			{
				RenderTexture.ReleaseTemporary(_previewCamera.targetTexture);
				_previewCamera.targetTexture = null;
			}
			UnityEngine.Object.Destroy(_previewCamera.transform.parent.gameObject);
			_previewCamera = null;
		}

		if (_itemPrefab != null)
		{
			UnityEngine.Object.Destroy(_itemPrefab);
			_itemPrefab = null;
		}
	}
}
