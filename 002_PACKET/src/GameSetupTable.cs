using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GLog;
//--------------------------------
// 게임 전체 설정
// 하드 코딩을 지양하고 설정값으로 이동
//--------------------------------
public class GameSetupTable : Table
{
	/// <summary>
	/// Resource path without extension; the same key serves both Resources.Load and the bundle
	/// loader, so it must match the packaged asset name.
	/// </summary>
	private const string TABLE_FILE_NAME = "Xmls/Tables/GameSetupTable";

	public GameSetupTable()
	{
	}

	public float SuperArmor_Rim_R { get; set; }
	public float SuperArmor_Rim_G { get; set; }
	public float SuperArmor_Rim_B { get; set; }
	public float SuperArmor_Intensity { get; set; }
	public float SuperArmor_LifeTime { get; set; }

	public float StaminaRegenDelay { get; set; }
	public int MaxCharacterEquipItemSet { get; set; }	//고유 장비가 착용가능한 수 (캐릭터최대레벨에 비례)
	public int MaxCharacterAvatarItemSet { get; set; }	//고유 외형이 착용가능한 수 (캐릭터최대레벨에 비례)

	public int MaxComradeCount { get; set; }	//무장이 최대로 장착가능한 무장의 수

	public float Comrade_AtkPercent { get; set; }	//무장 장착에 따른 무장의 공격력 상승량(장착개수에 비례하고, 전투력에 압력을 가한다)
	public float Comrade_DefPercent { get; set; }	//무장 장착에 따른 무장의 방어력 상승량(장착개수에 비례하고, 전투력에 압력을 가한다)
	public float Comrade_StaminaSpendReduce { get; set; }	//무장 장착에 따른 무장의 행동력 소비 감소량(장착개수에 비례해서, 개당 3% 감소효과)

	public float SuperArmorDistRate { get; set; }
	public float SuperArmorHeightRate { get; set; }

	// Tip Table 설정
	// L_BackP1;R_BackP1 장비
	// Dummy002 캐릭터 머리
	public string CapBone { get; set; }	// 투구 부착 위치

	// Dummy_Weapon
	public string MainWeaponBone { get; set; }	// 무기 부착 위치

	// DummyL_WeaponP; DummyR_WeaponP
	public string WarriorSubWeaponBone { get; set; }	// 무사계열 보조무기 부착 위치

	// CI_DummyL_WeaponP; Dummy_WeaponR; CH_Dummy_WeaponP
	public string ClericSubWeaponBone { get; set; }  // 클레릭 보조무기 부착 위치

    // Dummy_BackP2
    public string SorceressSubWeaponBone { get; set; }  // 소서러 보조무기 부착 위치
	//=====================================
	// SP Unit
	//=====================================
	public int      SPUnitSize { get; set; }
	public float    PerSec_SpRegen { get; set; }
	public float    SPUnitFeverTime { get; set; }

	//=====================================
	// 콤보값 체크 리스트
	//=====================================
	public int ComboCheckCount { get; set; }
	public List<int> ComboCheckList { get; set; }

	//=========================================
	// 몬스터 AI 설정
	//=========================================
	public float    CONTROLLER_RETURN_SPEED { get; set; }	//입력이 끝나고 몬스터의 방향을 컨트롤러 방향으로 수정해주는 속도
	public float 	HOLDING_TIME_FOR_ONEHAND_ATTACK_BUTTON { get; set; } //한손 공격의 버튼을 누르고 있는 시간이 이 설정값을 초과하면 버튼에 동시에 입력된 이벤트로 판단하고 공격을 취소한다.
	public float 	HOLDING_TIME_FOR_SPECIAL_BUTTON { get; set; } //약공,강공 중 (강공 버튼 interval이겹치는 문제 수정위함,강공보튼 인터벌이 겹쳐서 호출될경우 이벤트가 씹히는문제 해결)
	//=========================================
	// AI SET
	//=========================================
	public float 	AI_RESUME_TIME { get; set; }	//몬스터 AI Action이 적용되지 않는 시간

	//=========================================
	// 마지막 적을 쓰러뜨렸을 때 연출
	//=========================================
	public float LAST_KILL_TIMESCALE { get; set; }	//마지막 적을 쓰러뜨렸을 때 게임 시간
	public float LAST_KILL_TIMESCALE_DELAY { get; set; }	//마지막 적이 쓰러진 후 TimeScale지연 조정
	public float LAST_KILL_EVENT_ANIMATION_DELAY { get; set; }	//게임 재생한 후 마지막 적이 쓰러지기 까지 애니메이션 딜레이 시간 ( = Event 시점 )
	public ActionKind LAST_KILL_ACTION_TYPE { get; set; }	//마지막 적을 쓰러뜨렸을 때 몬스터의 Action
	public bool CORE_PLAY_SKIP { get; set; }	//연출 재생 스킵

