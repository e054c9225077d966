/*
 * Assembles a character's visible body on an existing animated skeleton from separately loaded
 * prefabs for hair, face, equipment, avatar parts, wing and tail. Skinned meshes are rebound by
 * bone name onto the skeleton gathered in dictBones, reparented under the Animation root and filed
 * in _bodyRenderers by prefab slot, while wing and tail objects are hung on named bones instead.
 * Most part changes end by calling HideOtherParts, or DressRoomHideOtherParts in the dress room,
 * to recompute which renderers stay enabled. CreateActorBody must run first because it creates the
 * slot lists and id-tracking lists every other method indexes. Loads run synchronously or through
 * ABDownloader callbacks, with _checkLoadCount counting started loads and _complateLoadCount
 * finished ones.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class ActorBody 
{
	/// <summary>
	/// Renderers currently on the body, keyed by (int)CharacterPrefabParts with one list per slot
	/// from 0 up to Max; it stays null until CreateActorBody runs, and that null is what lets
	/// CreateActorBody build the body only once per instance.
	/// </summary>
	private Dictionary<int, List<SkinnedMeshRenderer>> _bodyRenderers;
	
	/// <summary>
	/// Reused buffer for the Units/Army/ asset paths built in SetHairPrefab and SetFacePrefab; it
	/// is emptied before each use.
	/// </summary>
	private StringBuilder cachedString = new StringBuilder();
	/// <summary>
	/// Skeleton transforms by name, filled by CollectBones; ProcessBonedObject looks up each loaded
	/// mesh's bone names here to bind the mesh to this skeleton instead of the prefab's own bones.
	/// </summary>
	private Dictionary<string, Transform> dictBones = new Dictionary<string, Transform>();

	/// <summary>
	/// Animation component found under the transform given to CreateActorBody; its transform is the
	/// parent of every rebound renderer and the root of every bone search in this class.
	/// </summary>
	private Animation _animRoot = null;

	/// <summary>
	/// Owner data for item lookups; it may be null, in which case item-set keys resolve to nothing
	/// while lookups by id fall back to the global player data.
	/// </summary>
	private PlayerData _playerData;
	private CharacterData _characterData;
	/// <summary>
	/// Character id; EquipPartsChange and AvatarPartsChange look items up in player data only while
	/// it is valid.
	/// </summary>
	private CharacterKeyType _guid;

	/// <summary>
	/// Indexed by CharacterEquipParts value minus one, with one entry per part other than None; 0
	/// means no item recorded for that slot.
	/// </summary>
	private List<int> _currentEquipmentIds; // 무기, 방어구 등이 현재 뭘 입고있나 기록
	/// <summary>
	/// Indexed by CharacterAvatarParts value minus one; 0 means no avatar in that part.
	/// </summary>
	private List<int> _currentAvatarIds; // 아바타 복식, 날개등이 현재 뭘 입고있나 기록
	/// <summary>
	/// Show flag per avatar part, indexed like _currentAvatarIds; only a value of exactly 1 lets an
	/// avatar cover equipment, and with 0 the covered equipment stays visible.
	/// </summary>
	private List<int> _currentAvatarShowFlags;



	/// <summary>
	/// Wing and tail instances attached to bones by ProcessLoadPartsAsset; they are not in
	/// _bodyRenderers, so they are removed through these fields.
	/// </summary>
	private GameObject _avatarWing;
	private GameObject _avatarTail;

	/// <summary>
	/// Finished load listeners, compared against _checkLoadCount, which counts loads that were
	/// started. Both are reset only in CreateActorBody, so later part changes keep adding to both.
	/// </summary>
	private int _complateLoadCount;
	private int _checkLoadCount;

	/// <summary>
	/// True once at least one load has finished and every started load has finished; before any
	/// load both counts are 0 and it returns false. Example: hair, face and five equipment prefabs
	/// started give a count of 7, so it turns true after the seventh listener runs.
	/// </summary>
	public bool IsLoadComplate()
	{
        return _complateLoadCount != 0 && _complateLoadCount == _checkLoadCount;
	}

	/// <summary>
	/// One hair color in the form ConvertPrevHairColor2NewHairColor recognises: the hairColor2
	/// value that, for a class of this classType, maps to the customizing table's HairColor entry
	/// at index.
	/// </summary>
	private class PrevHairColorInfo
	{
		public int index;
		public int classType;
		public string hairColor2;
	}
	/// <summary>
	/// Twenty entries, five indexes for each of four class types; only
	/// ConvertPrevHairColor2NewHairColor reads them.
	/// </summary>
	private List<PrevHairColorInfo> _prevHairList = new List<PrevHairColorInfo>()
	{
		new PrevHairColorInfo { index = 1, classType = 101, hairColor2 = "#EC7F2CFF" },
		new PrevHairColorInfo { index = 2, classType = 101, hairColor2 = "#9D2612FF" },
		new PrevHairColorInfo { index = 3, classType = 101, hairColor2 = "#0B5987FF" },
		new PrevHairColorInfo { index = 4, classType = 101, hairColor2 = "#256700FF" },
		new PrevHairColorInfo { index = 5, classType = 101, hairColor2 = "#8A8780FF" },
		new PrevHairColorInfo { index = 1, classType = 201, hairColor2 = "#E6C148FF" },
		new PrevHairColorInfo { index = 2, classType = 201, hairColor2 = "#D98021FF" },
		new PrevHairColorInfo { index = 3, classType = 201, hairColor2 = "#75951AFF" },
		new PrevHairColorInfo { index = 4, classType = 201, hairColor2 = "#B3B09EFF" },
		new PrevHairColorInfo { index = 5, classType = 201, hairColor2 = "#DB5252FF" },
		new PrevHairColorInfo { index = 1, classType = 301, hairColor2 = "#998D8DFF" },
		new PrevHairColorInfo { index = 2, classType = 301, hairColor2 = "#437BBBFF" },
		new PrevHairColorInfo { index = 3, classType = 301, hairColor2 = "#902B23FF" },
		new PrevHairColorInfo { index = 4, classType = 301, hairColor2 = "#6D8A51FF" },
		new PrevHairColorInfo { index = 5, classType = 301, hairColor2 = "#8C6C3AFF" },
		new PrevHairColorInfo { index = 1, classType = 401, hairColor2 = "#C31645FF" },
		new PrevHairColorInfo { index = 2, classType = 401, hairColor2 = "#296E90FF" },
		new PrevHairColorInfo { index = 3, classType = 401, hairColor2 = "#544D4BFF" },
		new PrevHairColorInfo { index = 4, classType = 401, hairColor2 = "#A37A10FF" },
		new PrevHairColorInfo { index = 5, classType = 401, hairColor2 = "#1C774AFF" },

	};

	/// <summary>
	/// Fixed first and third colors a convertible hair color must have; Color.clear marks them as
	/// not yet parsed, and they are parsed on first use.
	/// </summary>
	private Color prevHairColor1 = Color.clear;
	private Color prevHairColor3 = Color.clear;

	/// <summary>
	/// Rewrites the hair colors in data when they match an entry of _prevHairList: color1 must
	/// equal #7F7F7FFF, color3 #FFFFFFFF, color2 the entry's color, and data.mainClassType the main
	/// class of the entry's classType. All three colors are then replaced by the customizing
	/// table's HairColor entry at that index for data.classType. Example: color2 parsed from
	/// #0B5987FF on a class sharing the main class of 101 takes entry index 3. With no match, data
	/// is left unchanged.
	/// </summary>
	private void ConvertPrevHairColor2NewHairColor(CharacterData data)
	{
		if (prevHairColor1 == Color.clear)
		{
			ColorUtility.TryParseHtmlString("#7F7F7FFF", out prevHairColor1);
		}
		if (prevHairColor3 == Color.clear)
		{
			ColorUtility.TryParseHtmlString("#FFFFFFFF", out prevHairColor3);
		}
		for (int i = 0; i < _prevHairList.Count; i++)
		{
			Color prevColor2 = Color.clear;
			ColorUtility.TryParseHtmlString(_prevHairList[i].hairColor2, out prevColor2);
			// The first matching entry that has a customizing row wins; an entry whose row is
			// missing is passed over and the search goes on.
			if (data.mainClassType == StaticFunction.GetMainClassType((CharacterClassType)_prevHairList[i].classType)
				&& data.hairColor1 == prevHairColor1 && data.hairColor3 == prevHairColor3
				&& data.hairColor2 == prevColor2)
			{
				CharacterCustomizingData customizingData = TableManager.instance.GetTable<CharacterCustomizingTable>().GetCharacterCustomizingData(data.classType, CustomizingType.HairColor, _prevHairList[i].index);
				if (customizingData != null)
				{
					Color newColor = Color.clear;
					ColorUtility.TryParseHtmlString(customizingData.hairColor[0], out newColor);
					data.hairColor1 = newColor;

					ColorUtility.TryParseHtmlString(customizingData.hairColor[1], out newColor);
					data.hairColor2 = newColor;

					ColorUtility.TryParseHtmlString(customizingData.hairColor[2], out newColor);
					data.hairColor3 = newColor;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Builds the body once; later calls only run the hair color conversion and return, because
	/// _bodyRenderers is already set. Order matters here: bones are collected before any part is
	/// rebound, the slot and id lists exist before any load can fire its listener, and avatars are
	/// applied before equipment so IsShowAvatarItem already knows which equipment slots a shown
	/// avatar covers.
	/// </summary>
	public void CreateActorBody(PlayerData playerData, CharacterData data, Transform origTransform)
	{
		// 머리카락색, 눈색을 자동생성기준에서 컴트2스 기준으로 변경함
		ConvertPrevHairColor2NewHairColor(data);

		if ( _bodyRenderers != null)
			return;
		
		_complateLoadCount = 0;
		_checkLoadCount = 0;

		_playerData = playerData;
		_characterData = data;
        // The skeleton comes from the first Animation found under origTransform; the bones
        // gathered from it are what every later part binds to.
        _animRoot = origTransform.GetComponentInChildren<Animation>();
		_guid = _characterData.guid;

		CollectBones(_animRoot.transform, dictBones);

		// 각 parts를 HashList로 관리
		_bodyRenderers = new Dictionary<int, List<SkinnedMeshRenderer>>();
        // One empty renderer list per prefab slot value from 0 up to Max; Max itself gets no list.
        for (int i = 0; i < (int)CharacterPrefabParts.Max; ++i)
        {
            _bodyRenderers.Add(i, new List<SkinnedMeshRenderer>());
        }
		

        _currentEquipmentIds = new List<int>();
		// One zero per equipment part other than None, so part p lives at index p - 1 throughout
		// this class.
		for (int i = 0; i < (int)CharacterEquipParts.Max; i++)
		{
			if (i == (int)CharacterEquipParts.None)
				continue;
			_currentEquipmentIds.Add(0);
		}

        _currentAvatarIds = new List<int>();
        for (int i = 0; i < (int)CharacterAvatarParts.Max; i++)
        {
			if (i == (int)CharacterAvatarParts.None)
				continue;
			_currentAvatarIds.Add(0);
        }

        _currentAvatarShowFlags = new List<int>();
        for (int i = 0; i < (int)CharacterAvatarParts.Max; i++)
        {
            if (i == (int)CharacterAvatarParts.None)
                continue;
            _currentAvatarShowFlags.Add(0);
        }


		// 기존 메쉬 비우기
		SkinnedMeshRenderer[] renderers = origTransform.GetComponentsInChildren<SkinnedMeshRenderer>();
		// Removes the skinned meshes the source model came with; the parts loaded below take their
		// place.
		foreach (SkinnedMeshRenderer _renderer in renderers)
		{
			Object.Destroy(_renderer.gameObject);
		}

		// Missing hair and face names fall back to the class defaults from the customizing and
		// character tables and are written back into the character data.
		if (string.IsNullOrEmpty(_characterData.hairPrefab))
		{
			_characterData.hairPrefab = TableManager.instance.GetTable<CharacterCustomizingTable>().GetDefaultCustomizingData(_characterData.classType, CustomizingType.HairStyle).hairPrefab;
		}
		if (string.IsNullOrEmpty(_characterData.facePrefab))
		{
			_characterData.facePrefab = TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(_characterData.classType).facePrefab;
		}

		{
			Color _zero = new Color(0f, 0f, 0f, 0f);			
			// Colors count as unset only when all three are transparent black; then all three come
			// from the class's default HairColor entry. Zero shininess or intensity is likewise
			// treated as unset below.
			if ((_characterData.hairColor1 == _zero) && (_characterData.hairColor2 == _zero) && (_characterData.hairColor3 == _zero))
			{
				ColorUtility.TryParseHtmlString(TableManager.instance.GetTable<CharacterCustomizingTable>().GetDefaultCustomizingData(_characterData.classType, CustomizingType.HairColor).hairColor[0], out _zero);
				_characterData.hairColor1 = _zero;
				ColorUtility.TryParseHtmlString(TableManager.instance.GetTable<CharacterCustomizingTable>().GetDefaultCustomizingData(_characterData.classType, CustomizingType.HairColor).hairColor[1], out _zero);
				_characterData.hairColor2 = _zero;
				ColorUtility.TryParseHtmlString(TableManager.instance.GetTable<CharacterCustomizingTable>().GetDefaultCustomizingData(_characterData.classType, CustomizingType.HairColor).hairColor[2], out _zero);
				_characterData.hairColor3 = _zero;
			}
			if (_characterData.hairShininess == 0f)
			{
				_characterData.hairShininess = TableManager.instance.GetTable<CharacterCustomizingTable>().GetDefaultCustomizingData(_characterData.classType, CustomizingType.HairColor).hairShininess;
			}
			if (_characterData.hairIntensity == 0f)
			{
				_characterData.hairIntensity = TableManager.instance.GetTable<CharacterCustomizingTable>().GetDefaultCustomizingData(_characterData.classType, CustomizingType.HairColor).hairIntensity;
			}

			// Each of these adds one to _checkLoadCount when its name is not empty.
			SetHairPrefab(_characterData.hairPrefab);
			SetFacePrefab(_characterData.facePrefab);



			{
				SpecialSkillData _skill = TableManager.instance.GetTable<SkillTable>().GetSpecialSkillData(_characterData.classType, _characterData.playerStat.specialSkillID);
				if (_skill != null)
				{
					LoadFacePrefab(_skill.faceMat1);
					LoadFacePrefab(_skill.faceMat2);
				}
			}


			// Nest-simulated characters take each avatar part from nest data and apply only
			// nonzero ids; otherwise the selected avatar item set is applied, which also handles
			// empty parts.
			if (_characterData.nestSimulated)
			{
				for (int i = 0; i < (int)CharacterAvatarParts.Max; i++)
				{
					if (i == (int)CharacterAvatarParts.None)
						continue;
					int avatarId = _characterData.GetNestAvatar((CharacterAvatarParts)i);
					if (avatarId != 0)
					{
						AvatarPartsChange(avatarId, (CharacterAvatarParts)i);
					}
				}
			}
			else
			{
				RefreshAvatarItemSet(_characterData.GetSelectAvatarItemSet());
			}

			// Every equipment part other than None is loaded; EquipPartsChange itself skips the
			// ones a shown avatar covers.
			for (int i = 0; i < (int)CharacterEquipParts.Max; i++)
			{
				if (i == (int)CharacterEquipParts.None)
					continue;
				LoadEquipParts((CharacterEquipParts)i);

			}

		}
	}
	private void LoadFacePrefab(string faceMat)
	{
		if (string.IsNullOrEmpty(faceMat) == false)
		{
			string path = string.Format("Units/Army/{0}", faceMat);
			GameObject prefab = jRes.LoadData_Equip<GameObject>(path);		

			
		}
	}


	/// <summary>
	/// Returns the class's default item for a 1-based equipment part, taken from defaultParts at
	/// index equipParts - 1. Example: with 8 default entries, part 3 returns defaultParts[2] and
	/// part 9 returns 0, which callers treat as no item.
	/// </summary>
	public static int GetDefaultPartsId(CharacterClassType type, int equipParts)
	{
		if (equipParts > TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(type).defaultParts.Count)
			return 0;
		return TableManager.instance.GetTable<CharacterTable>().GetCharacterCreateData(type).defaultParts[equipParts-1];
	}

	/// <summary>
	/// Loads the hair prefab from Units/Army/ after rewriting 01_Customize to 05_NewCustomize in
	/// the name, replaces the Hair slot's renderers with its meshes and applies the hair colors.
	/// The rewritten name is stored in hairPrefab only after a prefab actually arrives.
	/// </summary>
	public void SetHairPrefab(string hairPrefabName)
	{
		hairPrefabName = hairPrefabName.Replace("01_Customize", "05_NewCustomize");
		if (string.IsNullOrEmpty(hairPrefabName) == false)
		{

			_checkLoadCount += 1;

			// Runs right away for synchronous loads or later from ABDownloader; the slot is
			// cleared inside it, so the old hair stays until the new meshes are ready.
			ABDownloader.LoadAssetCompleteListener<GameObject> listener = new ABDownloader.LoadAssetCompleteListener<GameObject>((GameObject prefab) =>
			{
				if (prefab != null)
				{
					GameObject _obj = GameObject.Instantiate(prefab);

					if (_obj != null)
					{
						CharacterPrefabParts prefabSlot = CharacterPrefabParts.Hair;
						ClearBodyRendererAt(prefabSlot);						
					
						List<SkinnedMeshRenderer> smrList = _obj.transform.GetComponentsInChildrenEx<SkinnedMeshRenderer>();
						for (int i = 0; i < smrList.Count; ++i)
						{
							// Rebinding also reparents the renderer under the Animation root,
							// which is why destroying the instantiated copy below leaves these
							// renderers alive.
							ProcessBonedObject(_animRoot.transform, smrList[i], dictBones);
							_bodyRenderers[(int)prefabSlot].Add(smrList[i]);
						}
						// An empty hideOtherParts makes OnChangeParts color the hair;
						// HideOtherParts then recomputes which of the new hair renderers stay
						// enabled.
						OnChangeParts(_characterData, prefabSlot, string.Empty);
						HideOtherParts();
						Object.Destroy(_obj);

						_characterData.hairPrefab = hairPrefabName;
					}
				}
				// Counted whether or not a prefab arrived, so the started and finished counts
				// stay equal.
				_complateLoadCount++;
			});
			if (!string.IsNullOrEmpty(hairPrefabName))
			{
				cachedString.Remove(0, cachedString.Length);
				cachedString.AppendFormat("Units/Army/{0}", hairPrefabName);
				string dataPath = cachedString.ToString();
				// Bundled equipment loads asynchronously only when ShouldLoadAsync allows it;
				// every other path loads through jRes and calls the listener before this method
				// returns.
				if (GameManager.instance.useBundleEquip == true)
				{
					if (ShouldLoadAsync() == true)
					{
						ABDownloader.Instance.LoadAssetAsync<GameObject>(dataPath, listener);
					}
					else
					{
						GameObject htt = jRes.LoadData_Equip<GameObject>(dataPath);
						listener(htt);
					}
				}
				else
				{
					GameObject htt = jRes.LoadData_Equip<GameObject>(dataPath);
					listener(htt);
				}
			}
		}
	}


	/// <summary>
	/// Reloads the face stored in the character data, which brings back the saved face after one
	/// shown with saveToData false.
	/// </summary>
	public void RestoreFacePrefab()
	{
		SetFacePrefab(_characterData.facePrefab,true);
	}


	/// <summary>
	/// Same flow as SetHairPrefab for the Face slot, with OnChangeParts setting eye color and the
	/// eye form and makeup textures; it does not call HideOtherParts. With saveToData false the
	/// face is shown but facePrefab keeps its old name, so RestoreFacePrefab can bring the old face
	/// back.
	/// </summary>
	public void SetFacePrefab(string facePrefabName, bool saveToData=true)
	{
		facePrefabName = facePrefabName.Replace("01_Customize", "05_NewCustomize");
		if (string.IsNullOrEmpty(facePrefabName) == false)
		{
			
			_checkLoadCount += 1;

			ABDownloader.LoadAssetCompleteListener<GameObject> listener = new ABDownloader.LoadAssetCompleteListener<GameObject>((GameObject prefab) =>
			{
				if (prefab != null)
				{
					GameObject _obj = GameObject.Instantiate(prefab);

					if (_obj != null)
					{
						CharacterPrefabParts prefabSlot = CharacterPrefabParts.Face;
						ClearBodyRendererAt(prefabSlot);

						List<SkinnedMeshRenderer> smrList = _obj.transform.GetComponentsInChildrenEx<SkinnedMeshRenderer>();
						for (int i = 0; i < smrList.Count; ++i)
						{
							ProcessBonedObject(_animRoot.transform, smrList[i], dictBones);
							_bodyRenderers[(int)prefabSlot].Add(smrList[i]);
						}
						OnChangeParts(_characterData, prefabSlot, string.Empty);
						Object.Destroy(_obj);

						if (saveToData)
						{
							_characterData.facePrefab = facePrefabName;
						}

					}
				}
				_complateLoadCount++;
			});

			if (!string.IsNullOrEmpty(facePrefabName))
			{
				cachedString.Remove(0, cachedString.Length);
				cachedString.AppendFormat("Units/Army/{0}",facePrefabName);
				string dataPath = cachedString.ToString();
				if (GameManager.instance.useBundleEquip == true)
				{
					if (ShouldLoadAsync() == true)
					{
						ABDownloader.Instance.LoadAssetAsync<GameObject>(dataPath, listener);
					}
					else
					{
						GameObject htt = jRes.LoadData_Equip<GameObject>(dataPath);
						listener(htt);

					}
				}
				else
				{
					GameObject htt = jRes.LoadData_Equip<GameObject>(dataPath);
					listener(htt);
				}
			}
		}
	}

    /// <summary>
    /// Tells whether an avatar part currently covers this equipment slot: the covering avatar needs
    /// a nonzero tracked id and a show flag of exactly 1. Helmet is covered by Hat, Armor, Pants,
    /// Glove and Boots by Dress, both weapons by DecoWeapon; any other slot returns false. Example:
    /// a Dress with flag 0 returns false for Armor, so the armor is drawn.
    /// </summary>
    private bool IsShowAvatarItem(CharacterEquipParts equipParts)
	{
		switch (equipParts)
		{
		case CharacterEquipParts.Helmet:
			if (_currentAvatarIds[(int)CharacterAvatarParts.Hat-1] != 0 && _currentAvatarShowFlags[(int)CharacterAvatarParts.Hat - 1] == 1)
				return true;
			break;
		case CharacterEquipParts.Armor:
		case CharacterEquipParts.Pants:
		case CharacterEquipParts.Glove:
		case CharacterEquipParts.Boots:
			if (_currentAvatarIds[(int)CharacterAvatarParts.Dress - 1] != 0 && _currentAvatarShowFlags[(int)CharacterAvatarParts.Dress - 1] == 1)
				return true;
			break;
		case CharacterEquipParts.MainWeapon:
		case CharacterEquipParts.SubWeapon:
			if (_currentAvatarIds[(int)CharacterAvatarParts.DecoWeapon - 1] != 0 && _currentAvatarShowFlags[(int)CharacterAvatarParts.DecoWeapon - 1] == 1)
				return true;
			break;
		}
		return false;
	}

	/// <summary>
	/// Marks the equipment slots covered by an avatar part, indexed by equipment part value.
	/// </summary>
	private static void MarkCoveredEquipSlots(CharacterAvatarParts avatarParts, bool[] ignoreEquipSlot)
	{
		// Wing, Tail and any other part mark nothing; the array must be sized to
		// CharacterEquipParts.Max, as both callers make it.
		switch (avatarParts)
		{
		case CharacterAvatarParts.Hat:
			ignoreEquipSlot[(int)CharacterEquipParts.Helmet] = true;
			break;
		case CharacterAvatarParts.Dress:
			ignoreEquipSlot[(int)CharacterEquipParts.Armor] = true;
			ignoreEquipSlot[(int)CharacterEquipParts.Pants] = true;
			ignoreEquipSlot[(int)CharacterEquipParts.Glove] = true;
			ignoreEquipSlot[(int)CharacterEquipParts.Boots] = true;
			break;
		case CharacterAvatarParts.DecoWeapon:
			ignoreEquipSlot[(int)CharacterEquipParts.MainWeapon] = true;
			ignoreEquipSlot[(int)CharacterEquipParts.SubWeapon] = true;
			break;
		}
	}

	/// <summary>
	/// Applies an equipment set: for each part an invalid key means the class default, or 0 when a
	/// shown avatar covers the slot, and a valid key is resolved through _playerData. Only slots
	/// whose id differs from the tracked one are reloaded, but OnChangeParts runs on every pass so
	/// colors are reapplied even when the mesh is kept.
	/// </summary>
	public void RefreshEquipItemSet(EquipItemSet equipItemSet)
	{
		for (int i = 0; i < (int)CharacterEquipParts.Max; i++)
		{
			if (i == (int)CharacterEquipParts.None)
				continue;
			int equipmentId = 0;
			if (equipItemSet.partsList.Count > i - 1 && equipItemSet.partsList[i - 1].IsValid() == false)
			{
				// 숨기지 말아아할 파츠인지 체크
				if (IsShowAvatarItem((CharacterEquipParts)i) == false)
				{
					equipmentId = GetDefaultPartsId(_characterData.classType, i);
				}
			}
			else
			{
				if (_playerData != null)
				{
					EquipData eq = _playerData.GetEquipData(equipItemSet.partsList[i - 1]);
					if (eq != null)
						equipmentId = eq.equipmentId;
				}
			}

			// An id of 0 makes EquipPartsChange return at once, so a slot set to 0 keeps its
			// current meshes. The tracked id changes only when the load listener runs, so during
			// an async load the old id is still what gets compared here.
			if (_currentEquipmentIds[i-1] != equipmentId)
			{
				EquipPartsChange(equipmentId);
			}
			// 파츠만 갈아껴주고 파츠색갈은 안바껴서 추가함.
			// HairColor는 따로 갈아껴줌 
			OnChangeParts(_characterData, (CharacterPrefabParts)i, string.Empty);
		}
	}

	/// <summary>
	/// Shows one equipment item on the body. Item data comes from nest data, from _playerData or
	/// the global player data when the character id is valid, or else a bare EquipData built from
	/// the id with rarity 1, so an item the player does not own can still be displayed. Slots
	/// covered by a shown avatar are skipped. Accessory slots map to CharacterPrefabParts.Max, so
	/// no slot is cleared for them.
	/// </summary>
	public void EquipPartsChange(int equipmentId)
	{
		if (equipmentId == 0)
			return;
		
		EquipData equip = null;
		if (_characterData.nestSimulated)
		{
			equip = _characterData.GetNestEquipItem(equipmentId);
		}
		else if (_guid.IsValid())
		{
			if (_playerData != null)
			{
				equip = _playerData.GetEquipData(equipmentId);
			}
			else
			{
				equip = GameManager.instance.playerData.GetEquipData(equipmentId);
			}
		}
		if (equip == null)
		{
			equip = new EquipData(equipmentId);
			equip.rarity = 1;
		}
		if (equip == null)
			return;
		if (equip.equipBaseTable == null)
		{
			GLog.Debug.LogError("EquipBaseTable is NULL [" + equipmentId + "]");
			return;
		}
		CharacterEquipParts equipSlotType = equip.equipBaseTable.equipSlotType;
		// Only slot values up to SubWeapon are checked against avatar coverage.
		if (equipSlotType <= CharacterEquipParts.SubWeapon)
		{
			// A covered main weapon still runs OnChangeParts so its grade effect follows the
			// equipped weapon.
			if (IsShowAvatarItem(equipSlotType) == true)
			{
				if (equipSlotType == CharacterEquipParts.MainWeapon)
				{
					OnChangeParts(_characterData, CharacterPrefabParts.MainWeapon, string.Empty);
				}
				return;
			}
		}
		CharacterPrefabParts prefabSlot = EquipSlotType2PrefabParts(equipSlotType);

		if (prefabSlot < CharacterPrefabParts.Max)
		{
			// The slot is cleared now and again in the listener; the second clear removes any
			// renderers another load put into the slot while this one was pending.
			ClearBodyRendererAt(prefabSlot);
		}
			
		ABDownloader.LoadAssetCompleteListener<GameObject> listener = new ABDownloader.LoadAssetCompleteListener<GameObject>((GameObject prefab) =>
        {
			if (prefabSlot < CharacterPrefabParts.Max)
			{
				ClearBodyRendererAt(prefabSlot);
			}
			GameObject _obj = null;
			if (prefab != null)
			{
				_obj = GameObject.Instantiate(prefab);
				
			}

            if (_obj != null)
            {
				List<SkinnedMeshRenderer> smrList = GameUtility.GetComponentsInChildrenEx<SkinnedMeshRenderer>(_obj.transform);
				for (int i = 0; i < smrList.Count; ++i)
				{
					ProcessBonedObject(_animRoot.transform, smrList[i], dictBones);
					_bodyRenderers[(int)prefabSlot].Add(smrList[i]);
				}
				Object.Destroy(_obj);
            }
			// The id is recorded whether or not a prefab arrived, and only after the meshes went
			// in; until then _currentEquipmentIds still holds the previous item.
			_currentEquipmentIds[(int)equipSlotType - 1] = equipmentId;
			// Passing the item's hideOtherParts means a helmet whose value is None gets no hair
			// colors on its materials.
			OnChangeParts(_characterData, prefabSlot, equip.equipBaseTable.hideOtherParts);
			HideOtherParts();
			_complateLoadCount++;
		});

		if (string.IsNullOrEmpty(equip.equipBaseTable.item3dPrefabPath) == false)
		{
			string path = equip.equipBaseTable.item3dPrefabPath;
			// Counted only when a load actually starts, matching the single _complateLoadCount
			// increment in the listener.
			_checkLoadCount += 1;

			if (GameManager.instance.useBundleEquip == true)
			{
				if (ShouldLoadAsync() == true)
				{
					ABDownloader.Instance.LoadAssetAsync<GameObject>(path, listener);
				}
				else
				{
					GameObject htt = jRes.LoadData_Equip<GameObject>(path);
					listener(htt);
				}
			}
			else
			{
				GameObject htt = jRes.LoadData_Equip<GameObject>(path);
				listener(htt);
			}
		}	// 프리펩이 없는 애들은 한번에 처리..
		else
		{
			// Items without a 3D prefab update tracking and visibility at once and add nothing to
			// the load counters; the slot was already cleared above, so it stays empty.
			_currentEquipmentIds[(int)equipSlotType - 1] = equipmentId;
			OnChangeParts(_characterData, prefabSlot, equip.equipBaseTable.hideOtherParts);
			HideOtherParts();
		}
	}

	/// <summary>
	/// Picks the id for one equipment part from nest data or the character's equipped item, falls
	/// back to the class default when that is 0, and shows it.
	/// </summary>
	void LoadEquipParts(CharacterEquipParts characterEquipParts)
	{
		int id = 0;

		// 네스트는 아직 뭔가 이상하다
		if (_characterData.nestSimulated)
		{
			id = _characterData.GetNestEquipItem(characterEquipParts);
		}
		else
		{
			id = _characterData.GetEquipItemID(characterEquipParts);
		}

		if (id == 0)
		{
			id = GetDefaultPartsId(_characterData.classType, (int)characterEquipParts);
		}
		EquipPartsChange(id);
	}
	
	/// <summary>
	/// Replaces all avatar parts with those of avatarItemSet; a null set changes nothing. Old hat,
	/// dress and deco-weapon renderers and the wing and tail objects are removed first, then each
	/// part goes through AvatarPartsChange, which for an empty part reloads the equipment that part
	/// would cover.
	/// </summary>
	public void RefreshAvatarItemSet(AvatarItemSet avatarItemSet)
	{
		if (avatarItemSet == null)
			return;
		ClearBodyRendererAt(CharacterAvatarParts.Hat);
		ClearBodyRendererAt(CharacterAvatarParts.Dress);
		ClearBodyRendererAt(CharacterAvatarParts.DecoWeapon);
		if (_avatarWing != null)
		{
			// Detaching takes the object out of the bone hierarchy at once, while Object.Destroy
			// only takes effect later in the frame.
			_avatarWing.transform.parent = null;
			Object.Destroy(_avatarWing);
		}
		_avatarWing = null;
		if (_avatarTail != null)
		{
			_avatarTail.transform.parent = null;
			Object.Destroy(_avatarTail);
		}
		_avatarTail = null;

		// Hat,Dress,Weapon
		for (int i = 0; i <= (int)CharacterAvatarParts.DecoWeapon; i++)
		{
			if (i == (int)CharacterAvatarParts.None)
				continue;
			int avatarId = 0;
			// A part counts as empty when its key is the default value, when there is no
			// _playerData, or when the player data has no such avatar; it is then passed on with
			// id 0.
			if (avatarItemSet.partsList[i-1] != AvatarKeyType.DefaultValue && _playerData != null)
			{
				AvatarData avatar = _playerData.GetAvatarData(avatarItemSet.partsList[i-1]);
				if (avatar != null)
					avatarId = avatar.avatartId;
			}
			AvatarPartsChange(avatarId, (CharacterAvatarParts)i);
		}

		// Wing,Tail
		for (int i = (int)CharacterAvatarParts.Wing; i < (int)CharacterAvatarParts.Max; i++)
		{
			if (i == (int)CharacterAvatarParts.None)
				continue;
			int avatarId = 0;
			if (avatarItemSet.partsList[i - 1] != AvatarKeyType.DefaultValue && _playerData != null)
			{
				AvatarData avatar = _playerData.GetAvatarData(avatarItemSet.partsList[i - 1]);
				if (avatar != null)
					avatarId = avatar.avatartId;
			}
			AvatarPartsChange(avatarId, (CharacterAvatarParts)i);
		}

	}
	
	/// <summary>
	/// Shows one avatar part. Its show flag and id are recorded before anything loads, so
	/// IsShowAvatarItem reflects the new state right away. An id or flag of 0 reloads the equipment
	/// the part covers instead, while Wing and Tail have no equipment and just return. Parts before
	/// Wing are skinned into equipment slots through listenerDefault; Wing and Tail are attached to
	/// bones through listenerParts.
	/// </summary>
	void AvatarPartsChange(int avatarId, CharacterAvatarParts characterAvatarParts)
	{
		int showFlag = 0;
		if (_characterData.nestSimulated)
		{
			showFlag = _characterData.GetNestAvatarShowFlag(characterAvatarParts);
		}
		else
		{
			showFlag = _characterData.GetAvatarShowFlag(characterAvatarParts);
		}
			
		_currentAvatarShowFlags[(int)characterAvatarParts - 1] = showFlag;
		_currentAvatarIds[(int)characterAvatarParts - 1] = avatarId;
		if ((avatarId == 0) || (showFlag == 0))
		{
			// 아바타 제거,
			switch (characterAvatarParts)
			{
			case CharacterAvatarParts.Hat:
				LoadEquipParts(CharacterEquipParts.Helmet);
				break;
			case CharacterAvatarParts.Dress:
				// 박스(방어구)는 렌더러만 보였다 안보였다 하면되지만,
				// 다른 파츠들은 파츠마다 착용할 수 있는 파츠Type을 가지고 있기 때문에 가.는것.
				LoadEquipParts(CharacterEquipParts.Armor);
				LoadEquipParts(CharacterEquipParts.Boots);
				LoadEquipParts(CharacterEquipParts.Glove);
				LoadEquipParts(CharacterEquipParts.Pants);
				break;
			case CharacterAvatarParts.DecoWeapon:
				LoadEquipParts(CharacterEquipParts.MainWeapon);
				LoadEquipParts(CharacterEquipParts.SubWeapon);
				break;
			}
			return;
		}

		// Unlike equipment, an avatar not found in nest or player data is not shown at all; no
		// fallback is built from the id.
		AvatarData avatar = null;
		if (_characterData.nestSimulated)
		{
			avatar = _characterData.GetNestAvatar(avatarId);
		}
		else if (_guid.IsValid())
		{
			if (_playerData != null)
			{
				avatar = _playerData.GetAvatarData(avatarId);
			}
			else
			{
				avatar = GameManager.instance.playerData.GetAvatarData(avatarId);
			}
		}
		if (avatar == null)
			return;
		if (avatar.avatarTable == null)
		{
			GLog.Debug.LogError("AvatarTable is NULL [" + avatarId + "]");
			return;
		}
		GameObject _obj = null;

		// Hat meshes go to the Helmet slot and get hair colors unless the avatar's hideOtherParts
		// is None; Dress and DecoWeapon meshes go to Armor and MainWeapon. Nothing clears those
		// slots here; both callers start from empty slots.
		ABDownloader.LoadAssetCompleteListener<GameObject> listenerDefault =
            new ABDownloader.LoadAssetCompleteListener<GameObject>((GameObject prefab) =>
                {
					if ((int)characterAvatarParts < (int)CharacterAvatarParts.Wing)
					{
						ProcessLoadAsset(characterAvatarParts, prefab);
						_currentAvatarIds[(int)characterAvatarParts - 1] = avatarId;
						if (characterAvatarParts == CharacterAvatarParts.Hat)
						{
							OnChangeParts(_characterData, CharacterPrefabParts.Helmet, avatar.avatarTable.hideOtherParts);
						}
						HideOtherParts();
                        _complateLoadCount++;
					}
                });

		ABDownloader.LoadAssetCompleteListener<GameObject> listenerParts =
			new ABDownloader.LoadAssetCompleteListener<GameObject>((GameObject prefab) =>
			{
				ProcessLoadPartsAsset(characterAvatarParts, prefab);
                _complateLoadCount++;
			});
		

		// One load is counted for either listener, and each listener increments _complateLoadCount
		// once.
		if (string.IsNullOrEmpty(avatar.avatarTable.item3dPrefabPath) == false)
		{
			_checkLoadCount += 1;

			string path = avatar.avatarTable.item3dPrefabPath;			
			if (GameManager.instance.useBundleEquip == true)
			{
				if (ShouldLoadAsync() == true)
				{
					if ((int)characterAvatarParts < (int)CharacterAvatarParts.Wing)
					{
						ABDownloader.Instance.LoadAssetAsync<GameObject>(path, listenerDefault);
					}
					else
					{
						ABDownloader.Instance.LoadAssetAsync<GameObject>(path, listenerParts);
					}
						
				}
				else
				{
					if ((int)characterAvatarParts < (int)CharacterAvatarParts.Wing)
					{
						GameObject htt = jRes.LoadData_Equip<GameObject>(path);
						listenerDefault(htt);
					}
					else
					{
						GameObject htt = jRes.LoadData_Equip<GameObject>(path);
						listenerParts(htt);
					}
				}
			}
			else
			{
				if ((int)characterAvatarParts < (int)CharacterAvatarParts.Wing)
				{
					GameObject htt = jRes.LoadData_Equip<GameObject>(path);
					listenerDefault(htt);
				}
				else
				{
					GameObject htt = jRes.LoadData_Equip<GameObject>(path);
					listenerParts(htt);
				}
			}

		}	// 프리펩이 없는 애들은 한번에 처리..
		else
		{
			// An avatar without a prefab only updates tracking, hat coloring and visibility, and
			// adds nothing to the load counters.
			_currentAvatarIds[(int)characterAvatarParts - 1] = avatarId;
			if (characterAvatarParts == CharacterAvatarParts.Hat)
			{
				OnChangeParts(_characterData, CharacterPrefabParts.Helmet, avatar.avatarTable.hideOtherParts);
			}
			HideOtherParts();
		}

	}
    
    /// <summary>
    /// Instantiates an avatar prefab, rebinds every skinned mesh onto the skeleton, and files it
    /// under Helmet for a Hat, under Armor for a whole Dress and under MainWeapon for a DecoWeapon,
    /// then destroys the emptied instance. A null prefab does nothing.
    /// </summary>
    private void ProcessLoadAsset(CharacterAvatarParts characterAvatarParts, GameObject prefab)
    {
        GameObject _obj = null;
		if (prefab != null)
		{
			_obj = GameObject.Instantiate(prefab);
		}

        if (_obj != null)
        {
            List<SkinnedMeshRenderer> smrList = _obj.transform.GetComponentsInChildrenEx<SkinnedMeshRenderer>();
			for (int i = 0; i < smrList.Count; ++i)
            {
                ProcessBonedObject(_animRoot.transform, smrList[i], dictBones);
                switch (characterAvatarParts)
                {
                    case CharacterAvatarParts.Hat:
					_bodyRenderers[(int)CharacterPrefabParts.Helmet].Add(smrList[i]);
                        break;
                    case CharacterAvatarParts.Dress:
					_bodyRenderers[(int)CharacterPrefabParts.Armor].Add(smrList[i]);
                        break;
                    case CharacterAvatarParts.DecoWeapon:
					_bodyRenderers[(int)CharacterPrefabParts.MainWeapon].Add(smrList[i]);
                        break;
                }
            }
            Object.Destroy(_obj);
        }
	}
		
    // Actor중 아바타조각의 경우만 이 메서드를 카피해서 처리한다고 가정하고
    // Equip에 대한 Actor 코드에서는 처리하지 않음.
    private void ProcessLoadPartsAsset(CharacterAvatarParts characterAvatarParts, GameObject prefab)
    {
		// Instantiates a Wing or Tail prefab and hangs it on a named bone instead of skinning it;
		// lower parts are left to ProcessLoadAsset. A previous wing or tail is not destroyed here;
		// RefreshAvatarItemSet and ClearBodyRendererAt do that before a new one loads.
		if ((int)characterAvatarParts < (int)CharacterAvatarParts.Wing)
			return;

		if (prefab != null)
        {
            GameObject _obj = GameObject.Instantiate(prefab);
			
            if (_obj != null)
            {
				switch (characterAvatarParts)
                {
				case CharacterAvatarParts.Wing:
					_avatarWing = _obj;
					// The wing hangs from Bip01 Spine1 with zero local rotation; the ACADEMIC
					// group is scaled to 0.75 and placed at (-0.2, -0.2, 0), and every other class
					// sits at (0, -0.2, 0) at the prefab's own scale.
					_avatarWing.transform.SetParent(Game3DObject.FindChildByName("Bip01 Spine1", _animRoot.transform));
					_avatarWing.transform.localEulerAngles = Vector3.zero;
					switch (_characterData.classType)
					{
					case CharacterClassType.ACADEMIC:
					case CharacterClassType.TEMP_502:
					case CharacterClassType.TEMP_503:
					case CharacterClassType.ACADEMIC_ALL:
						_avatarWing.transform.localScale = Vector3.one * 0.75f;
						_avatarWing.transform.localPosition = new Vector3(-0.2f, -0.2f, 0f);
						break;
					default:
						_avatarWing.transform.localPosition = new Vector3(0f, -0.2f, 0f);
						break;
					}
                    break;
				case CharacterAvatarParts.Tail:
					_avatarTail = _obj;
					// The tail hangs from Bip01 Pelvis turned by Euler (0, 180, -90); its offset
					// is chosen per class group, and only the ACADEMIC group is also scaled to
					// 0.75.
					_avatarTail.transform.SetParent(Game3DObject.FindChildByName("Bip01 Pelvis", _animRoot.transform));
					Quaternion q = Quaternion.Euler(0f, 180f, -90f);
					_avatarTail.transform.localRotation = q;
					
					switch (_characterData.classType)
					{
					case CharacterClassType.WARRIOR_ALL:
					case CharacterClassType.WARRIOR:
					case CharacterClassType.BERSERKER:
					case CharacterClassType.MERCENARY:
						_avatarTail.transform.localPosition = new Vector3(-0.1f, -0.2f, 0f);
						break;
					case CharacterClassType.ARCHER_ALL:
					case CharacterClassType.ARCHER:
					case CharacterClassType.HUNTER:
					case CharacterClassType.SCOUT:
						_avatarTail.transform.localPosition = new Vector3(-0.1f, -0.15f, 0f);
						break;
					case CharacterClassType.CLERIC_ALL:
					case CharacterClassType.CLERIC:
					case CharacterClassType.PRIEST:
					case CharacterClassType.INQUISITOR:
						_avatarTail.transform.localPosition = new Vector3(-0.1f, -0.25f, 0f);
						break;
					case CharacterClassType.SORCERESS_ALL:
					case CharacterClassType.SORCERESS:
					case CharacterClassType.ELEMENTALIST:
					case CharacterClassType.CYPHER:
						_avatarTail.transform.localPosition = new Vector3(-0.1f, -0.15f, 0f);
						break;
					case CharacterClassType.ACADEMIC_ALL:
					case CharacterClassType.ACADEMIC:
					case CharacterClassType.TEMP_502:
					case CharacterClassType.TEMP_503:
						_avatarTail.transform.localScale = Vector3.one * 0.75f;
						_avatarTail.transform.localPosition = new Vector3(0.05f, -0.2f, 0f);
						break;
					case CharacterClassType.ASSASSIN_ALL:
					case CharacterClassType.ASSASSIN:
					case CharacterClassType.TEMP_602:
					case CharacterClassType.TEMP_603:
						_avatarTail.transform.localPosition = new Vector3(-0.1f, -0.2f, 0f);
						break;
					default:
						_avatarTail.transform.localPosition = new Vector3(-0.1f, -0.2f, 0f);
						break;
					}
					break;
				}
            }
		}
    }

	/// <summary>
	/// Async bundle loading is used only in the village, while no loading screen exists and the
	/// gacha window is not the current main window; everywhere else loads run synchronously, so the
	/// parts are in place when the calling method returns.
	/// </summary>
	private bool ShouldLoadAsync()
	{
		if (GameManager.instance.villageController != null)
		{
			if (UILoadingBase.Instance != null)
				return false;
			if (WindowManager.instance.GetCurrentMainWindowID() == E_MAIN_WINDOW_ID.MW_GACHA)
				return false;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Destroys the game object of every renderer in the slot, skipping entries Unity already
	/// reports as destroyed, then empties the list; it does the same as ClearBodyRendererAt for a
	/// prefab slot.
	/// </summary>
	private void ClearPrefabPartsBodyRendererAt(CharacterPrefabParts prefabParts)
	{
		for (int i = 0; i < _bodyRenderers[(int)prefabParts].Count; ++i)
		{
			if (_bodyRenderers[(int)prefabParts][i] != null)
				Object.Destroy(_bodyRenderers[(int)prefabParts][i].gameObject);
		}
		_bodyRenderers[(int)prefabParts].RemoveRange(0, _bodyRenderers[(int)prefabParts].Count);
	}

    /// <summary>
    /// Clears whatever an avatar part occupies: a Hat the Helmet slot, a Dress the four armor
    /// slots, a DecoWeapon both weapon slots, and a Wing or Tail its attached object. Equipment
    /// meshes in those slots are removed as well.
    /// </summary>
    void ClearBodyRendererAt(CharacterAvatarParts avatarParts)
	{
		switch (avatarParts)
		{
		case CharacterAvatarParts.Hat:
			ClearPrefabPartsBodyRendererAt(CharacterPrefabParts.Helmet);
			break;
		case CharacterAvatarParts.Dress:
			ClearPrefabPartsBodyRendererAt(CharacterPrefabParts.Armor);
			ClearPrefabPartsBodyRendererAt(CharacterPrefabParts.Pants);
			ClearPrefabPartsBodyRendererAt(CharacterPrefabParts.Gloves);
			ClearPrefabPartsBodyRendererAt(CharacterPrefabParts.Boots);
			break;
		case CharacterAvatarParts.DecoWeapon:
			ClearPrefabPartsBodyRendererAt(CharacterPrefabParts.MainWeapon);
			ClearPrefabPartsBodyRendererAt(CharacterPrefabParts.SubWeapon);
			break;
		case CharacterAvatarParts.Wing:
			Object.Destroy(_avatarWing);
			_avatarWing = null;
			break;
		case CharacterAvatarParts.Tail:
			Object.Destroy(_avatarTail);
			_avatarTail = null;
			break;
		}
	}
	/// <summary>
	/// 슬롯에서 렌더러 비우기
	/// </summary>
	void ClearBodyRendererAt(CharacterPrefabParts prefabSlot)
	{
		for (int i = 0; i < _bodyRenderers[(int)prefabSlot].Count; ++i)
		{
            if (_bodyRenderers[(int)prefabSlot][i] != null)
			    Object.Destroy(_bodyRenderers[(int)prefabSlot][i].gameObject);
		}
		_bodyRenderers[(int)prefabSlot].Clear();
		return;
	}

	/// <summary>
	/// CharacterData에서 셋팅된 외형을 이용하여, 해당 외형 데이터로 머리색상, 눈동자 색상 등을 변경한다.
	/// </summary>
	/// <param name="data"></param>
	public void OnChangeParts(CharacterData data, CharacterPrefabParts prefabSlot, string hideOtherParts)
	{
		// 변경된 외형에 따른 컬러 변화
		switch (prefabSlot)
		{
		// Helmet renderers take the hair colors unless hideOtherParts is exactly None, so callers
		// passing string.Empty always get the coloring. Slots other than these four are left
		// unchanged.
		case CharacterPrefabParts.Helmet:
			if (hideOtherParts != "None")
			{
				// 머리 카락종류 색깔 조정
				OnChangePartsHair(data, _bodyRenderers[(int)CharacterPrefabParts.Helmet]);
			}
			break;
		case CharacterPrefabParts.Hair:
			OnChangePartsHair(data, _bodyRenderers[(int)CharacterPrefabParts.Hair]);
			break;
		case CharacterPrefabParts.Face:
			OnChangePartsFace(data, _bodyRenderers[(int)CharacterPrefabParts.Face]);
			break;
		case CharacterPrefabParts.MainWeapon:
			OnChangePartsMainWeapon(data);
			break;
		}
	}

	/// <summary>
	/// Shader property ids shared by every instance and fetched on first use; 0 marks an id not yet
	/// fetched.
	/// </summary>
	private static int PROPERTYID_EYE_COLOR;
	private static int PROPERTYID_HAIR_COLOR1;
	private static int PROPERTYID_HAIR_COLOR2;
	private static int PROPERTYID_HAIR_COLOR3;
	private static int PROPERTYID_HAIR_SHININESS;
	private static int PROPERTYID_HAIR_INTENSITY;
	private static int PROPERTYID_EYESFORM;
	/// <summary>
	/// Keyword names are filled on first use; an empty string marks one as not yet set.
	/// </summary>
	private static string KEYWORD_EYESFORM = string.Empty;
	private static int PROPERTYID_MAKEUP;
	private static string KEYWORD_MAKEUP = string.Empty;
	/// <summary>
	/// Writes the character's three hair colors, shininess and specular intensity to every material
	/// of every renderer in the list. Reading materials gives each renderer its own material
	/// instances, so the change stays on this body. An empty list does nothing.
	/// </summary>
	private static void OnChangePartsHair(CharacterData data, List<SkinnedMeshRenderer> listSmr)
	{
		if (PROPERTYID_HAIR_COLOR1 == 0)
		{
			PROPERTYID_HAIR_COLOR1 = Shader.PropertyToID("_Color1");
		}
		if (PROPERTYID_HAIR_COLOR2 == 0)
		{
			PROPERTYID_HAIR_COLOR2 = Shader.PropertyToID("_Color2");
		}
		if (PROPERTYID_HAIR_COLOR3 == 0)
		{
			PROPERTYID_HAIR_COLOR3 = Shader.PropertyToID("_Color3");
		}
		if (PROPERTYID_HAIR_SHININESS == 0)
		{
			PROPERTYID_HAIR_SHININESS = Shader.PropertyToID("_Shininess");
			
		}
		if (PROPERTYID_HAIR_INTENSITY == 0)
		{
			PROPERTYID_HAIR_INTENSITY = Shader.PropertyToID("_SpecularIntensity");
		}
		for (int n = 0; n < listSmr.Count; ++n)
		{
			for (int i = 0; i < listSmr[n].materials.Length; ++i)
			{
				listSmr[n].materials[i].SetColor(PROPERTYID_HAIR_COLOR1, data.hairColor1);
				listSmr[n].materials[i].SetColor(PROPERTYID_HAIR_COLOR2, data.hairColor2);
				listSmr[n].materials[i].SetColor(PROPERTYID_HAIR_COLOR3, data.hairColor3);
				listSmr[n].materials[i].SetFloat(PROPERTYID_HAIR_SHININESS, data.hairShininess);
				listSmr[n].materials[i].SetFloat(PROPERTYID_HAIR_INTENSITY, data.hairIntensity);
			}
		}
	}
	/// <summary>
	/// Sets eye color plus the eye form and makeup textures on every material of the face
	/// renderers. A missing path leaves that texture null and turns TATOO1_ON or TATOO2_ON off; a
	/// loaded texture turns its keyword on.
	/// </summary>
	private static void OnChangePartsFace(CharacterData data, List<SkinnedMeshRenderer> listSmr)
	{
		if (PROPERTYID_EYE_COLOR == 0)
		{
			PROPERTYID_EYE_COLOR = Shader.PropertyToID("_EyeColor");
			
		}
		if (PROPERTYID_EYESFORM == 0)
		{
			PROPERTYID_EYESFORM = Shader.PropertyToID("_TatooTex1");
		}
		if (PROPERTYID_MAKEUP == 0)
		{
			PROPERTYID_MAKEUP = Shader.PropertyToID("_TatooTex2");
		}
		if (KEYWORD_EYESFORM == string.Empty)
		{
			KEYWORD_EYESFORM = "TATOO1_ON";
		}
		if (KEYWORD_MAKEUP == string.Empty)
		{
			KEYWORD_MAKEUP = "TATOO2_ON";
		}

		
		Texture texEyeForm = null;
		Texture texMakeup = null;
		// Each texture is loaded once per call through jRes's UI loader and shared by all face
		// materials.
		if (string.IsNullOrEmpty(data.eyesFormPath) == false)
		{
			texEyeForm = jRes.LoadData_UI<Texture>(data.eyesFormPath);
		}
		if (string.IsNullOrEmpty(data.makeupPath) == false)
		{
			texMakeup = jRes.LoadData_UI<Texture>(data.makeupPath);
		}
		for (int n = 0; n < listSmr.Count; ++n)
		{
			for (int i = 0; i < listSmr[n].materials.Length; ++i)
			{
				listSmr[n].materials[i].SetColor(PROPERTYID_EYE_COLOR, data.eyeColor);
				listSmr[n].materials[i].SetTexture(PROPERTYID_EYESFORM, texEyeForm);
				listSmr[n].materials[i].SetTexture(PROPERTYID_MAKEUP, texMakeup);
				if (texEyeForm == null)
				{
					listSmr[n].materials[i].DisableKeyword(KEYWORD_EYESFORM);
				}
				else
				{
					listSmr[n].materials[i].EnableKeyword(KEYWORD_EYESFORM);
				}
				if (texMakeup == null)
				{
					listSmr[n].materials[i].DisableKeyword(KEYWORD_MAKEUP);
				}
				else
				{
					listSmr[n].materials[i].EnableKeyword(KEYWORD_MAKEUP);
				}
			}
		}
	}
	//무기 등급에 따른 이펙트 프리팹 처리
	private int _prevGrade = 0;
	
	/// <summary>
	/// Effect object for the grade stored in _prevGrade, where a grade of 0 means no effect;
	/// OnChangePartsMainWeapon does no work while the grade is unchanged.
	/// </summary>
	private GameObject _mainWeaponGradeEffectObject;
	public GameObject mainWeaponGradeEffectObject
	{
		get
		{
			return _mainWeaponGradeEffectObject;
		}
	}
	/// <summary>
	/// One-shot switch: the next OnChangePartsMainWeapon treats the grade as 0, which removes the
	/// effect, and then clears this flag.
	/// </summary>
	public bool forceHideWeaponGradeEffectObject
	{ 
		get; 
		set; 
	}

	/// <summary>
	/// Keeps one grade effect on the body for the main weapon. When the weapon's grade equals the
	/// last applied grade nothing happens. Grade 0 removes the effect; otherwise the effect path
	/// and bone come from the grade-up table, looked up by equipRank and grade, and the grade
	/// effect table, looked up by effect id and class. A missing path or prefab removes the old
	/// effect and records the grade; a missing bone returns without recording it, so the next call
	/// tries again.
	/// </summary>
	private void OnChangePartsMainWeapon(CharacterData data)
	{
		if (_animRoot == null)
			return;
		
		int grade = 0;
		EquipData eq = null;
		if (data.nestSimulated)
		{
			eq = data.GetNestEquipItemByParts(CharacterEquipParts.MainWeapon);
		}
		else
		{
			eq = data.GetEquipItemData(CharacterEquipParts.MainWeapon);
		}
		if (eq != null)
			grade = eq.grade;


		if (forceHideWeaponGradeEffectObject)
		{
			grade = 0;
			forceHideWeaponGradeEffectObject = false;
		}

		if (_prevGrade == grade)
			return;
		if(grade == 0)
		{
			if(_mainWeaponGradeEffectObject != null)
			{
				Object.Destroy(_mainWeaponGradeEffectObject);
			}
		}
		else
		{
			string path = string.Empty;
			string boneName = string.Empty;

			// eq is not null here, since a null item leaves grade at 0.
			EquipGradeUpData egudd = TableManager.instance.GetTable<EquipGradeUpTable>().GetGradeUpData(eq.equipBaseTable.equipRank, grade);
			EquipGradeEffectData effectData;
			if (egudd != null)
			{
				effectData = TableManager.instance.GetTable<EquipGradeEffectTable>().GetGradeEffectData(egudd.effectId, _characterData.classType);
				if (effectData != null)
				{
					path = effectData.effectDataPath;
					boneName = effectData.boneName;
				}
			}

			if (path == string.Empty)
			{
                if (_mainWeaponGradeEffectObject != null)
                {
                    Object.Destroy(_mainWeaponGradeEffectObject);
                }
                _prevGrade = grade;
				return;
			}
			GameObject prefab = jRes.LoadData_FX<GameObject>(path);
            if (prefab == null)
            {
                if (_mainWeaponGradeEffectObject != null)
                {
                    Object.Destroy(_mainWeaponGradeEffectObject);
                }
                _prevGrade = grade;
                return;
            }
            Transform tfBone = Game3DObject.FindChildByName(boneName, _animRoot.transform);
			if (tfBone == null)
			{
				return;
			}

			// 3d power ui에서 특정 본 아래에 이펙트를 붙이는 코드 좀 치명적인데...
			Transform tfBase = _animRoot.transform;
			string subBone = boneName;
			Vector3 vecSub = Vector3.zero;
			GameObject goEffect = null;
			Transform tfBaseReplace;
			if (subBone != string.Empty)
			{
				tfBaseReplace = Game3DObject.FindChildByName(subBone, tfBase);
				if (tfBaseReplace == null)
				{
					goEffect = NGUITools.AddChild(CameraController.camera3d.m_EffectList.gameObject, prefab);
					if (goEffect == null)
						return;
					goEffect.transform.position = tfBase.position;
					vecSub = tfBase.TransformDirection(vecSub);
				}
				else
				{
					goEffect = NGUITools.AddChild(tfBaseReplace.gameObject, prefab);
					if (goEffect == null)
						return;
					vecSub = tfBaseReplace.TransformDirection(vecSub);
				}
			}
			
			Transform tfEffect = goEffect.transform;
			
			// The effect scales with the Animation root's x scale. Example: a root x scale of 1.5
			// and a prefab scale of (1, 1, 1) give (1.5, 1.5, 1.5); a prefab with an x scale of 0
			// or below takes the root's scale as is.
			float fScale = tfBase.localScale.x;
			vecSub *= fScale;
			Transform tfTarget = goEffect.transform;
			if (prefab.transform.localScale.x > 0)
			{
				tfTarget.localScale = prefab.transform.localScale * fScale;
			}
			else
			{
				tfTarget.localScale = tfBase.localScale;
			}
			tfTarget.position += vecSub;

			// The effect gets an ActorEffect component when the prefab has none, then plays with
			// the same scale factor.
			ActorEffect actorEffect = goEffect.GetComponent<ActorEffect>();
			if (actorEffect == null)
			{
				actorEffect = goEffect.AddComponent<ActorEffect>();
			}
			actorEffect.Play(1f, fScale);


            // The old effect is destroyed only after the new one exists, and the new object
            // becomes the tracked one.
            if (_mainWeaponGradeEffectObject != null)
            {
                Object.Destroy(_mainWeaponGradeEffectObject);
            }

			tfEffect.localRotation = Quaternion.identity;
			_mainWeaponGradeEffectObject = tfEffect.gameObject;
		}
		_prevGrade = grade;
	}
	// 스케일에 따라 유닛 이펙트가 보이지 않도록 함 (0.01f로 이벤트 캐릭터의 축소에 대응)
	public void UpdateMainWeaponGradeEffect()
	{
		if (_mainWeaponGradeEffectObject == null)
			return;
		var parentTransform = _mainWeaponGradeEffectObject.transform.parent;
		if (parentTransform == null)
			return;
		// Only the x axis is tested. Example: a parent x scale of 0.005 deactivates the effect,
		// and 1 activates it again.
		bool isCollapsed = parentTransform.localScale.x < 0.01f;
		_mainWeaponGradeEffectObject.SetActive(!isCollapsed);
	}

	/// <summary>
	/// Parallel lists: entry k asks to disable renderer _hidePrefabSlotIndex[k] of slot
	/// _hidePrefabSlot[k]. HideOtherParts2PrefabParts also appends hair entries to them directly.
	/// </summary>
	private List<int> _hidePrefabSlot = new List<int>();
	private List<int> _hidePrefabSlotIndex = new List<int>();
	/// <summary>
	/// Recomputes renderer visibility from CharacterData. Each shown avatar first marks the
	/// equipment slots it covers and may name a renderer to hide; then each uncovered equipment
	/// slot, using the class default when nothing is equipped, may name one too; the helmet is
	/// added when IsShowHelmet is false. All renderers are then enabled and the listed ones
	/// disabled, after which the hair rules choose which hair variant stays visible.
	/// </summary>
	void HideOtherParts()
	{
		_hidePrefabSlot.Clear();
		_hidePrefabSlotIndex.Clear();
		// 아바타 파츠가 다른 파츠를 숨기는 경우 
		// 아바타 파츠를 제외한 기본 파츠는 msh가 적용될 필요가 없기 때문에 활성화하지 않을 필요가 있다. 
		bool[] ignoreEquipSlot = new bool[(int)CharacterEquipParts.Max];
		for (int i = 0; i < (int)CharacterAvatarParts.Max; i++)
		{
			if (i == (int)CharacterAvatarParts.None)
				continue;
			AvatarData equip = null;
			if (_characterData.nestSimulated)
			{
				equip = _characterData.GetNestAvatarByParts((CharacterAvatarParts)i);
			}
			else
			{
				equip = _characterData.GetAvatarItemData((CharacterAvatarParts)i);
			}
			if (equip == null)
				continue;
			AvatarTable _avatarData = equip.avatarTable;
			if (_avatarData == null)
				continue;
			// 나는 뭘 숨기면 안돼요 그러므로 내가 숨김으로 인해서 다른 많은것이 영향을 받는것을 방지하기 위해서
			if (_currentAvatarShowFlags[(int)_avatarData.equipSlotType - 1] == 0)
				continue;
			// Marks the covered equipment slots, indexed by equipment part value as the loop
			// below reads them.
			MarkCoveredEquipSlots((CharacterAvatarParts)i, ignoreEquipSlot);
			if (_avatarData.hideOtherParts == "None")
				continue;
			CharacterPrefabParts prefabSlot = CharacterPrefabParts.Max;
			int prefabSlotIndex = -1;
			HideOtherParts2PrefabParts(_avatarData.hideOtherParts, ref prefabSlot, ref prefabSlotIndex, true);
			// Avatar entries are kept to one per slot; the equipment entries below are added
			// without that check.
			if (prefabSlot != CharacterPrefabParts.Max && prefabSlotIndex != -1 && _hidePrefabSlot.Contains((int)prefabSlot) == false)
			{
				_hidePrefabSlot.Add((int)prefabSlot);
				_hidePrefabSlotIndex.Add(prefabSlotIndex);
			}
		}
		// Equipment slots marked by a shown avatar are skipped entirely, so a covered item cannot
		// hide anything.
		for (int i = 0; i < (int)CharacterEquipParts.Max; i++)
		{
			if (i == (int)CharacterEquipParts.None || ignoreEquipSlot[i] == true)
				continue;
			EquipData equip = null;
			if (_characterData.nestSimulated)
			{
				equip = _characterData.GetNestEquipItemByParts((CharacterEquipParts)i);
			}
			else
			{
				equip = _characterData.GetEquipItemData((CharacterEquipParts)i);
			}
			EquipBaseTable _eqData = null;
			if (equip != null)
			{
				_eqData = equip.equipBaseTable;
			}
			else
			{
				// With nothing equipped, the class default item's table row is used, and it may
				// also hide parts.
				int equipmentId = GetDefaultPartsId(_characterData.classType, i);
				_eqData = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(equipmentId);
			}
			
			if (_eqData == null) continue;
			if (_eqData.hideOtherParts == "None") continue;

			CharacterPrefabParts prefabSlot = CharacterPrefabParts.Max;
			int prefabSlotIndex = -1;
			HideOtherParts2PrefabParts(_eqData.hideOtherParts, ref prefabSlot,ref prefabSlotIndex, false);			
			if (prefabSlot != CharacterPrefabParts.Max && prefabSlotIndex != -1)
			{
				_hidePrefabSlot.Add((int)prefabSlot);
				_hidePrefabSlotIndex.Add(prefabSlotIndex);
			}
		}
		// Only renderer 0 of the Helmet slot is disabled when the helmet should not show.
		if (IsShowHelmet() == false)
		{
			_hidePrefabSlot.Add((int)CharacterPrefabParts.Helmet);
			_hidePrefabSlotIndex.Add(0);
		}
		
		{
			// Everything is enabled first so a part hidden by an earlier call comes back once its
			// reason is gone.
			var bodyRenderersEnumerator = _bodyRenderers.GetEnumerator();
			while (bodyRenderersEnumerator.MoveNext())
			{
				for (int j = 0; j < bodyRenderersEnumerator.Current.Value.Count; j++)
				{
					if (bodyRenderersEnumerator.Current.Value[j] != null)
						bodyRenderersEnumerator.Current.Value[j].enabled = true;
				}
			}
		}
	
		
		for (int i = 0; i < _hidePrefabSlot.Count; ++i)
		{
			// Indexes past the end of the slot are skipped, which covers slots whose meshes have
			// not loaded yet.
			if (_bodyRenderers[_hidePrefabSlot[i]].Count > _hidePrefabSlotIndex[i])
			{
				_bodyRenderers[_hidePrefabSlot[i]][_hidePrefabSlotIndex[i]].enabled = false;
			}
		}
		// A temporary hair index overrides the other hair rules when the Hair slot has more than
		// one renderer, leaving only that index on. Example: _tempHairIndex 1 with three hair
		// renderers leaves only index 1 enabled.
		if (_tempHairIndex != -1)
		{
			if (_bodyRenderers[(int)CharacterPrefabParts.Hair] != null && _bodyRenderers[(int)CharacterPrefabParts.Hair].Count > 1)
			{
				for (int i = 0; i < _bodyRenderers[(int)CharacterPrefabParts.Hair].Count; i++)
				{
					_bodyRenderers[(int)CharacterPrefabParts.Hair][i].enabled = (_tempHairIndex == i ? true : false);
				}
			}
		}

		// If nothing hid any hair renderer, only the last one stays on. Example: three hair
		// renderers that are all enabled end with 0 and 1 disabled and 2 shown.
		if (_bodyRenderers[(int)CharacterPrefabParts.Hair] != null && _bodyRenderers[(int)CharacterPrefabParts.Hair].Count > 1)
		{
			bool isShowAll = true;
			for (int i = 0; i < _bodyRenderers[(int)CharacterPrefabParts.Hair].Count; i++)
			{
				if (_bodyRenderers[(int)CharacterPrefabParts.Hair][i].enabled == false)
				{
					isShowAll = false;
				}
			}
			if (isShowAll == true)
			{
				for (int i = 0; i < _bodyRenderers[(int)CharacterPrefabParts.Hair].Count-1; i++)
				{
					_bodyRenderers[(int)CharacterPrefabParts.Hair][i].enabled = false;
				}
			}
		}
			
	}
	/// <summary>
	/// Turns a hideOtherParts value into one slot and renderer index, or appends hair entries
	/// itself and returns Max and -1 so the caller adds nothing. Glove_L and Glove_R on an avatar
	/// are found by renderer name, first in Armor and then in Gloves, and give index -1 when no
	/// name matches; on equipment they are fixed Gloves indexes 1 and 0. Any other name is parsed
	/// as a CharacterPrefabParts member with index 0, and Enum.Parse throws for a name that is not
	/// one.
	/// </summary>
	private void HideOtherParts2PrefabParts(string hideOtherParts, ref CharacterPrefabParts prefabSlot,ref int prefabSlotIndex, bool isAvatar)
	{
		if (string.Equals(hideOtherParts, "Glove_L") == true)
		{
			if(isAvatar == true)
			{
				prefabSlot = CharacterPrefabParts.Armor;
				for(int i = 0; i < _bodyRenderers[(int)prefabSlot].Count; i++)
				{
					if(_bodyRenderers[(int)prefabSlot][i].name.Contains("Glove_L") == true)
					{
						prefabSlotIndex = i;
						return;
					}
				}
				prefabSlot = CharacterPrefabParts.Gloves;
				for(int i = 0; i < _bodyRenderers[(int)prefabSlot].Count; i++)
				{
					if(_bodyRenderers[(int)prefabSlot][i].name.Contains("Glove_L") == true)
					{
						prefabSlotIndex = i;
						return;
					}
				}
			}
			else
			{
				prefabSlot = CharacterPrefabParts.Gloves;
				prefabSlotIndex = 1;
			}
		}
		else if (string.Equals(hideOtherParts, "Glove_R") == true)
		{
			if (isAvatar == true)
			{
				prefabSlot = CharacterPrefabParts.Armor;
				for (int i = 0; i < _bodyRenderers[(int)prefabSlot].Count; i++)
				{
					if (_bodyRenderers[(int)prefabSlot][i].name.Contains("Glove_R") == true)
					{
						prefabSlotIndex = i;
						return;
					}
				}
				prefabSlot = CharacterPrefabParts.Gloves;
				for (int i = 0; i < _bodyRenderers[(int)prefabSlot].Count; i++)
				{
					if (_bodyRenderers[(int)prefabSlot][i].name.Contains("Glove_R") == true)
					{
						prefabSlotIndex = i;
						return;
					}
				}
			}
			else
			{
				prefabSlot = CharacterPrefabParts.Gloves;
				prefabSlotIndex = 0;
			}
		}
		else if (string.Equals(hideOtherParts, "Show_Hair_0") == true || IsShowHelmet() == false)
		{
			_hidePrefabSlot.Add((int)CharacterPrefabParts.Hair);
			_hidePrefabSlotIndex.Add(0);
			_hidePrefabSlot.Add((int)CharacterPrefabParts.Hair);
			_hidePrefabSlotIndex.Add(1);
			prefabSlot = CharacterPrefabParts.Max;
			prefabSlotIndex = -1;
		}
		else if (string.Equals(hideOtherParts, "Show_Hair_1") == true && IsShowHelmet() == true)
		{
			_hidePrefabSlot.Add((int)CharacterPrefabParts.Hair);
			_hidePrefabSlotIndex.Add(0);
			_hidePrefabSlot.Add((int)CharacterPrefabParts.Hair);
			_hidePrefabSlotIndex.Add(2);
			prefabSlot = CharacterPrefabParts.Max;
			prefabSlotIndex = -1;
		}
		else if (string.Equals(hideOtherParts, "Show_Hair_2") == true && IsShowHelmet() == true)
		{
			_hidePrefabSlot.Add((int)CharacterPrefabParts.Hair);
			_hidePrefabSlotIndex.Add(1);
			_hidePrefabSlot.Add((int)CharacterPrefabParts.Hair);
			_hidePrefabSlotIndex.Add(2);
			prefabSlot = CharacterPrefabParts.Max;
			prefabSlotIndex = -1;
		}
		else if (string.Equals(hideOtherParts, "None") == true)
		{
			prefabSlot = CharacterPrefabParts.Max;
			prefabSlotIndex = -1;
		}
		else
		{
            prefabSlot = (CharacterPrefabParts)System.Enum.Parse(typeof(CharacterPrefabParts), hideOtherParts);
			prefabSlotIndex = 0;
		}

	}
	/// <summary>
	/// 헬멧을 보여야하는 상황인지 확인하는 메서드
	/// </summary>
	private bool IsShowHelmet()
	{
		// Shown by default; a nonzero helmet show flag in the character data or
		// HideHelmetTemporary(true) hides it, and a temporary hair index forces it back on over
		// both. Example: a flag of 1 with _tempHairIndex 0 returns true.
		bool isShowHelmet = true;

		if (_characterData != null)
		{
			if (_characterData.nestSimulated)
			{
				if (_characterData.GetNestEquipShowFlag(CharacterEquipParts.Helmet) != 0)
				{
					// 헬멧을 아바타에 상하여 안보여야함
					isShowHelmet = false;
				}
			}
			else
			{
				if (_characterData.GetEquipShowFlag(CharacterEquipParts.Helmet) != 0)
				{
					// 헬멧을 아바타에 상하여 안보여야함
					isShowHelmet = false;
				}
			}
		}
		if (_hideHelmetTemporary == true)
		{
			isShowHelmet = false;
		}
		if (_tempHairIndex != -1)
		{
			isShowHelmet = true;
		}
		return isShowHelmet;
	}

	// 슬롯 타입  CharacterSlotType 를 장비 슬롯 타입인 CharacterEquipType 변환해주는 역할.
	private static CharacterEquipParts PrefabPartsType2EquipSlot(CharacterPrefabParts PrefabPartsType)
	{
		CharacterEquipParts returnEquipSlot = CharacterEquipParts.None;

		switch (PrefabPartsType)
		{
		case CharacterPrefabParts.Helmet:
			{
				returnEquipSlot = CharacterEquipParts.Helmet;
			}
			break;
		case CharacterPrefabParts.Armor:
			{
				returnEquipSlot = CharacterEquipParts.Armor;
			}
			break;
		case CharacterPrefabParts.Pants:
			{
				returnEquipSlot = CharacterEquipParts.Pants;
			}
			break;
		case CharacterPrefabParts.Boots:
			{
				returnEquipSlot = CharacterEquipParts.Boots;
			}
			break;
		case CharacterPrefabParts.Gloves:
			{
				returnEquipSlot = CharacterEquipParts.Glove;
			}
			break;
		case CharacterPrefabParts.MainWeapon:
			{
				returnEquipSlot = CharacterEquipParts.MainWeapon;
			}
			break;
		case CharacterPrefabParts.SubWeapon:
			{
				returnEquipSlot = CharacterEquipParts.SubWeapon;
			}
			break;
		default:
			{
				returnEquipSlot = CharacterEquipParts.None;
			}
			break;
		}

		return returnEquipSlot;
	}

	/// <summary>
	/// Maps an equipment slot to its body slot; accessories and any unlisted slot give Max, which
	/// callers read as no body slot.
	/// </summary>
	private static CharacterPrefabParts EquipSlotType2PrefabParts(CharacterEquipParts EquipSlotType)
	{
		CharacterPrefabParts returnPrefabSlot = CharacterPrefabParts.Max;
		switch (EquipSlotType)
		{
		case CharacterEquipParts.Helmet:
			returnPrefabSlot = CharacterPrefabParts.Helmet;
			break;
		case CharacterEquipParts.Armor:
			returnPrefabSlot = CharacterPrefabParts.Armor;
			break;
		case CharacterEquipParts.Pants:
			returnPrefabSlot = CharacterPrefabParts.Pants;
			break;
		case CharacterEquipParts.Boots:
			returnPrefabSlot = CharacterPrefabParts.Boots;
			break;
		case CharacterEquipParts.Glove:
			returnPrefabSlot = CharacterPrefabParts.Gloves;
			break;
		case CharacterEquipParts.MainWeapon:
			returnPrefabSlot = CharacterPrefabParts.MainWeapon;
			break;
		case CharacterEquipParts.SubWeapon:
			returnPrefabSlot = CharacterPrefabParts.SubWeapon;
			break;
		case CharacterEquipParts.Accessory:
		case CharacterEquipParts.Accessory2:
		default:
			returnPrefabSlot = CharacterPrefabParts.Max;
			break;
		}

		return returnPrefabSlot;
	}

	/// <summary>
	/// Hair renderer index forced on by SetTempHairIndex; -1 means no override.
	/// </summary>
	private int _tempHairIndex = -1;
	static Dictionary<string, int> bis;
	/// <summary>
	/// Picks the hair renderer a hideOtherParts value would leave visible: Show_Hair_0 gives 2,
	/// Show_Hair_1 gives 1, Show_Hair_2 gives 0, and an empty string clears the override to -1.
	/// Null and unknown strings leave the current value. Visibility is not refreshed here; the next
	/// HideOtherParts call applies the change.
	/// </summary>
	public void SetTempHairIndex(string hideOtherParts)
    {
		if(hideOtherParts!=null)
		{
			if(bis==null)
			{
				// Created once and shared by every instance.
				bis=new Dictionary<string, int>(4)
				{
					{ "Show_Hair_0", 0 },
					{ "Show_Hair_1", 1 },
					{ "Show_Hair_2", 2 },
					{ string.Empty, 3 }
				};
			}
			int result;
			if(bis.TryGetValue(hideOtherParts,out result))
			{
				switch (result)
				{
					case 0:
						_tempHairIndex = 2;
						break;
					case 1:
						_tempHairIndex = 1;
						break;
					case 2:
						_tempHairIndex = 0;
						break;
					case 3:
						_tempHairIndex = -1;
						break;
				}
			}
		}
	}
		

	#region ___Cached_Methods
	/// <summary>
	/// Adds tf and every descendant, inactive ones included, to dict by name. A name already
	/// present keeps its first transform, so with duplicate bone names the one met first wins.
	/// </summary>
	private static void CollectBones(Transform tf, Dictionary<string, Transform> dict)
	{
		string key = tf.name;
		if (dict.ContainsKey(key) == false)
		{
			dict.Add(key, tf);
		}
		Transform[] bones = tf.GetComponentsInChildren<Transform>(true);
		if (bones != null)
		{
			for (int i = 0; i < bones.Length; i++)
			{
				Transform bone = bones[i];
				key = bone.name;
				if (dict.ContainsKey(key) == false)
				{
					dict.Add(key, bone);
				}
			}
		}
	}

	// Actor 에 기본적으로 붙게될 SkinnedMeshRenderer 타입의 BODY(팔,다리,몸통,머리)를 하위에 붙입니다. (최적화 과정 추가)
	private static void ProcessBonedObject(Transform parent, SkinnedMeshRenderer sren, Dictionary<string, Transform> dictBones)
	{
		{
			// Replaces each bone of the loaded mesh with the skeleton transform of the same name,
			// building the lookup first if it is empty; a name the skeleton lacks leaves a null
			// bone. The root bone is swapped the same way, then the renderer is reparented under
			// parent, which moves it out of its prefab instance so that instance can be destroyed.
			Transform[] prefabBones = new Transform[sren.bones.Length];
			if (dictBones.Count == 0)
			{
				CollectBones(parent, dictBones);
			}

			// Linearly list all of the bones.
			Transform b = null;
			for (int ii = 0; ii < sren.bones.Length; ii++)
			{
				b = null;
				dictBones.TryGetValue(sren.bones[ii].name, out b);
				prefabBones[ii] = b;
			}

			sren.bones = prefabBones;

			b = null;
			dictBones.TryGetValue(sren.rootBone.name, out b);
			sren.rootBone = b;
		}

		{
            sren.transform.parent = parent;
		}
	}

    /// <summary>
    /// Lists the distinct prefab paths a character would load for its equipment and shown avatar
    /// parts. Equipment covered by an avatar is skipped, an empty slot uses the class default, and
    /// an item missing from the player data, global or neighbor, is built from its id alone. Hair
    /// and face prefabs are not included.
    /// </summary>
    public static List<string> GetPreloadPrefabList(CharacterData cdata, JsonNeighbor neighbor = null)
	{
		List<string> ret = new List<string>();
		for (int i = 0; i < (int)CharacterEquipParts.Max; i++)
		{
			if (i == (int)CharacterEquipParts.None)
				continue;
			if (cdata.ShouldHideEquipPartsByAvatarItem((CharacterEquipParts)i) == false)
			{
				int equipmentId = cdata.GetEquipItemID((CharacterEquipParts)i);
				if (equipmentId == 0)
				{
					equipmentId = GetDefaultPartsId(cdata.classType, i);
				}
				if (equipmentId != 0)
				{
					EquipData equip = null;
					if (neighbor == null)
					{
						equip = GameManager.instance.playerData.GetEquipData(equipmentId);
					}
					else
					{
						equip = neighbor.GetEquipData(equipmentId);
					}
						
					if (equip == null)
					{
						equip = new EquipData(equipmentId);
						equip.rarity = 1;
					}
					if ((equip != null) && (equip.equipBaseTable != null) && (string.IsNullOrEmpty(equip.equipBaseTable.item3dPrefabPath) == false))
					{
						string path = equip.equipBaseTable.item3dPrefabPath;
						if (ret.Contains(path) == false)
						{
							ret.Add(path);
						}
					}
				}
			}
		}

		for (int i = 0; i < (int)CharacterAvatarParts.Max; i++)
		{
			if (i == (int)CharacterAvatarParts.None)
				continue;
			// Avatar parts count only with a show flag of exactly 1, and their keys come from the
			// selected avatar set.
			if (cdata.GetAvatarShowFlag((CharacterAvatarParts)i) == 1)
			{
				AvatarItemSet avatarSet = cdata.GetSelectAvatarItemSet();
                if (avatarSet.partsList[i - 1] != AvatarKeyType.DefaultValue)
                {
                    AvatarData avatar = null;
                    if (neighbor == null)
                        avatar = GameManager.instance.playerData.GetAvatarData(avatarSet.partsList[i - 1]);
                    else
                        avatar = neighbor.GetAvatarData(avatarSet.partsList[i - 1]);
                    if (avatar != null && avatar.avatarTable != null && string.IsNullOrEmpty(avatar.avatarTable.item3dPrefabPath) == false)
                    {
                        string path = avatar.avatarTable.item3dPrefabPath;
                        if (ret.Contains(path) == false)
                        {
                            ret.Add(path);
                        }	
                    }
                }
            }
		}
		return ret;
	}

	/// <summary>
	/// Sets or clears the temporary helmet hide and reapplies visibility at once.
	/// </summary>
	public void HideHelmetTemporary(bool hideHelmet)
	{
		_hideHelmetTemporary = hideHelmet;
		HideOtherParts();
	}
	private bool _hideHelmetTemporary = false;
    /// <summary>
    /// Plays the index-th clip of the wing's Animation, counting in the order the component
    /// enumerates its states. It does nothing without a wing or an Animation, or when index is not
    /// below the clip count; a negative index matches no state and also does nothing.
    /// </summary>
    public void SwitchWingAnimation(int index)
    {
        if(_avatarWing == null)
        {
            return;
        }
        Animation _animationCompo = _avatarWing.GetComponent<Animation>();
        if (_animationCompo == null)
        {
            return;
        }
        if(index >= _animationCompo.GetClipCount())
        {
            return;
        }

        int num = _animationCompo.GetClipCount();

        string name = string.Empty;
        int i = 0;
        foreach (AnimationState state in _animationCompo)
        {
            if(i == index)
            {
                name = state.name;
                break;
            }
            i++;
        }
        if(name == string.Empty)
        {
            return;
        }
		_animationCompo.Stop();
		_animationCompo.Play(name);
	}

	#endregion

	#region 드레스룸용 
	/// <summary>
	/// Applies the same visibility rules as HideOtherParts, but avatars and equipment come from the
	/// ids tracked here and are read from the item tables, so dress-room previews never saved to
	/// CharacterData are honored.
	/// </summary>
	private void DressRoomHideOtherParts()
	{
		_hidePrefabSlot.Clear();
		_hidePrefabSlotIndex.Clear();
		// 아바타 파츠가 다른 파츠를 숨기는 경우 
		// 아바타 파츠를 제외한 기본 파츠는 msh가 적용될 필요가 없기 때문에 활성화하지 않을 필요가 있다. 
		bool[] ignoreEquipSlot = new bool[(int)CharacterEquipParts.Max];
		for (int i = 0; i < (int)CharacterAvatarParts.Max; i++)
		{
			if (i == (int)CharacterAvatarParts.None)
				continue;

			AvatarTable _avatarData = null;

			if (_currentAvatarIds[i - 1] == 0)
				continue;

			_avatarData = TableManager.instance.GetTable<ItemTableList>().GetAvatar(_currentAvatarIds[i - 1]);

			if (_avatarData == null)
				continue;
			// 나는 뭘 숨기면 안돼요 그러므로 내가 숨김으로 인해서 다른 많은것이 영향을 받는것을 방지하기 위해서
			if (_currentAvatarShowFlags[(int)_avatarData.equipSlotType - 1] == 0)
				continue;
			MarkCoveredEquipSlots((CharacterAvatarParts)i, ignoreEquipSlot);
			if (_avatarData.hideOtherParts == "None")
				continue;
			CharacterPrefabParts prefabSlot = CharacterPrefabParts.Max;
			int prefabSlotIndex = -1;
			HideOtherParts2PrefabParts(_avatarData.hideOtherParts, ref prefabSlot, ref prefabSlotIndex, true);
			if (prefabSlot != CharacterPrefabParts.Max && prefabSlotIndex != -1 && _hidePrefabSlot.Contains((int)prefabSlot) == false)
			{
				_hidePrefabSlot.Add((int)prefabSlot);
				_hidePrefabSlotIndex.Add(prefabSlotIndex);
			}
		}
		for (int i = 0; i < (int)CharacterEquipParts.Max; i++)
		{
			if (i == (int)CharacterEquipParts.None || ignoreEquipSlot[i] == true)
				continue;
			EquipBaseTable _eqData = null;
			// The tracked id wins, and 0 falls back to the class default rather than to the
			// character's equipped item.
			if (_currentEquipmentIds[i - 1] != 0)
			{
				_eqData = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(_currentEquipmentIds[i - 1]);
			}
			else
			{
				int equipmentId = GetDefaultPartsId(_characterData.classType, i);
				_eqData = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(equipmentId);
			}

			if (_eqData == null) continue;
			if (_eqData.hideOtherParts == "None") continue;

			CharacterPrefabParts prefabSlot = CharacterPrefabParts.Max;
			int prefabSlotIndex = -1;
			HideOtherParts2PrefabParts(_eqData.hideOtherParts, ref prefabSlot, ref prefabSlotIndex, false);
			if (prefabSlot != CharacterPrefabParts.Max && prefabSlotIndex != -1)
			{
				_hidePrefabSlot.Add((int)prefabSlot);
				_hidePrefabSlotIndex.Add(prefabSlotIndex);
			}
		}
		if (IsShowHelmet() == false)
		{
			_hidePrefabSlot.Add((int)CharacterPrefabParts.Helmet);
			_hidePrefabSlotIndex.Add(0);
		}

		{
			var bodyRenderersEnumerator = _bodyRenderers.GetEnumerator();
			while (bodyRenderersEnumerator.MoveNext())
			{
				for (int j = 0; j < bodyRenderersEnumerator.Current.Value.Count; j++)
				{
					if (bodyRenderersEnumerator.Current.Value[j] != null)
						bodyRenderersEnumerator.Current.Value[j].enabled = true;
				}
			}
		}

		for (int i = 0; i < _hidePrefabSlot.Count; ++i)
		{
			if (_bodyRenderers[_hidePrefabSlot[i]].Count > _hidePrefabSlotIndex[i])
			{
				_bodyRenderers[_hidePrefabSlot[i]][_hidePrefabSlotIndex[i]].enabled = false;
			}
		}
		if (_tempHairIndex != -1)
		{
			if (_bodyRenderers[(int)CharacterPrefabParts.Hair] != null && _bodyRenderers[(int)CharacterPrefabParts.Hair].Count > 1)
			{
				for (int i = 0; i < _bodyRenderers[(int)CharacterPrefabParts.Hair].Count; i++)
				{
					_bodyRenderers[(int)CharacterPrefabParts.Hair][i].enabled = (_tempHairIndex == i ? true : false);
				}
			}
		}

		if (_bodyRenderers[(int)CharacterPrefabParts.Hair] != null && _bodyRenderers[(int)CharacterPrefabParts.Hair].Count > 1)
		{
			bool isShowAll = true;
			for (int i = 0; i < _bodyRenderers[(int)CharacterPrefabParts.Hair].Count; i++)
			{
				if (_bodyRenderers[(int)CharacterPrefabParts.Hair][i].enabled == false)
				{
					isShowAll = false;
				}
			}
			if (isShowAll == true)
			{
				for (int i = 0; i < _bodyRenderers[(int)CharacterPrefabParts.Hair].Count - 1; i++)
				{
					_bodyRenderers[(int)CharacterPrefabParts.Hair][i].enabled = false;
				}
			}
		}

	}

	//해당하는 아바타 내의나 입혀진 해당 아이템이 현재 캐릭터에 적용되어 있는지 체크
	public bool IsShowItem(int itemID, bool isEquip)
	{

		// Equipment counts as shown only when no avatar covers its slot and its id is tracked in
		// some equipment slot; an avatar counts only with a nonzero show flag and its id tracked
		// in its own part.
		if (isEquip)
		{
			EquipBaseTable temp = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(itemID);

			if (IsShowAvatarItem(temp.equipSlotType))
				return false;

			for (int i = 0; i < _currentEquipmentIds.Count; i++)
			{
				if (_currentEquipmentIds[i] == itemID)
					return true;
			}
		}
		else
		{
			AvatarTable temp = TableManager.instance.GetTable<ItemTableList>().GetAvatar(itemID);

			if (_currentAvatarShowFlags[(int)temp.equipSlotType - 1] == 0)
				return false;

			if (_currentAvatarIds[(int)temp.equipSlotType - 1] == itemID)
				return true;
		}

		return false;
	}

	/// <summary>
	/// Dress-room version of EquipPartsChange: loads the tracked id for one part, or the class
	/// default when that is 0, without avatar checks. Its listener calls DressRoomHideOtherParts,
	/// so visibility follows the tracked ids.
	/// </summary>
	private void LoadDressEquipParts(CharacterEquipParts characterEquipParts)
	{
		int id = _currentEquipmentIds[(int)characterEquipParts - 1];

		if (id == 0)
		{
			id = GetDefaultPartsId(_characterData.classType, (int)characterEquipParts);
		}

		if (id == 0)
			return;
		EquipBaseTable _eqData = TableManager.instance.GetTable<ItemTableList>().GetEquipBase(id);


		

		CharacterPrefabParts prefabSlot = EquipSlotType2PrefabParts(characterEquipParts);

		if (prefabSlot < CharacterPrefabParts.Max)
		{
			ClearBodyRendererAt(prefabSlot);
		}

		ABDownloader.LoadAssetCompleteListener<GameObject> listener = new ABDownloader.LoadAssetCompleteListener<GameObject>((GameObject prefab) =>
		{
			if (prefabSlot < CharacterPrefabParts.Max)
			{
				ClearBodyRendererAt(prefabSlot);
			}
			GameObject _obj = null;
			if (prefab != null)
			{
				_obj = GameObject.Instantiate(prefab);

			}

			if (_obj != null)
			{
				List<SkinnedMeshRenderer> smrList = GameUtility.GetComponentsInChildrenEx<SkinnedMeshRenderer>(_obj.transform);
				for (int i = 0; i < smrList.Count; ++i)
				{
					ProcessBonedObject(_animRoot.transform, smrList[i], dictBones);
					_bodyRenderers[(int)prefabSlot].Add(smrList[i]);
				}
				Object.Destroy(_obj);
			}
			_currentEquipmentIds[(int)characterEquipParts - 1] = id;
			OnChangeParts(_characterData, prefabSlot, _eqData.hideOtherParts);
			DressRoomHideOtherParts();
			_complateLoadCount++;
		});

		if (string.IsNullOrEmpty(_eqData.item3dPrefabPath) == false)
		{
			string path = _eqData.item3dPrefabPath;
			_checkLoadCount += 1;

			if (GameManager.instance.useBundleEquip == true)
			{
				if (ShouldLoadAsync() == true)
				{
					ABDownloader.Instance.LoadAssetAsync<GameObject>(path, listener);
				}
				else
				{
					GameObject htt = jRes.LoadData_Equip<GameObject>(path);
					listener(htt);
				}
			}
			else
			{
				GameObject htt = jRes.LoadData_Equip<GameObject>(path);
				listener(htt);
			}
		}   // 프리펩이 없는 애들은 한번에 처리..
		else
		{
			_currentEquipmentIds[(int)characterEquipParts - 1] = id;
			OnChangeParts(_characterData, prefabSlot, _eqData.hideOtherParts);
			DressRoomHideOtherParts();
		}
	}

	/// <summary>
	/// Previews equipping or removing one item in the dress room, with the item built from its id
	/// alone. If a shown avatar covers the slot, that avatar is dropped from tracking; for a Dress,
	/// the other three armor slots are reloaded, which also clears the dress meshes held in the
	/// Armor slot. Example: Dress shown and Pants equipped makes Armor, Glove and Boots reload,
	/// then Pants loads last. Removing an item reverts the slot to the character's equipped item
	/// or, failing that, the class default.
	/// </summary>
	public void DressRoomEquipPartsChange(int equipmentId, bool isEquip)
	{
		if (equipmentId == 0)
			return;

		EquipData equip = new EquipData(equipmentId);
		equip.rarity = 1;

		if (equip.equipBaseTable == null)
		{
			GLog.Debug.LogError("EquipBaseTable is NULL [" + equipmentId + "]");
			return;
		}
		CharacterEquipParts equipSlotType = equip.equipBaseTable.equipSlotType;
		if (equipSlotType <= CharacterEquipParts.SubWeapon)
		{
			if (IsShowAvatarItem(equipSlotType) == true)
			{
				switch(equipSlotType)
				{
				case CharacterEquipParts.Helmet:
					_currentAvatarShowFlags[(int)CharacterAvatarParts.Hat - 1] = 0;
					_currentAvatarIds[(int)CharacterAvatarParts.Hat - 1] = 0;						
					break;
				case CharacterEquipParts.Armor:
				case CharacterEquipParts.Pants:
				case CharacterEquipParts.Glove:
				case CharacterEquipParts.Boots:
					// Whether the Dress was shown decides if the three other slots need reloading;
					// the slot being equipped is loaded at the end either way.
					bool _dress = (_currentAvatarShowFlags[(int)CharacterAvatarParts.Dress - 1] == 1);
					_currentAvatarShowFlags[(int)CharacterAvatarParts.Dress - 1] = 0;
					_currentAvatarIds[(int)CharacterAvatarParts.Dress - 1] = 0;

					if (_dress)
					{
						if (equip.equipBaseTable.equipSlotType == CharacterEquipParts.Armor)
						{
							LoadDressEquipParts(CharacterEquipParts.Pants);
							LoadDressEquipParts(CharacterEquipParts.Glove);
							LoadDressEquipParts(CharacterEquipParts.Boots);
						}
						else if (equip.equipBaseTable.equipSlotType == CharacterEquipParts.Pants)
						{
							LoadDressEquipParts(CharacterEquipParts.Armor);
							LoadDressEquipParts(CharacterEquipParts.Glove);
							LoadDressEquipParts(CharacterEquipParts.Boots);
						}
						else if (equip.equipBaseTable.equipSlotType == CharacterEquipParts.Glove)
						{
							LoadDressEquipParts(CharacterEquipParts.Armor);
							LoadDressEquipParts(CharacterEquipParts.Pants);
							LoadDressEquipParts(CharacterEquipParts.Boots);
						}
						else if (equip.equipBaseTable.equipSlotType == CharacterEquipParts.Boots)
						{
							LoadDressEquipParts(CharacterEquipParts.Armor);
							LoadDressEquipParts(CharacterEquipParts.Pants);
							LoadDressEquipParts(CharacterEquipParts.Glove);
						}
					}
					break;
				case CharacterEquipParts.MainWeapon:
				case CharacterEquipParts.SubWeapon:
					_currentAvatarShowFlags[(int)CharacterAvatarParts.DecoWeapon - 1] = 0;
					_currentAvatarIds[(int)CharacterAvatarParts.DecoWeapon - 1] = 0;					
					break;
				}		
			}
		}

		if (isEquip)
		{
			_currentEquipmentIds[(int)equip.equipBaseTable.equipSlotType - 1] = equipmentId;
		}
		else
		{
			equipmentId = _characterData.GetEquipItemID(equip.equipBaseTable.equipSlotType);
			if (equipmentId == 0)
			{
				equipmentId = GetDefaultPartsId(_characterData.classType, (int)equip.equipBaseTable.equipSlotType);
			}
			_currentEquipmentIds[(int)equip.equipBaseTable.equipSlotType - 1] = equipmentId;
		}

		LoadDressEquipParts(equip.equipBaseTable.equipSlotType);
	}

	/// <summary>
	/// Previews putting on or taking off one avatar part in the dress room. Putting on sets the
	/// flag to 1 and zeroes the tracked ids of the equipment the part covers, then clears the
	/// covered slots and loads the avatar. Taking off clears it and reloads the covered equipment;
	/// when the avatar was put on here, those ids are 0, so each slot then shows the class default.
	/// Example: removing a Hat put on here loads GetDefaultPartsId for Helmet.
	/// </summary>
	public void DressRoomAvatarPartsChange(int avatarId, bool isEquip)
	{
		if (avatarId == 0)
			return;

		AvatarTable avatarTable = TableManager.instance.GetTable<ItemTableList>().GetAvatar(avatarId);

		CharacterAvatarParts characterAvatarParts = avatarTable.equipSlotType;
			
		if (isEquip)
		{
			_currentAvatarShowFlags[(int)characterAvatarParts - 1] = 1;
			_currentAvatarIds[(int)characterAvatarParts - 1] = avatarId;

			switch(characterAvatarParts)
			{
				case CharacterAvatarParts.Hat :
					 _currentEquipmentIds[(int)CharacterEquipParts.Helmet - 1] = 0;
					break;
				case CharacterAvatarParts.Dress :
					 _currentEquipmentIds[(int)CharacterEquipParts.Armor - 1] = 0;
					 _currentEquipmentIds[(int)CharacterEquipParts.Pants - 1] = 0;
					 _currentEquipmentIds[(int)CharacterEquipParts.Glove - 1] = 0;
					 _currentEquipmentIds[(int)CharacterEquipParts.Boots - 1] = 0;
					break;
				case CharacterAvatarParts.DecoWeapon :
					 _currentEquipmentIds[(int)CharacterEquipParts.MainWeapon - 1] = 0;
					 _currentEquipmentIds[(int)CharacterEquipParts.SubWeapon - 1] = 0;
					break;
			}
		}
		else
		{
            _currentAvatarShowFlags[(int)characterAvatarParts - 1] = 0;
            _currentAvatarIds[(int)characterAvatarParts - 1] = 0;

			// Clearing first removes the avatar's meshes, which live in the covered equipment
			// slots, before the equipment reloads.
			ClearBodyRendererAt(characterAvatarParts);

			switch(characterAvatarParts)
			{
				case CharacterAvatarParts.Hat :
					LoadDressEquipParts(CharacterEquipParts.Helmet);
					break;
				case CharacterAvatarParts.Dress :
					{
						LoadDressEquipParts(CharacterEquipParts.Armor);
						LoadDressEquipParts(CharacterEquipParts.Pants);
						LoadDressEquipParts(CharacterEquipParts.Glove);
						LoadDressEquipParts(CharacterEquipParts.Boots);
					}
					
					break;
				case CharacterAvatarParts.DecoWeapon :
					 LoadDressEquipParts(CharacterEquipParts.MainWeapon);
					 LoadDressEquipParts(CharacterEquipParts.SubWeapon);
					break;
			}
			return;
		}
        // Covered slots, or the previous wing or tail, are cleared before the new avatar loads.
        ClearBodyRendererAt(characterAvatarParts);

        GameObject _obj = null;

		ABDownloader.LoadAssetCompleteListener<GameObject> listenerDefault =
            new ABDownloader.LoadAssetCompleteListener<GameObject>((GameObject prefab) =>
                {
					if ((int)characterAvatarParts < (int)CharacterAvatarParts.Wing)
					{
						ProcessLoadAsset(characterAvatarParts, prefab);
						_currentAvatarIds[(int)characterAvatarParts - 1] = avatarId;
						if (characterAvatarParts == CharacterAvatarParts.Hat)
						{
							OnChangeParts(_characterData, CharacterPrefabParts.Helmet, avatarTable.hideOtherParts);
						}
						DressRoomHideOtherParts();
                        _complateLoadCount++;
					}
                });

		ABDownloader.LoadAssetCompleteListener<GameObject> listenerParts =
			new ABDownloader.LoadAssetCompleteListener<GameObject>((GameObject prefab) =>
			{
				ProcessLoadPartsAsset(characterAvatarParts, prefab);
                _complateLoadCount++;
			});


		if (string.IsNullOrEmpty(avatarTable.item3dPrefabPath) == false)
		{
			_checkLoadCount += 1;

			string path = avatarTable.item3dPrefabPath;
			if (GameManager.instance.useBundleEquip == true)
			{
				if (ShouldLoadAsync() == true)
				{
					if ((int)characterAvatarParts < (int)CharacterAvatarParts.Wing)
					{
						ABDownloader.Instance.LoadAssetAsync<GameObject>(path, listenerDefault);
					}
					else
					{
						ABDownloader.Instance.LoadAssetAsync<GameObject>(path, listenerParts);
					}

				}
				else
				{
					if ((int)characterAvatarParts < (int)CharacterAvatarParts.Wing)
					{
						GameObject htt = jRes.LoadData_Equip<GameObject>(path);
						listenerDefault(htt);
					}
					else
					{
						GameObject htt = jRes.LoadData_Equip<GameObject>(path);
						listenerParts(htt);
					}
				}
			}
			else
			{
				if ((int)characterAvatarParts < (int)CharacterAvatarParts.Wing)
				{
					GameObject htt = jRes.LoadData_Equip<GameObject>(path);
					listenerDefault(htt);
				}
				else
				{
					GameObject htt = jRes.LoadData_Equip<GameObject>(path);
					listenerParts(htt);
				}
			}

		}   // 프리펩이 없는 애들은 한번에 처리..
		else
		{
			_currentAvatarIds[(int)characterAvatarParts - 1] = avatarId;
			if (characterAvatarParts == CharacterAvatarParts.Hat)
			{
				OnChangeParts(_characterData, CharacterPrefabParts.Helmet, avatarTable.hideOtherParts);
			}
			DressRoomHideOtherParts();
		}
	}


	#endregion
}
