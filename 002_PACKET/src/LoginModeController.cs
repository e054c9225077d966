/*
 * Runs the login scene. The Start coroutine loads setup data and the M4_Login scene if needed,
 * then finds the NGUI widgets by hierarchy path and wires their buttons. It picks one of two
 * layouts from the platform auth type. Button handlers send requests through MetaNetworkManager,
 * and each response handler sends the next request: create player or update nickname, then load
 * player. The class also runs a blocked-account popup that opens an inquiry view, and an email
 * migration flow that swaps in the returned device account ID and logs in again. Handlers use the
 * widget fields that Start fills in, so they rely on Start having reached those assignments.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class LoginModeController : BaseModeController
{
	/// <summary>
	/// The two intro script names are registered in Start as scripts EventManager should not save;
	/// INITIAL_TUTORIAL_NAME is pushed by CreateInitialTutorial.
	/// </summary>
	public const string INTRO_TUTORIAL_NAME = "New_TutorialDefaultCombat";
    public const string INTRO_TUTORIAL_SKIP_NAME = "New_TutorialDefaultCombatSkip";
    public const string INITIAL_TUTORIAL_NAME = "Tutorial";
    
	/// <summary>
	/// Filled in by Start through path lookups; the click handlers below read them without null
	/// checks.
	/// </summary>
	private UIInput _inputId;
	private UIInput _inputPassword;
	private GameObject _popupLogin;
	private GameObject _popupMakeAccountName;
	private UIInput _inputAccountName;
	private UIButton _loginButton;
	private GameObject _loginRootObj;

    /// <summary>
    /// The migration popup is assigned in every case, but its Close/OK buttons and both input
    /// fields are wired only in the AUTH_GALNOVO branch of Start.
    /// </summary>
    private GameObject m_MigrationObject = null;
    private UIInput m_InputMigrationEmail = null;
    private UIInput m_InputMigrationPassword = null;
    /// <summary>
    /// Copied from the inputs when the confirm popup is accepted, and cleared once the migration
    /// request has been sent.
    /// </summary>
    private string m_migrationEmail;
    private string m_migrationPassword;

    /// <summary>
    /// Setup is done in the Start coroutine instead.
    /// </summary>
    protected override void Awake()
	{
    }
	
	/// <summary>
	/// Unity runs an IEnumerator Start as a coroutine, so each yield below spreads setup across
	/// frames and async loads.
	/// </summary>
	private IEnumerator Start()
    {		
		// 타이틀 -> 로그인 씬 넘어가기 전에 로딩
		// 로그인 -> 다른 씬으로 넘어가기 전에 로딩
		if(GameManager.instance.initGameMode == GameManager.GameMode.LOGIN)
		{
			// Only when the game started in LOGIN mode: add GameSetupTable, then wait half a
			// second before continuing.
			TableManager.instance.AddTable<GameSetupTable>();
			yield return new WaitForSeconds(0.5f);
		}

		if (UILoadingBase.Instance != null)
		{
			UILoadingBase.Instance.RemoveLoadingScene();
		}

	    // Done on every entry into this scene, before any tutorial can be chosen in
	    // EndPacketSequence.
	    EventManager.Instance.AddDontSaveScriptName(INTRO_TUTORIAL_NAME);
		EventManager.Instance.AddDontSaveScriptName(INTRO_TUTORIAL_SKIP_NAME);

		if(GameManager.instance.useBundleUi == true)
		{
			yield return ABDownloader.Instance.LoadBundleAsync("ui_background.unity3d", false);
		}

		// Loads the scene only if it is not already active; the asset bundle is used when
		// useBundleMap is on and the bundle contains the level, otherwise the built-in scene is
		// used.
		if (SceneManager.GetActiveScene().name != "M4_Login")
		{
			if (GameManager.instance.useBundleMap && ABDownloader.Instance.IsLevelExistInAssetBundle("M4_Login"))
            {
				yield return ABDownloader.Instance.LoadLevelAsync("M4_Login");
            }
			else
            {
				yield return SceneManager.LoadSceneAsync("M4_Login");
            }
        }

		// Runs after the scene load so that the lookups below can find the scene's objects.
		LetterBox.instance.Refresh();
		Overlay.instance.ActivateLoadingIndicator(false /* not loading indicator */, string.Empty);
		
		RotationManager.Instance.SetUIRootPropertiesLandscape(GameObject.Find("Screen2D").GetComponent<UIRoot>());
		
		// These lookups use absolute paths; a renamed or moved object makes Find return null, and
		// the GetComponent call then throws.
		UITexture bgTexture = GameObject.Find("Screen2D/Login/Background").GetComponent<UITexture>();
        StaticFunction.SetBackgroundSizeFullHeight(bgTexture);
	
        SoundManager.instance.PlayBGMTitle();
        
		_inputId = GameObject.Find("Screen2D/Login/MainObj/LoginBox/Input_Id").GetComponent<UIInput>();
		_inputPassword = GameObject.Find("Screen2D/Login/MainObj/LoginBox/Input_Password").GetComponent<UIInput>();
		_popupLogin = GameObject.Find("Screen2D/Login/MainObj");
		
		// 계정생성 팝업(로그인기능 X)
		_popupMakeAccountName = GameObject.Find("Screen2D/Login/AccountName");
		_inputAccountName = GameObject.Find("Screen2D/Login/AccountName/InputBox/Input_AccountName").GetComponent<UIInput>();
		
		UIButton makeAccountButton = GameObject.Find("Screen2D/Login/AccountName/InputBox/Btn_Ok").GetComponent<UIButton>();
		// onClick.Add appends to the existing list, while the AUTH_GALNOVO branch uses
		// EventDelegate.Set, which replaces the list.
		makeAccountButton.onClick.Add(new EventDelegate(OnMakeAccountName));

		_loginButton = GameObject.Find("Screen2D/Login/MainObj/LoginBox/Btn_Login").GetComponent<UIButton>();
		_loginButton.onClick.Add(new EventDelegate(OnLogin));

		_loginRootObj = GameObject.Find("Screen2D/Login");

       //계정 이전 관련 초기화
        m_MigrationObject = _loginRootObj.transform.Find("AccountChange").gameObject;
        m_MigrationObject.SetActive(false);

        UIButton btnStartMigration = _loginRootObj.transform.Find("BtnAccountChange").GetComponent<UIButton>();
        // The fixed offset (503, -292) is scaled by RotationManager to match the current screen
        // ratio.
        btnStartMigration.transform.localPosition = RotationManager.Instance.CalcPosScreenRatio(503, -292);

        // With AUTH_GALNOVO auth, the id/password box is hidden and the touch label is shown. The
        // whole background becomes the login button, and the migration button and popup are wired.
        if( PlatformManager.Instance.GetAuthType() ==
               PlatformManager.EAuthType.AUTH_GALNOVO )
        {
            GameObject loginBoxGO = _loginRootObj.transform.Find("MainObj/LoginBox").gameObject;
            loginBoxGO.SetActive(false);

            ShowLabelTouchScreen(true);

            GameObject bgObj = _loginRootObj.transform.Find("Background").gameObject;
            UIButton bgBtn = bgObj.GetComponent<UIButton>();
            EventDelegate.Set(bgBtn.onClick, OnLogin);

            btnStartMigration.gameObject.SetActive(true);
            EventDelegate.Set(btnStartMigration.onClick, OnClickStartMigration);

            EventDelegate.Set(m_MigrationObject.transform.Find("Close").GetComponent<UIButton>().onClick, OnClickCloseMigration);
            EventDelegate.Set(m_MigrationObject.transform.Find("BtnOK").GetComponent<UIButton>().onClick, OnClickButtonMigration_OK);

            m_InputMigrationEmail = m_MigrationObject.transform.Find("BottomBox/InputBoxList/MailBox/InputBox").GetComponent<UIInput>();
            m_InputMigrationPassword = m_MigrationObject.transform.Find("BottomBox/InputBoxList/PWBox/InputBox").GetComponent<UIInput>();
        }
        else
        {
            // When a session already exists, every child of the login box except Btn_Login is
            // hidden, so only the button remains.
            if( ApiClient.instance.loggedIn )
            {
                GameObject loginBoxGO = GameObject.Find("Screen2D/Login/MainObj/LoginBox");
                for( int i = 0; i < loginBoxGO.transform.childCount; ++i )
                {
                    Transform childTf = loginBoxGO.transform.GetChild(i);
                    if( childTf.name != "Btn_Login" )
                    {
                        childTf.gameObject.SetActive(false);
                    }
                }
            }

            // Outside AUTH_GALNOVO the migration entry button is never shown.
            btnStartMigration.gameObject.SetActive(false);
        }

		// With bundles in use, the revision label appears only for server types other than
		// JPNREAL, REALTEST and MASTER.
		if(GameManager.IsUsingBundle() == true)
		{
            UILabel infoLabel = _loginRootObj.transform.Find("Information").GetComponent<UILabel>();
			
			TextAsset rev_ta = Resources.Load("ab_revision", typeof(TextAsset)) as TextAsset;
			
			if( PatchManager.Instance.GetLogInServerType() != PatchManager.ELogInServerType.JPNREAL
			   && PatchManager.Instance.GetLogInServerType() != PatchManager.ELogInServerType.REALTEST
			   && PatchManager.Instance.GetLogInServerType() != PatchManager.ELogInServerType.MASTER )
			{
				// Shows the ab_revision text and the server type enum name, in the form
				// "Rev.<revision> [<server type>]".
				infoLabel.text = string.Format("Rev.{0} [{1}]", rev_ta.text, PatchManager.Instance.GetLogInServerType() );
				infoLabel.gameObject.SetActive( true );
			}
		}

		// Marks setup complete; Update tests this flag.
		_started = true;

		// Waits one frame before the fade-in starts.
		yield return null;

		yield return StartCoroutine(Overlay.instance.FadeIn());

		// Touch is unlocked only after the fade-in has finished, so input cannot start a login
		// during the transition.
		GameUtility.LockTouch(false);
		
		// After setup, the closeValtevik platform flag shows its popup over the login screen.
		if(PlatformManager.Instance.closeValtevik == true)
		{
			PopupManager.instance.ShowPopupCloseValtevik();
		}
	}

	protected override void Update()
    {
        base.Update();
		
		if( _started == false )
			return;
    }

    /// <summary>
    /// Skipped during application shutdown. Otherwise the base teardown runs, then the GameManager
    /// preloader is waited on.
    /// </summary>
    protected override void OnDestroy()
    {
        if (GameManager.isShuttingDown == true)
        {
            return;
        }

        base.OnDestroy();
        
		if (GameManager.instance != null)
        {
            GameManager.instance.preloader.WaitPreloading();
        }
    }

	void OnLogin()
	{
        // Both the login button and, in AUTH_GALNOVO, the background click come through here.
        StartLoginSequence();
	}
	
	/// <summary>
	/// With no session, a start-login request is sent using the id and password inputs. With a
	/// session, the flow goes straight to loading the player.
	/// </summary>
	public override void HandleLoginAuthNone()
	{
        if( ApiClient.instance.loggedIn == false )
		{
			MetaNetworkManager.SendStartLogin(OnRecvStartLogin, _inputId.value, _inputPassword.value, true);
		}
		else
		{
			// 3단계 : 플레이어 정보 가져오기
			// 4단계 : 로그인->계정 만들기 선택 화면 뜨도록
			StartCoroutine(LoadPlayerOrMakeAccountName());
		}
	}
	
	/// <summary>
	/// Connects chat with the player's guid and account name, unless simulation mode is on or there
	/// is no ChatManager.
	/// </summary>
	public void ConnectRelay()
	{
        var playerData = GameManager.instance.playerData;

        if (GameTestProperty.bSimulationMode == false && ChatManager.instance != null)
		{
			ChatManager.instance.Connect(playerData.guid, playerData.accountName);
		}
	}
	
	/// <summary>
	/// Final step of the request chains below. req must be a LoadPlayer or the cast throws. The
	/// coroutine is started before the loading indicator for this request is cleared.
	/// </summary>
	public void OnRecvLoadPlayer(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		
		LoadPlayer pkt = (LoadPlayer)req;
		{
			StartCoroutine(OnRecvLoadPlayerAsync(pkt));
		}
		
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
	}
	
	/// <summary>
	/// Disabling the UIButton component stops it from taking clicks.
	/// </summary>
	protected override void DisableLoginButton()
	{
		_loginButton.enabled = false;
	}
	
	/// <summary>
	/// Static, so callers outside this controller can use it. It resets Lua, marks the intro
	/// tutorial as not completed, then queues the "Tutorial" script.
	/// </summary>
	public static void CreateInitialTutorial()
	{
		LuaScriptManager.Instance.Initialize(false);
		EventManager.SetCompleteIntroTutorial(false);

		EventManager.Instance.PushEventScript(INITIAL_TUTORIAL_NAME, true);
	}

	/// <summary>
	/// Runs once the login packets are done: either the intro tutorial or the village, each through
	/// its own coroutine.
	/// </summary>
	protected override void EndPacketSequence()
    {
        if( ShouldPlayIntroTutorial() )
        {
            StartCoroutine(MoveToTutorial());
        }
        else
        {
            StartCoroutine(GotoVillage());
        }
    }
	
	// 계정 변경하기 눌렀을때 showing
	public override void ShowInputAccountName()
	{
		// Swaps the login panel for the account-name panel; the two are never shown together here.
		_popupLogin.SetActive(false);
		_popupMakeAccountName.SetActive(true);
	}
	
	void OnMakeAccountName()
	{
		// An empty name is ignored and no request is sent.
		if(string.IsNullOrEmpty(_inputAccountName.value) == false)
		{
            // The same handler is passed for both callbacks, so the load-player request follows
            // whether the nickname update succeeds or not.
            MetaNetworkManager.SendUpdateNickname(OnRecvUpdateNickname, OnRecvUpdateNickname, _inputAccountName.value, false);
		}
	}
	
	/// <summary>
	/// Chain: nickname update → SendLoadPlayer → OnRecvLoadPlayer.
	/// </summary>
	public void OnRecvUpdateNickname(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		Overlay.instance.DeactivateLoadingIndicatorReq(req);
		
		
		MetaNetworkManager.SendLoadPlayer(OnRecvLoadPlayer);
	}
	
	public override void OnBackButton()
	{
		StaticFunction.ShowQuitGame();
	}
	
	/// <summary>
	/// No account name means a new guest, so a player is created. Otherwise the existing player is
	/// loaded, or the name prompt is shown.
	/// </summary>
	protected override void ProcessLogin()
	{
		if( string.IsNullOrEmpty(GameManager.instance.playerData.accountName) == true)
		{
			// 게스트는 자동 생성
			MetaNetworkManager.SendCreatePlayer(OnRecvCreatePlayer);
		}
		else
		{
			// 만들어진 계정이 있을때
			StartCoroutine(LoadPlayerOrMakeAccountName());
		}
	}
	
    protected override void OnGAuthLoginFailed()
    {
		PopupManager.instance.ShowOnebuttonPopup("", "Failed to login.", TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
	}

	/// <summary>
	/// True when the name is null or empty, or still equals GeneralSetting's default nickname; for
	/// example, an accountName of "" returns true.
	/// </summary>
	public static bool NeedToEnterAccountName()
	{
		if ((TableManager.instance.GetTable<GeneralSetting>().default_player_nickname == GameManager.instance.playerData.accountName)
            || string.IsNullOrEmpty(GameManager.instance.playerData.accountName) == true )
		{
			return true;
		}
		
		return false;
	}
	
	
	/// <summary>
	/// Chain: create player → queue the initial tutorial → load player. The tutorial is queued
	/// before the load request goes out.
	/// </summary>
	public void OnRecvCreatePlayer(object req, ApiClient client)
	{
		MetaNetworkManager.Log(client.debugLogString);
		
        CreateInitialTutorial();

        Overlay.instance.DeactivateLoadingIndicatorReq(req);
		MetaNetworkManager.SendLoadPlayer(OnRecvLoadPlayer);
	}
    
    void ShowLabelTouchScreen(bool show)
    {
        // Touch_Label lives under MainObj and is toggled directly, without a cached reference.
        GameObject labelTouchScreen = this._loginRootObj.transform.Find("MainObj/Touch_Label").gameObject;
        labelTouchScreen.SetActive(show);
    }

    protected override void OnSuccessLoadPlayer()
    {
        // Only the AUTH_GALNOVO layout shows the touch label, so only that layout hides it after a
        // successful load.
        if(PlatformManager.Instance.GetAuthType() == PlatformManager.EAuthType.AUTH_GALNOVO)
        {
            ShowLabelTouchScreen(false);
        }
    }

    public void ShowPopupBlock()
    {
        GameObject popupBlock = this._loginRootObj.transform.Find( "PopupBlock" ).gameObject;
        popupBlock.SetActive(true);

        UIButton BtnYes = popupBlock.transform.Find("Window/BtnYes").GetComponent<UIButton>();
        // The click lists are replaced, not appended to, so showing the popup again does not stack
        // duplicate handlers.
        BtnYes.onClick = new List<EventDelegate>();
        BtnYes.onClick.Add( new EventDelegate( OnClickInquiry ) );

        UIButton BtnNo = popupBlock.transform.Find("Window/BtnNo").GetComponent<UIButton>();
        BtnNo.onClick = new List<EventDelegate>();
        BtnNo.onClick.Add( new EventDelegate( OnClickPopupBlockQuit ) );
    }
    
    /// <summary>
    /// Closes both the block popup and the inquiry popup, whichever is open.
    /// </summary>
    public void OnClickPopupBlockQuit()
    {
        GameObject popupBlock = this._loginRootObj.transform.Find("PopupBlock").gameObject;
        popupBlock.SetActive(false);

        GameObject popupInquiry = this._loginRootObj.transform.Find("PopInquity").gameObject;
        popupInquiry.SetActive(false);
    }

    protected void OnClickInquiry()
    {
        //팝업블락창 처리
        GameManager.instance.playerData.userId = PlatformManager.Instance.GetDeviceAccountID();
        GameManager.instance.playerData.accountName = "account_blocked";
        GameObject popupBlock = this._loginRootObj.transform.Find( "PopupBlock" ).gameObject;
        popupBlock.SetActive( false );

        //inquiry창 켜기
        GameObject popupInquiry = this._loginRootObj.transform.Find( "PopInquity" ).gameObject;
        popupInquiry.SetActive( true );
        InquiryCheckView inquiryCheckView = popupInquiry.transform.Find("InquiryCheck").GetComponent<InquiryCheckView>();
        // The inquiry view is set to its send-and-quit mode.
        inquiryCheckView.sendAndQuit = true;

        // inquiry 창도 켜고, inquiry 화면이 실제로도 뜬다.
        popupInquiry.transform.Find( "Inquiry" ).gameObject.SetActive( true );
    }

    private void OnClickStartMigration()
    {
        m_MigrationObject.SetActive(true);
    }

    private void OnClickCloseMigration()
    {
        m_MigrationObject.SetActive( false );

        // The inputs are cleared and UpdateLabel is called so the visible text matches the cleared
        // values.
        m_InputMigrationEmail.value = string.Empty;
        m_InputMigrationEmail.UpdateLabel();

        m_InputMigrationPassword.value = string.Empty;
        m_InputMigrationPassword.UpdateLabel();
    }

    private void OnClickButtonMigration_OK()
    {
        // Both email and password are required; if either is empty, nothing happens and no popup
        // is shown.
        if( string.IsNullOrEmpty(m_InputMigrationEmail.value) == true ||
            string.IsNullOrEmpty(m_InputMigrationPassword.value) == true )
		{
            return;
		}

		// On "Yes", the values are copied into the fields before ProcessMigration runs, because
		// ProcessMigration reads the fields and not the inputs. "No" does nothing.
		PopupManager.instance.ShowTwobuttonPopupLocalized( "GameUI_WindowOption_Migration_PopMsg", "GameUI_Common_Yes", delegate() {
            m_migrationEmail = m_InputMigrationEmail.value;
            m_migrationPassword = m_InputMigrationPassword.value;

            m_isMigration = true;
            ProcessMigration();
		},
		"GameUI_Common_No", null );
    }

    protected override void ProcessMigration()
    {
        // Does nothing unless the migration flag was set by the confirm popup.
        if(m_isMigration == true)
        {
            string cachedDeviceAccountID = PlatformManager.Instance.GetDeviceAccountID();
            if( string.IsNullOrEmpty(cachedDeviceAccountID) == false )
            {
                string secretKey = PlatformManager.Instance.GetSecretKey();
                //임시로 sessionkey발급받고 email 이관 처리.
                MetaNetworkManager.Send_gAuthEmailMigrate(OnRecv_gAuthMigration, OnRecv_gAuthMigration, cachedDeviceAccountID, secretKey, m_migrationEmail, m_migrationPassword);

                // The request has already been built with these values, so clearing them here does
                // not affect it.
                m_migrationEmail = string.Empty;
                m_migrationPassword = string.Empty;
                m_isMigration = false;
            }
            else
            {
                // Without a device account ID, a registration request is sent instead of the
                // migration request. The flag and the stored email and password stay set.
                GLog.Debug.LogError( "### ERROR ProcessMigration. Current Device AccountID is not exist !" );
                string IDFV = PlatformManager.Instance.GetIDFV();
                string IDFA = PlatformManager.Instance.GetIDFA();
                string secretKey = PlatformManager.Instance.GetSecretKey();

                MetaNetworkManager.Send_gAuthRegister(OnRecvGAuthRegister, secretKey, IDFV, IDFA, true);                
            }
        }
    }

    private void OnRecv_gAuthMigration(object req, ApiClient client)
    {
        MetaNetworkManager.Log(client.debugLogString);
        Overlay.instance.DeactivateLoadingIndicatorReq(req);

        // The cast assumes this callback is used only for the email-migrate request, for both
        // success and failure.
        PktGAuthEmailMigrate pkt = (PktGAuthEmailMigrate)req; 
        if( pkt.IsError() == false )
        {
            //이관 성공하면 getDeviceAccountID가 응답패킷으로 온 old_device_id로 바껴서 처리해줘야함.
            PlatformManager.Instance.SetDeviceAccountID(pkt.response.old_device_id);

            PopupManager.instance.ShowOnebuttonPopup("Info", TableManager.instance.GetStringData("GameUI_Popup_Migration_Success"), TableManager.instance.GetStringData("GameUI_Common_Ok"), null);
            EventManager.Instance.DeleteEventState();
            EventManager.Instance.ClearEventState();
            GameManager.instance.ResetPrevLogin();
            TitleModeController.ClearPrevPlayerPref();
            
            //이관 완료되면 발급받았던 sessionkey 이관된 deviceAccountID로 삭제하고 다시 로그인 시도.
            StartGAuthLogin(true);            
        }
        else
        {
            MetaNetworkManager.Log( pkt.responseErrorText );
        }

        // The popup is closed whether migration succeeded or failed; on failure only the error
        // text is logged.
        m_MigrationObject.SetActive (false);
    }

    /// <summary>
    /// Acts only under AUTH_GALNOVO. A cached device account ID asks for an access token; without
    /// one, a device registration is sent with the secret key, IDFV and IDFA.
    /// </summary>
    void StartGAuthLogin(bool loadingIndicator)
    {
        //임시로 로그인 시도

        if( PlatformManager.Instance.GetAuthType() ==
            PlatformManager.EAuthType.AUTH_GALNOVO )
        {
            string cachedDeviceAccountID = PlatformManager.Instance.GetDeviceAccountID();
            string IDFV = PlatformManager.Instance.GetIDFV();
            string IDFA = PlatformManager.Instance.GetIDFA();
            
            if( string.IsNullOrEmpty( cachedDeviceAccountID ) == false )
            {
                string secretKey = PlatformManager.Instance.GetSecretKey();
                MetaNetworkManager.Send_gAuthAccessToken(OnRecvGAuthAccessToken, OnRecvGAuthAccessToken, secretKey, cachedDeviceAccountID, IDFV, IDFA, loadingIndicator);
            }
            else
            {
                string secretKey = PlatformManager.Instance.GetSecretKey();
                MetaNetworkManager.Send_gAuthRegister(OnRecvGAuthRegister, secretKey, IDFV, IDFA, true);
            }
        }
    }
}
