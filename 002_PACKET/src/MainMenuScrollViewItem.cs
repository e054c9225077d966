public class MainMenuScrollViewItem : UnityEngine.MonoBehaviour {

	//----------------------------------------------------------------------------
	/// <summary>
	/// Private.
	/// </summary>
	// ボタンの種類
	private MainMenuScrollView.BUTTON_TYPE _buttonType;
	public MainMenuScrollView.BUTTON_TYPE GetButtonType() {
		return _buttonType;
	}

	// リストメニューオン用
	private UnityEngine.GameObject _buttonOnObj;

	// 光を点けている時に押されるボタン
	private UIButton _clickButton;

	// オンの背景
	private UITexture _backGroundTexture;

	// タイトルテクスチャ
	private UITexture _titleTexture;

	// 開放条件がないボタンにかかる鍵
	private UnityEngine.GameObject _lockIconObj;

	// タイトル文字
	private UISprite _titleSprite;

	// エフェクト
	private UnityEngine.GameObject _effectObj;

	// エフェクトのロックのアンカー
	private UnityEngine.GameObject _effectLockObj;

	// パネル
	private UIPanel _objPanel;

	// ID
	private int _contentID;

	//----------------------------------------------------------------------------
	/// <summary>
	/// Public.
	/// </summary>

	// オンのオブジェクト
	public UnityEngine.GameObject buttonOnObj {
		get {
			if (_buttonOnObj == null) {
				// Looked up once and cached; throws if the child "ButtonOn" is missing.
				// clickButton and backGroundTexture read components from this same child.
				_buttonOnObj = transform.Find ("ButtonOn").gameObject;
			}
			return _buttonOnObj;
		}
	}

	// クリック出来るボタン
	public UIButton clickButton {
		get {
			if (_clickButton == null) {
				_clickButton = transform.Find ("ButtonOn").GetComponent<UIButton> ();
			}
			return _clickButton;
		}
	}

	// 背景
	public UITexture backGroundTexture {
		get {
			if (_backGroundTexture == null) {
				_backGroundTexture = transform.Find ("ButtonOn").GetComponent<UITexture> ();
			}
			return _backGroundTexture;
		}
	}

	// テクスチャタイトル
	public UITexture titleTexture {
		get {
			if (_titleTexture == null) {
				_titleTexture = transform.Find ("ButtonOn/Texture").GetComponent<UITexture> ();
			}
			return _titleTexture;
		}
	}

	// ロック
	public UnityEngine.GameObject lockIconObj {
		get {
			if (_lockIconObj == null) {
				_lockIconObj = transform.Find ("ButtonOn/LockIcon").gameObject;
			}
			return _lockIconObj;
		}
	}

	// タイトル文字
	public UISprite titleSprite {
		get {
			if (_titleSprite == null) {
				_titleSprite = transform.Find ("ButtonOn/TitleSprite").GetComponent<UISprite> ();
			}
			return _titleSprite;
		}
	}

	// エフェクト
	public UnityEngine.GameObject effectObj {
		get {
			if (_effectObj == null) {
				_effectObj = transform.Find ("ButtonOn/Effect").gameObject;
			}
			return _effectObj;
		}
	}

	// エフェクトのロックテキスト
	public UnityEngine.GameObject effectLockObj {
		get {
			if (_effectLockObj == null) {
				_effectLockObj = transform.Find ("ButtonOn/Effect/Text_Lock_UI").gameObject;
			}
			return _effectLockObj;
		}
	}

	// パネル
	public UIPanel objPanel {
		get {
			if (_objPanel == null) {
				// The UIPanel is expected on this object itself, not on a child.
				_objPanel = transform.GetComponent<UIPanel> ();
			}
			return _objPanel;
		}
	}

	// ゲッター
	// コンテンツのID
	public int GetContentID() {
		return _contentID;
	}

	// ロックされているかどうか
	public bool IsLock;

	//----------------------------------------------------------------------------
	/// <summary>
	/// Functions.
	/// </summary>

	// 初期化
	public void Init(MainMenuScrollView.BUTTON_TYPE type) {

		_buttonType = type;
		// The button type's numeric value doubles as the content ID, so BUTTON_TYPE values must
		// match the OpenContentID values one to one.
		_contentID = (int)type;

		// Content ID 0 is never locked: it hides the lock icon and skips UpdateLockIcon, so IsLock
		// stays at its default false and the colours are left as authored.
		if (_contentID == 0) {
			// ロック出来ないボタンなので鍵を外す。
			lockIconObj.SetActive(false);
		}
		else {
			UpdateLockIcon ();
		}
	}

	// 鍵とテクスチャのカラーを更新
	public void UpdateLockIcon() {
		// Can be called again after Init to refresh lock state once content opens; colours and
		// both lock objects follow the result.
		bool openFlag = StaticFunction.OpenContentsInfo ((OpenContentID)_contentID);

		// 開いてなかったらロック
		IsLock = !openFlag;
		lockIconObj.SetActive (!openFlag);
		effectLockObj.SetActive (!openFlag);

		UnityEngine.Color c;
		if (IsLock) {
			// Locked items are drawn at half brightness, e.g. white becomes (0.5, 0.5, 0.5), with
			// alpha reset to 1.
			c = new UnityEngine.Color (0.5f, 0.5f, 0.5f);
		}
		else {
			c = new UnityEngine.Color (1, 1, 1);
		}
		backGroundTexture.color = c;
		titleTexture.color = c;
		titleSprite.color = c;
	}

	// テクスチャのアルファを設定する
	public void SetTitleTextureAlpha(float alpha) {
		UnityEngine.Color c;
		// Uses the same grey or white tint as UpdateLockIcon so fading keeps the locked look; call
		// UpdateLockIcon first, or IsLock may be stale.
		if (IsLock) {
			c = new UnityEngine.Color (0.5f, 0.5f, 0.5f, alpha);
		}
		else {
			c = new UnityEngine.Color (1, 1, 1, alpha);
		}
		titleTexture.color = c;
	}

}