	//=========================================
	// Homing 설정
	//=========================================
	public ActionKind HOMING_ACTION_TYPE { get; set; }	//호밍을 진행할 때 몬스터의 Action
	/// <summary>
	/// Parse does not check this limit against HOMING_ACTION_TYPE; the table must respect it.
	/// </summary>
	public float HOMING_DURATION { get; set; }			//호밍에 걸리는 시간 단 HOMING_ACTION_TYPE에 설정된 값의 1/2 시간보다 길어질 수 없다.

	//=========================================
	// Homing 연출
	//=========================================
	public float PORTRAIT_CAMERA_DIS_NORMAL { get; set; }	//전투스쿼드 초상화 연출 시간(일반기)
	public float PORTRAIT_CAMERA_DIS_SPECIAL { get; set; }	//전투스쿼드 초상화 연출 시간(강공)
	public float Squad_Battle_Sound { get; set; }	//전투15명 초상화 사운드 재생 타임

	//=========================================
	// 기타
	//=========================================
	public int MAX_TOTAL_ATK_POINT { get; set; }	//전체 스킬 레벨업 공격력 Limit

	//=========================================
	// 채널 분배
	//=========================================
	public int NESTCHANNEL_DISTRIBUTE_COUNT { get; set; }	// 분배 채널 수

	//=========================================
	// Table Load
	//=========================================
	public override void LoadTable()
	{
		TextAsset ta = Resources.Load( TABLE_FILE_NAME ) as TextAsset;

		Parse( ta );
	}

	/// <summary>
	/// Coroutine: Parse runs only after the yielded load completes, so properties keep prior values
	/// until then.
	/// </summary>
	public override IEnumerator LoadTableAsync()
	{
		if( GameManager.instance.useBundleData == true )
		{
			AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>( TABLE_FILE_NAME , false );
			yield return operation;		
			Parse( operation.GetAsset<TextAsset>() );
		}
		else
		{
			ResourceRequest async = Resources.LoadAsync( TABLE_FILE_NAME );
			yield return async;
			Parse( async.asset as TextAsset );
		}
	}

