/*
 * Maps server error messages to UI string keys, and classifies certain messages as needing a
 * return to login or as an account block. Table rows supply the message-to-key pairs, while the
 * classification lists are fixed in code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ErrorCodeTable : Table
{
    private const string TABLE_FILE_NAME = "Xmls/Tables/ErrorCodeTable";

    public Dictionary<string, string> errorCodeList = new Dictionary<string, string>();

    /// <summary>
    /// Null, empty and unlisted messages all fall back to the key "GameUI_Common_CodeError".
    /// </summary>
    public string GetErrorCodeUIStringKey(string errorMessage)
    {
        if (!string.IsNullOrEmpty(errorMessage))
        {
            if(errorCodeList.ContainsKey(errorMessage))
                return errorCodeList[errorMessage];
        }

        return "GameUI_Common_CodeError";
    }

    /// <summary>
    /// Matching is exact and case-sensitive against a fixed set of messages about missing or
    /// insufficient items, equipment, avatars or stones. Any other message, including null, returns
    /// false.
    /// </summary>
    public bool IsGotoLogin(string errorMessage)
    {
        switch (errorMessage)
        {
            case "no avatar in inventory":
            case "not enough avatar in inventory":
            case "lack of avatars":
            case "no item in inventory":
            case "no item":
            case "no equipment in inventory":
            case "no equipment":
            case "no equipments":
            case "equipments not exist":
            case "no material item":
            case "no stone items":
            case "avatars not exist":
            case "not enough item in inventory":
            case "not enough item":
            case "not enough items":
            case "item count error":
            case "no stone":
                return true;
        }

        return false;
    }

    /// <summary>
    /// Only the exact message "account_blocked" returns true.
    /// </summary>
    public bool IsAccountBlock(string errorMessage)
    {
        switch (errorMessage)
        {
            case "account_blocked":
                return true;
        }

        return false;
    }

    public override void LoadTable()
    {
        TextAsset ta = Resources.Load(TABLE_FILE_NAME) as TextAsset;
        Parse(ta);
    }

    /// <summary>
    /// The source is chosen by GameManager.instance.useBundleData. Rows go into errorCodeList,
    /// which is public and can also be read or changed directly.
    /// </summary>
    public override IEnumerator LoadTableAsync()
    {
        if (GameManager.instance.useBundleData)
        {
            AssetBundleLoadAssetOperation operation = ABDownloader.Instance.LoadDataAssetAsync<TextAsset>(TABLE_FILE_NAME, false);

            yield return operation;

            Parse(operation.GetAsset<TextAsset>());
        }
        else
        {
            ResourceRequest async = Resources.LoadAsync(TABLE_FILE_NAME);

            yield return async;

            TextAsset ta = async.asset as TextAsset;

            Parse(ta);
        }
    }

    public void Parse(TextAsset ta)
    {
        ByteReader reader = new ByteReader(ta);

        string firstLineStr = reader.ReadLine();

        System.Text.StringBuilder endStr = new System.Text.StringBuilder(firstLineStr);
        endStr.Append(" END");

        string line = string.Empty;
        int index = 0;

        // Each row's first field is the error message and the second is the UI string key. The
        // first occurrence of a message wins, and later duplicates do not change the stored value.
        do
        {
            line = reader.ReadLine();

            string[] lines = line.Split('\t');

            index = 0;

            if (string.Compare(lines[index], endStr.ToString()) == 0)
                break;

            string key = lines[index++]; //ErrorCode
            string value = lines[index++];

            string errorUIKey;
            if (!errorCodeList.TryGetValue(key, out errorUIKey))
            {
                errorCodeList.Add(key, value);
            }
            else
            {
                errorUIKey = value;
            }
        }
        while (reader.canRead);
    }
}
