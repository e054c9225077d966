/*
 * Loads three tab-separated tables, from Resources or from the asset-bundle downloader, and parses
 * them into an icon-info list and two dictionaries keyed by the ID column. Both load paths parse
 * the info table first, then the data table, and then the tutorial reward table only if that asset
 * exists. The parsers append to the existing collections and never clear them. The tutorial reward
 * table reuses the data-table parser, which stores its rows as TutorialRewardDataInfo objects in a
 * separate dictionary.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System;

/// <summary>
/// 업적 테이블
/// </summary>
public class AchievementTable : Table
{
    private const string INFO_TABLE_FILE_NAME = "Xmls/Tables/AchievementInfoTable";             // 테이블 이름
    private const string DATA_TABLE_FILE_NAME = "Xmls/Tables/AchievementDataTable";             // 테이블 이름
    private const string TUTORIAL_REWARD_TABLE_FILE_NAME = "Xmls/Tables/TutorialRewardTable";   // 테이블 이름

    /// <summary>
    /// Rows are kept in file order and searched linearly by GetAchievementIconInfo.
    /// </summary>
    private List<AchievementIconInfo> _achievementInfoList = new List<AchievementIconInfo>();       // 업적 UI 정보 리스트
    private Dictionary<int, AchievementDataInfo> _achievementDataList = new Dictionary<int, AchievementDataInfo>();       // 업적&이벤트 미션 목록 데이터(Key : AchievementID)
    private Dictionary<int, AchievementDataInfo> _tutorialRewardList = new Dictionary<int, AchievementDataInfo>();       // 튜토리얼 미션 보상 데이터(Key : TutorialID)

    public Dictionary<int, AchievementDataInfo> achievementDataList
    {
        get { return _achievementDataList; }
    }

    public Dictionary<int, AchievementDataInfo> tutorialRewardList
    {
        get { return _tutorialRewardList; }
    }

    /// <summary>
    /// UI에 보여질 업적카테고리 및 그룹 정보
    /// </summary>
    public AchievementIconInfo GetAchievementIconInfo(AchievementGroupType achievementGroupType, int groupId)
    {
        // Returns the first row whose category and group ID both match. If several rows share that
        // pair, later ones are never returned; if none match, the result is null.
        for (int i = 0; i < _achievementInfoList.Count; i++)
        {
            if (_achievementInfoList[i].achievementGroupType == achievementGroupType && _achievementInfoList[i].groupId == groupId)
            {
                return _achievementInfoList[i];
            }
        }

        return null;
    }

    /// <summary>
    /// 업적, 이벤트 미션 정보 조회
    /// </summary>
    public AchievementDataInfo GetAchievementData(int achievementId)
    {
        // An unknown ID gives null rather than a KeyNotFoundException, so callers must null-check.
        if (_achievementDataList.ContainsKey(achievementId) == true)
        {
            return _achievementDataList[achievementId];
        }

        return null;
    }

    /// <summary>
    /// 튜토리얼 보상 정보 조회
    /// </summary>
    public AchievementDataInfo GetTutorialRewardData(int achievementId)
    {
        // The keys here come from the AchievementID column of the tutorial reward table, because
        // that table goes through the same parser as the achievement data.
        if (_tutorialRewardList.ContainsKey(achievementId) == true)
        {
            return _tutorialRewardList[achievementId];
        }

        return null;
    }

    public override void LoadTable()
    {
        // Synchronous counterpart of LoadTableAsync, with the same parse order.
        TextAsset taInfo = Resources.Load(INFO_TABLE_FILE_NAME) as TextAsset;
        TextAsset taData = Resources.Load(DATA_TABLE_FILE_NAME) as TextAsset;

        ParseAchievementInfoTable(taInfo);
        ParseAchievementDataTable(taData);

        TextAsset taTuto = Resources.Load(TUTORIAL_REWARD_TABLE_FILE_NAME) as TextAsset;
        // Only the tutorial reward table is optional; when Resources.Load finds no TextAsset, the
        // tutorial dictionary stays as it is.
        if (taTuto != null)
        {
            ParseTutorialRewardTable(taTuto);
        }
    }

    public override IEnumerator LoadTableAsync()
    {
        // The bundle flag selects the downloader over Resources; both branches produce the same
        // collections.
        if (GameManager.instance.useBundleData == true)
        {
            var operationInfo = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(INFO_TABLE_FILE_NAME, false);
            // Each yield waits for its request to finish before the next one starts, so the three
            // loads run one after another.
            yield return operationInfo;

            var operationData = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(DATA_TABLE_FILE_NAME, false);
            yield return operationData;

            // Parsing starts only once both assets are loaded, and keeps the info-then-data order
            // of LoadTable.
            ParseAchievementInfoTable(operationInfo.GetAsset<TextAsset>());
            ParseAchievementDataTable(operationData.GetAsset<TextAsset>());

            // 튜토 보상
            var operationTuto = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(TUTORIAL_REWARD_TABLE_FILE_NAME, false);
            yield return operationTuto;
            // The loaded asset is checked, so a missing asset leaves the tutorial rewards empty.
            if (operationTuto.GetAsset<TextAsset>() != null)
            {
                ParseTutorialRewardTable(operationTuto.GetAsset<TextAsset>());
            }
        }
        else
        {
            // Uses the same sequence as the bundle branch, through Resources.LoadAsync.
            ResourceRequest asyncInfo = Resources.LoadAsync(INFO_TABLE_FILE_NAME);
            yield return asyncInfo;

            ResourceRequest asyncData = Resources.LoadAsync(DATA_TABLE_FILE_NAME);
            yield return asyncData;

            ParseAchievementInfoTable(asyncInfo.asset as TextAsset);
            ParseAchievementDataTable(asyncData.asset as TextAsset);

            // 튜토 보상
            ResourceRequest asyncTuto = Resources.LoadAsync(TUTORIAL_REWARD_TABLE_FILE_NAME);
            yield return asyncTuto;
            // The loaded asset is checked, so a missing resource leaves the tutorial rewards empty.
            if (asyncTuto.asset is TextAsset)
            {
                ParseTutorialRewardTable(asyncTuto.asset as TextAsset);
            }
        }
    }

    /// <summary>
    /// 업적 UI 테이블 파싱
    /// </summary>
    /// <param name="taInfo"></param>
    public void ParseAchievementInfoTable(TextAsset taInfo)
    {
        ByteReader br = new ByteReader(taInfo);
        string info = br.ReadLine();
        StringBuilder sb = new StringBuilder(info);
        // The first line acts as a header, and the table ends at a row whose first cell is that
        // header plus " END". For example, a header of "T" stops the loop at a row starting with
        // "T END". That row is not parsed.
        sb.Append(" END");

        string line = string.Empty;
        var columnIndex = TableManager.instance.GetDataColumnIndices<AchievementInfoTableManifest>("AchievementInfoTable");
        // The do-while reads at least one row after the header. The loop ends either at the
        // terminator row or when the reader has nothing left.
        do
        {
            line = br.ReadLine();
            string[] words = line.Split('\t');
            if (string.Compare(words[0], sb.ToString()) == 0)
            {
                break;
            }

            AchievementIconInfo info_ = new AchievementIconInfo();
            // Enum names are matched case-insensitively. An unknown name, or a non-numeric value
            // passed to int.Parse, throws and aborts the rest of the load.
            info_.achievementGroupType = (AchievementGroupType)(System.Enum.Parse(typeof(AchievementGroupType), words[AchievementInfoTableManifest.Category], true));
            info_.contentsType = (ContentsTraceType)(System.Enum.Parse(typeof(ContentsTraceType), words[AchievementInfoTableManifest.ContentsType], true));
            info_.groupId = int.Parse(words[AchievementInfoTableManifest.GroupID]);
            info_.achievementNameId = words[AchievementInfoTableManifest.AchievementNameID];
            info_.achievementDescId = words[AchievementInfoTableManifest.AchievementDescID];
            info_.iconName = words[AchievementInfoTableManifest.IconName];
            info_.termsFooterDescId = words[AchievementInfoTableManifest.TermsFooterDescID];

            _achievementInfoList.Add(info_);
        } while (br.canRead);
    }

    /// <summary>
    /// 업적 데이터 테이블 파싱
    /// </summary>
    /// <param name="taData"></param>
    public void ParseAchievementDataTable(TextAsset taData, bool isTutorialReward = false)
    {
        // Uses the same header-plus-" END" terminator and the same loop exit as the info table
        // parser.
        ByteReader br = new ByteReader(taData);
        string data = br.ReadLine();
        StringBuilder sb = new StringBuilder(data);
        sb.Append(" END");

        string line = string.Empty;
        var columnIndex = TableManager.instance.GetDataColumnIndices<AchievementDataTableManifest>("AchievementDataTable");
        do
        {
            line = br.ReadLine();
            string[] words = line.Split('\t');
            if (string.Compare(words[0], sb.ToString()) == 0)
            {
                break;
            }

            int achievementId = int.Parse(words[AchievementDataTableManifest.AchievementID]);
            AchievementDataInfo info = null;
            
            // The flag only chooses the runtime type and the target dictionary. The columns read
            // are identical for both tables.
            if(isTutorialReward == true)
            {
                info = new TutorialRewardDataInfo();                
            }
            else
            {
                info = new AchievementDataInfo();
            }

            info.achievementGroupType = (AchievementGroupType)(System.Enum.Parse(typeof(AchievementGroupType), words[AchievementDataTableManifest.Category], true));
            info.groupId = int.Parse(words[AchievementDataTableManifest.GroupID]);
            info.grade = int.Parse(words[AchievementDataTableManifest.Grade]);
            info.termsStringId = words[AchievementDataTableManifest.TermsType];
            info.termsType = DailyMissionType.None;
            // Enum.IsDefined checks the exact, case-sensitive name, so an unrecognised terms
            // string leaves termsType as None instead of throwing. The raw text stays in
            // termsStringId.
            if (Enum.IsDefined(typeof(DailyMissionType), info.termsStringId) == true)
            {
                info.termsType = (DailyMissionType)(int)(System.Enum.Parse(typeof(DailyMissionType), info.termsStringId, true));
            }
            info.termsValue = int.Parse(words[AchievementDataTableManifest.TermsValue]);
            info.rewardType = (DailyMissionRewardType)(System.Enum.Parse(typeof(DailyMissionRewardType), words[AchievementDataTableManifest.RewardType], true));
            info.rewardId = int.Parse(words[AchievementDataTableManifest.RewardID]);
            info.rewardCount = int.Parse(words[AchievementDataTableManifest.RewardCount]);
            info.rewardStatus = words[AchievementDataTableManifest.RewardStatus];

            // Dictionary.Add throws on a repeated ID. A table with duplicate IDs, or a second load
            // into the same instance, therefore fails at that row.
            if (isTutorialReward == true)
            {
                _tutorialRewardList.Add(achievementId, info);
            }
            else
            {
                _achievementDataList.Add(achievementId, info);
            }
        } while (br.canRead);
    }

    public void ParseTutorialRewardTable(TextAsset trData)
    {
        // Sends the rows into _tutorialRewardList instead of _achievementDataList, typed as
        // TutorialRewardDataInfo.
        ParseAchievementDataTable(trData, true);
    }
}