	/// <summary>
	/// Format is one "key&lt;TAB&gt;value" per line, CRLF line ends. A missing required key throws
	/// KeyNotFoundException, a duplicate key throws ArgumentException, and a malformed number
	/// throws FormatException, leaving earlier fields set and later ones unchanged. A null asset
	/// leaves every property unchanged.
	/// </summary>
	void Parse( TextAsset ta )
	{
		if( ta != null )
		{
			Dictionary< string, string > dicData = new Dictionary<string, string>();

			// Splitting only on "\r\n" means a file saved with bare LF becomes one line, so every
			// key after the first lookup fails.
			string[] lines = ta.text.Split( new string[] { "\r\n" }, System.StringSplitOptions.None );

			foreach( string line in lines )
			{
				// Blank lines, including the empty string after a trailing CRLF, are skipped so
				// they do not reach vals[1].
				if( string.IsNullOrEmpty( line ) == false )
				{ 
					// Text after a second tab is ignored; a line with no tab throws
					// IndexOutOfRangeException at vals[1].
					string[] vals = line.Split( '\t' );

					dicData.Add( vals[0], vals[1] );
				}
			}

			// float.Parse and int.Parse use the current culture, so on a device whose decimal
			// separator is a comma "0.5" may fail or read differently.
			SuperArmor_Rim_R = float.Parse( dicData["SuperArmor_Rim_R"], System.Globalization.CultureInfo.InvariantCulture );
			SuperArmor_Rim_G = float.Parse( dicData["SuperArmor_Rim_G"], System.Globalization.CultureInfo.InvariantCulture );
			SuperArmor_Rim_B = float.Parse( dicData["SuperArmor_Rim_B"], System.Globalization.CultureInfo.InvariantCulture );
			SuperArmor_Intensity = float.Parse( dicData["SuperArmor_Intensity"], System.Globalization.CultureInfo.InvariantCulture );
			SuperArmor_LifeTime = float.Parse( dicData["SuperArmor_LifeTime"], System.Globalization.CultureInfo.InvariantCulture );
			StaminaRegenDelay = float.Parse( dicData["StaminaRegenDelay"], System.Globalization.CultureInfo.InvariantCulture );
			MaxCharacterEquipItemSet = int.Parse( dicData["MaxCharacterEquipItemSet"] );
			MaxCharacterAvatarItemSet = int.Parse( dicData["MaxCharacterAvatarItemSet"] );
			MaxComradeCount = int.Parse( dicData["MaxComradeCount"] );
            
            Comrade_AtkPercent = float.Parse( dicData["Comrade_AtkPercent"], System.Globalization.CultureInfo.InvariantCulture );
            Comrade_DefPercent = float.Parse( dicData["Comrade_DefPercent"], System.Globalization.CultureInfo.InvariantCulture );

            // 무장 행동력 소비 감소 : 테이블에 값이 있을 때만 적용
            if( dicData.ContainsKey("Comrade_StaminaSpendReduce") == true )
            {
                // Optional key: when absent the property keeps its previous value, which is 0 on a
                // fresh instance.
                Comrade_StaminaSpendReduce = float.Parse( dicData["Comrade_StaminaSpendReduce"], System.Globalization.CultureInfo.InvariantCulture );
            }
			
			SuperArmorDistRate = float.Parse( dicData["SuperArmorDistRate"], System.Globalization.CultureInfo.InvariantCulture );
			SuperArmorHeightRate = float.Parse( dicData["SuperArmorHeightRate"], System.Globalization.CultureInfo.InvariantCulture );

			CapBone = dicData["CapBone"];
			MainWeaponBone = dicData["MainWeaponBone"];
			WarriorSubWeaponBone = dicData["WarriorSubWeaponBone"];
			ClericSubWeaponBone = dicData["ClericSubWeaponBone"];
			SorceressSubWeaponBone = dicData["SorceressSubWeaponBone"];
			SPUnitSize = int.Parse( dicData["SPUnitSize"] );
			PerSec_SpRegen = float.Parse( dicData["PerSec_SpRegen"], System.Globalization.CultureInfo.InvariantCulture );
			SPUnitFeverTime = float.Parse( dicData["SPUnitFeverTime"], System.Globalization.CultureInfo.InvariantCulture );
			ComboCheckCount = int.Parse( dicData["ComboCheckCount"] );
			// ComboCheckCount is read separately and not compared with the list length.
			ComboCheckList = dicData["ComboCheckList"].ToIntList();

			CONTROLLER_RETURN_SPEED = float.Parse( dicData["CONTROLLER_RETURN_SPEED"], System.Globalization.CultureInfo.InvariantCulture );
			HOLDING_TIME_FOR_ONEHAND_ATTACK_BUTTON = float.Parse( dicData["HOLDING_TIME_FOR_ONEHAND_ATTACK_BUTTON"], System.Globalization.CultureInfo.InvariantCulture );
			HOLDING_TIME_FOR_SPECIAL_BUTTON = float.Parse( dicData["HOLDING_TIME_FOR_SPECIAL_BUTTON"], System.Globalization.CultureInfo.InvariantCulture );
			AI_RESUME_TIME = float.Parse( dicData["AI_RESUME_TIME"], System.Globalization.CultureInfo.InvariantCulture );
			LAST_KILL_TIMESCALE = float.Parse( dicData["LAST_KILL_TIMESCALE"], System.Globalization.CultureInfo.InvariantCulture );
			LAST_KILL_TIMESCALE_DELAY = float.Parse( dicData["LAST_KILL_TIMESCALE_DELAY"], System.Globalization.CultureInfo.InvariantCulture );
			LAST_KILL_EVENT_ANIMATION_DELAY = float.Parse( dicData["LAST_KILL_EVENT_ANIMATION_DELAY"], System.Globalization.CultureInfo.InvariantCulture );
			// Enum names are case-sensitive; a numeric string is also accepted even if it matches
			// no defined ActionKind.
			LAST_KILL_ACTION_TYPE = (ActionKind)System.Enum.Parse( typeof(ActionKind) , dicData["LAST_KILL_ACTION_TYPE"] );
			// bool.Parse accepts only "True"/"False" in any case, not "1" or "0".
			CORE_PLAY_SKIP = bool.Parse( dicData["CORE_PLAY_SKIP"] );
			HOMING_ACTION_TYPE = (ActionKind)System.Enum.Parse( typeof(ActionKind) , dicData["HOMING_ACTION_TYPE"] );
			HOMING_DURATION = float.Parse( dicData["HOMING_DURATION"], System.Globalization.CultureInfo.InvariantCulture );
			PORTRAIT_CAMERA_DIS_NORMAL = float.Parse( dicData["PORTRAIT_CAMERA_DIS_NORMAL"], System.Globalization.CultureInfo.InvariantCulture );
			PORTRAIT_CAMERA_DIS_SPECIAL = float.Parse( dicData["PORTRAIT_CAMERA_DIS_SPECIAL"], System.Globalization.CultureInfo.InvariantCulture );
			Squad_Battle_Sound = float.Parse( dicData["Squad_Battle_Sound"], System.Globalization.CultureInfo.InvariantCulture );
			NESTCHANNEL_DISTRIBUTE_COUNT = int.Parse( dicData["NESTCHANNEL_DISTRIBUTE_COUNT"] );
			MAX_TOTAL_ATK_POINT = int.Parse( dicData["MAX_TOTAL_ATK_POINT"] );
		}
	}
}
