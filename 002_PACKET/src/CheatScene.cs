/*
 * Runs a debug command panel that lasts for the whole session. Awake registers this as the single
 * instance, caches the GroupCheat panel, keeps the object across scene loads and labels the four
 * buttons. A text field submits when Enter is pressed, and the OK handler splits the typed line
 * into a command word and its parameters. Every button handler, OK and Cancel end by hiding the
 * panel, and ShowMenu opens it again.
 */
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO;
using System.IO.Compression;
using UnityEngine;

public class CheatScene : MonoBehaviour 
{
	private const string BUTTON1_TEXT = "Open Docx";
	private const string BUTTON2_TEXT = "1";
	private const string BUTTON3_TEXT = "2";
	private const string BUTTON4_TEXT = "3";


	/// <summary>
	/// Awake sets this, so the instance that woke most recently is the one stored. OnDestroy clears
	/// it, but only when the game is not shutting down.
	/// </summary>
	static private CheatScene m_Instance = null;
	private GameObject m_GroupCheatObject = null;
	static public CheatScene Instance
	{
		get  { return m_Instance; }
	}
	
	private void Awake()
	{
		m_Instance = this;
		
	// 1.8대응 transform.FindChild --> transform.Find
	m_GroupCheatObject = transform.Find("GroupCheat").gameObject;
		
		// The panel persists across scene loads, so Instance keeps pointing at it after a scene
		// change.
		DontDestroyOnLoad(gameObject);
		
		Init();
	}
	// Use this for initialization
	void Start () 
	{
		
	}
	// Update is called once per frame
	void Update () 
	{

	}
	
	/// <summary>
	/// While GameManager.isShuttingDown is true, the static reference is left as it is.
	/// </summary>
	void OnDestroy()
	{
		if( false == GameManager.isShuttingDown )
			m_Instance = null;
	}
	
	
	private void Init()
	{
	// 1.8대응 transform.FindChild --> transform.Find
	transform.Find("GroupCheat/Button1/Label").GetComponent<UILabel>().text = BUTTON1_TEXT;
	transform.Find("GroupCheat/Button2/Label").GetComponent<UILabel>().text = BUTTON2_TEXT;
	transform.Find("GroupCheat/Button3/Label").GetComponent<UILabel>().text = BUTTON3_TEXT;
	transform.Find("GroupCheat/Button4/Label").GetComponent<UILabel>().text = BUTTON4_TEXT;
	}

	public void OnClickButton1()
	{
		GLog.Debug.Log("Click1");
		// Explorer opens the file with the program associated with it. The path is
		// Document\help.docx under the process's current directory, joined with a Windows
		// separator.
		Process.Start("explorer.exe", Directory.GetCurrentDirectory() + @"\Document\help.docx");
		HideMenu();
	}
	public void OnClickButton2()
	{
		GLog.Debug.Log("Click2");
		
		HideMenu();
	}
	public void OnClickButton3()
	{
		GLog.Debug.Log("Click3");
		
		HideMenu();
	}
	public void OnClickButton4()
	{
		GLog.Debug.Log("Click4");
		
		HideMenu();
	}
	public void OnTextField1Changed()
	{
	// 1.8대응 transform.FindChild --> transform.Find
	string text = transform.Find("GroupCheat/TextField1").GetComponent<UIInput>().value;
		// A newline means Enter was pressed. Only the text before the first newline is kept,
		// written back to the field and submitted. For example, gold 100 followed by a newline and
		// more text leaves gold 100.
		if( 0 <= text.IndexOf("\n") )
		{
			text = text.Split('\n')[0];
	// 1.8대응 transform.FindChild --> transform.Find
	transform.Find("GroupCheat/TextField1").GetComponent<UIInput>().value = text;
			OnClickButtonOk();
		}
	}
	public void OnClickButtonOk()
	{
	// 1.8대응 transform.FindChild --> transform.Find
	transform.Find("GroupCheat/TextField1").GetComponent<UIInput>().isSelected = false;
		
	// 1.8대응 transform.FindChild --> transform.Find
	string text = transform.Find("GroupCheat/TextField1/Label").GetComponent<UILabel>().text;
		// The submitted text is read from the field's label, not from UIInput.value.
		GLog.Debug.Log("OnClickButtonOk: " + text);
		
		// The line is split on spaces and tabs. The first word is the command, so parameters start
		// at index 1; for example, give 5 7 adds 5 and then 7. Repeated spaces produce empty
		// strings, and these are added as parameters too.
		char[] splitChar = new char[] {' ', '\t'};
		string[] inputParamString = text.Split(splitChar);
		
		CheatParam cheatParam = new CheatParam();
	
		for (int i = 1; i < inputParamString.Length; i++)
		{
			cheatParam.AddParam(inputParamString[i]);
		}

		HideMenu();
	}
	public void OnClickButtonCancel()
	{
		HideMenu();
	}
	
	public void HideMenu()
	{
		NGUITools.SetActiveSelf(m_GroupCheatObject, false);
	}
	public void ShowMenu()
	{
		NGUITools.SetActiveSelf(m_GroupCheatObject, true);

		// 모바일 기기가 아닐 경우만 TextField가 자동 선택 되도록 한다.
		if( Application.platform != RuntimePlatform.IPhonePlayer &&
   			Application.platform != RuntimePlatform.Android )
		{
	// 1.8대응 transform.FindChild --> transform.Find
	transform.Find("GroupCheat/TextField1").GetComponent<UIInput>().isSelected = true;
		}
	}
	public void ToggleTestButton()
	{
	//임시로 TestButton을 숨기고 노출
	// 1.8대응 transform.FindChild --> transform.Find
	GameObject obj = transform.Find("TestButton").gameObject;
	obj.SetActive(!obj.activeSelf);
	}
	
	public bool IsActiveCheatScene()
	{
		// Reports the panel's own active flag, so an inactive parent does not make this false.
		return m_GroupCheatObject.activeSelf;
	}
}
