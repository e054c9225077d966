/*
 * Shows one log entry: RefreshInfo stores the position, sprite, name key and text key, and Start
 * applies them once the item is live. Start resolves the text key through String2Table, turns
 * escaped "\n" into real newlines and replaces #LeaderName with the leader character's name.
 * Position 3 is the centre box, which only uses the text label and balloon; other positions also
 * set the name label and the portrait.
 */
using UnityEngine;

public class ScenarioLogWindow_Item : MonoBehaviour
{
    // UILabel - text
    private UISprite portraitSprite;
    private UILabel nameLabel;
    private UILabel textLabel;
    private UISprite textBalloonSprite;

    private int _pos;
    private string _imageName;
    private string _nameStringKey;
    private string _text;

    //-----------------------

    void InitControl(bool center)
    {
        if (textLabel == null)
        {
            textLabel = transform.Find("Label_Text").GetComponent<UILabel>();
        }

        if (textBalloonSprite == null)
        {
            textBalloonSprite = transform.Find("TextBalloon").GetComponent<UISprite>();
        }

        if (center)
            return;

        if (portraitSprite == null)
        {
            portraitSprite = transform.Find("Portrait").GetComponent<UISprite>();
        }

        if (nameLabel == null)
        {
            nameLabel = transform.Find("Label_Name").GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// Only stores the values; it must run before Start, which is when they are shown.
    /// </summary>
    public void RefreshInfo(int pos, string imageName, string NameStringKey, string text)
    {
        _pos = pos;
        _imageName = imageName;
        _nameStringKey = NameStringKey;
        _text = text;
    }

    public void Start()
    {
        int pos = _pos;
        string imageName = _imageName;
        string NameStringKey = _nameStringKey;
        string text = _text;
        bool textData = (pos == 3);

        // For the centre box, the portrait and name label are not looked up and stay null.
        InitControl(textData);

        var strMsg = TableManager.instance.GetTable<String2Table>().GetScenarioStringData(text);
        strMsg = strMsg.Replace("\\n", "\n");
        strMsg = strMsg.Replace("#LeaderName", GameManager.instance.playerData.GetLeaderCharacter().name);

        textLabel.text = strMsg;

        // Name and portrait are set only for side boxes that have a sprite name.
        if (!textData && string.IsNullOrEmpty(imageName) == false)
        {
            nameLabel.SetTextByLocalizedString(NameStringKey);
            portraitSprite.spriteName = imageName;
        }

    }
}
