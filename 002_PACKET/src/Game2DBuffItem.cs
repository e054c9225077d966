/*
 * Shows one buff or debuff icon on its up or down frame and removes itself when its lifetime ends.
 * RefreshBuffInfo looks up and caches the child widgets, sets the icon, resets alpha and stores
 * the timing. Update blinks the icon during its last five seconds. On expiry it flags the quest
 * HUD to refresh its icons, then destroys the object. A press forwards the stored actor to that
 * HUD.
 */
using UnityEngine;

public class Game2DBuffItem : MonoBehaviour
{

    private Actor actor;

    private UISprite FrameUpIconSprite;
    private UISprite FrameDownIconSprite;
    private UISprite FrameUpSprite;
    private UISprite FrameDownSprite;

    private GameObject FrameUpObject;
    private GameObject FrameDownObject;

    private float mInitTime;
    private float mLifeTime;

    /// <summary>
    /// Each child is found by path only once and cached in its field.
    /// </summary>
    void InitControl()
    {
        if (FrameUpIconSprite == null)
            FrameUpIconSprite = transform.Find("Frame_Up/Icon_Buff").GetComponent<UISprite>();

        if (FrameDownIconSprite == null)
            FrameDownIconSprite = transform.Find("Frame_Down/Icon_Buff").GetComponent<UISprite>();


        if (FrameUpSprite == null)
            FrameUpSprite = transform.Find("Frame_Up").GetComponent<UISprite>();

        if (FrameDownSprite == null)
            FrameDownSprite = transform.Find("Frame_Down").GetComponent<UISprite>();


        if (FrameUpObject == null)
            FrameUpObject = transform.Find("Frame_Up").gameObject;

        if (FrameDownObject == null)
            FrameDownObject = transform.Find("Frame_Down").gameObject;
    }

    public void RefreshBuffInfo(Actor actor, string spriteName, bool buff, float initTime, float lifeTime)
    {
        InitControl();

        this.actor = actor;

        // buff true shows Frame_Up; false shows Frame_Down.
        FrameUpObject.SetActive(buff);
        FrameDownObject.SetActive(!buff);

        FrameUpIconSprite.spriteName = FrameDownIconSprite.spriteName = spriteName;
        FrameUpIconSprite.alpha = FrameDownIconSprite.alpha = FrameUpSprite.alpha = FrameDownSprite.alpha = 1f;

        // initTime is compared with Time.time, so it must be on that clock; a lifeTime of -1 means
        // no expiry.
        mInitTime = initTime;
        mLifeTime = lifeTime;
    }

    // Update is called once per frame
    void Update()
    {
        //무한 하면 주기적으로 호출 해줘야 한다.
        if (mLifeTime == -1)
            return;

        //라이프 타임 체크
        float controlTime = mInitTime + mLifeTime - Time.time;
        if (controlTime < 0)
        {
            if (MissionClearQuestHud.instance != null)
                MissionClearQuestHud.instance.refreshBuffIcon = true;

            Destroy(gameObject);
        }
        else
        {
            //만료 시간 점멸 하기
            if (controlTime < 5.0f)
            {
                // Example: controlTime 4.75 gives PingPong 0.25 and alpha 0.5; at 4.5 alpha is 0,
                // and at 4.0 it is 1, so it blinks once a second.
                float value = (1f - Mathf.PingPong(controlTime, 0.5f) * 2f);
                FrameUpIconSprite.alpha = FrameDownIconSprite.alpha = FrameUpSprite.alpha = FrameDownSprite.alpha = value;
            }
        }     
    }

    /// <summary>
    /// NGUI sends this on press and on release.
    /// </summary>
    void OnPress(bool isPress)
    {
        if (MissionClearQuestHud.instance != null)
            MissionClearQuestHud.instance.OnPressBuffIcon(actor, isPress);
    }
}
