/*
 * Shows scenario dialogue one character at a time in a text box. All state is static, so only one
 * text box is active at a time. ActiveText prepares the string and calls InitializeActiveText to
 * reset labels and speed. Update, driven by a caller every frame, then counts down between
 * characters, grows the visible prefix and reports completion once to ScenarioControlMgr.
 * CompleteText lets the player skip ahead. The shake methods keep the labels moving with an
 * animated background sprite while Update runs.
 */
using UnityEngine;
using System;

public class ScenarioScript_Text : ScriptableObject
{
	/// <summary>
	/// Seconds between revealed characters when no speed is given. SetTextSpeed overwrites this
	/// value.
	/// </summary>
	static float DEFAULT_TEXT_SPEED = 0.1f;
	/// <summary>
	/// Pause in seconds added when the next character is a line break, and also after CompleteText
	/// stops at a line break.
	/// </summary>
	static float DEFAULT_ENTER_DELAY_TIME = 0.7f;

	/// <summary>
	/// The text box being typed into. While it is null, Update does nothing.
	/// </summary>
	static GameObject goCurrentText = null;
	static sDataInfo CurrentDataInfo;
	/// <summary>
	/// TextSpeed is the per-character interval for the current text, CurrentTextSpeed is the
	/// countdown to the next reveal, and CurrentTextLength is how many characters of
	/// CurrentDataInfo.Text the label shows.
	/// </summary>
	static float TextSpeed = 0.0f;
	static float CurrentTextSpeed = 0.0f;
	static int CurrentTextLength = 0;
	/// <summary>
	/// Makes OnCompleteText fire only once per text. InitializeActiveText resets it.
	/// </summary>
	static bool TextComplete = false;

	static bool _shakeOn = false;
	static float _shakeRemainTime = -1.0f;

	/// <summary>
	/// Shake bookkeeping: ActiveTextShakeOn captures the original world positions and
	/// ActiveTextShakeOff restores them.
	/// </summary>
	static Transform _spriteBgTransform = null;
	static Vector3 _spriteBgPosition = Vector3.zero;
	static Vector3 _labelNamePosition = Vector3.zero;
	static Vector3 _labelSmallTextPosition = Vector3.zero;
	static Vector3 _labelBigTextPosition = Vector3.zero;



	// Use this for initialization
	void Start ()
	{

	}
	
	/// <summary>
	/// Clears the active text so Update stops. TextSpeed keeps any value already set and falls back
	/// to the default only while it is still zero. TextComplete is left unchanged.
	/// </summary>
	public static void Init ()
	{
		goCurrentText = null;
		
		CurrentTextLength = 0;
		
		CurrentTextSpeed = 0.0f;

		if( TextSpeed == 0.0f )
		{
			TextSpeed = DEFAULT_TEXT_SPEED;
		}
	}
	


	/// <summary>
	/// Counts down with Time.unscaledDeltaTime, so time scale does not slow the typing, and each
	/// call reveals at most one step.
	/// </summary>
	public static void Update ()
	{
		if(	goCurrentText != null )
		{
			UpdateShakePosition();

			if( CurrentDataInfo.Text.Length <= CurrentTextLength )
			{
				if( TextComplete == false )
				{
					ScenarioControlMgr.Instance.OnCompleteText();
					TextComplete = true;
				}
				return ;
			}

			// The interval is added rather than assigned below, so any time that overshoots zero
			// carries over to the next character.
			CurrentTextSpeed -= Time.unscaledDeltaTime;
			if( CurrentTextSpeed > 0.0f )
			{
				return ;
			}

            CurrentTextLength++;
			bool bCheckEnter = false;

			// Looks at the character that will be revealed next. A line break there gets the
			// longer enter delay instead of TextSpeed.
			if(CurrentTextLength < CurrentDataInfo.Text.Length && CurrentDataInfo.Text[CurrentTextLength] == '\n') 
			{
				bCheckEnter = true;
			}
	
			if( !bCheckEnter )
			{
				CurrentTextSpeed += TextSpeed;
			}
			else
			{
				CurrentTextSpeed += DEFAULT_ENTER_DELAY_TIME;
			}

			if ( CurrentDataInfo.Text.Length > CurrentTextLength + 1 ) 
			{
				string transStr = CurrentDataInfo.Text.Substring( CurrentTextLength, 2 );
				if ( transStr == "\n" ) 
				{
					CurrentTextLength++;
				}
				else 
				{
					transStr = CurrentDataInfo.Text.Substring( CurrentTextLength, 1 );
					// Bracketed markup is revealed whole. For "A[b]C" at length 1, the scan finds
					// ']' at j = 2, the length jumps to 4, and the label shows "A[b]". This only
					// runs while at least two characters remain.
					if ( transStr == "[" ) 
					{
						for ( int i = CurrentDataInfo.Text.Length - CurrentTextLength, j = 0; j < i; j++ ) 
						{
							transStr = CurrentDataInfo.Text.Substring( CurrentTextLength + j, 1 );
							if ( transStr == "]" ) 
							{
								CurrentTextLength += (j + 1);
								break;
							}
						}
					}
				}
			}

			// Writes the prefix to whichever label matches the size chosen in
			// InitializeActiveText.
			if ( CurrentDataInfo.eSize == ESize.eSmall )
			{
				Transform tf1 = goCurrentText.transform.Find("Label_SmallText");
				UILabel uiLabel = tf1.GetComponent<UILabel>();
				uiLabel.text = CurrentDataInfo.Text.Substring( 0, CurrentTextLength );
			}
			else
			{
				Transform tf1 = goCurrentText.transform.Find("Label_BigText");
				UILabel uiLabel = tf1.GetComponent<UILabel>();
				uiLabel.text = CurrentDataInfo.Text.Substring( 0, CurrentTextLength );
			}
		}
	}

	/// <summary>
	/// Sets both the current and the default interval, so the value survives a later Init and also
	/// applies to texts whose VectorType1.x is 0. Smaller values type faster.
	/// </summary>
	public static void SetTextSpeed(float speedLevel)
	{
		TextSpeed = DEFAULT_TEXT_SPEED = speedLevel;
	}

	public static bool isCompleteText()
	{
		return TextComplete;
	}

	/// <summary>
	/// Skips ahead to the next line break. For example, "Hi\nYo" at length 1 jumps to 3, shows
	/// "Hi\n", and waits the enter delay before typing resumes. With no later line break the whole
	/// text is shown, and the next Update fires OnCompleteText.
	/// </summary>
	public static void CompleteText()
	{
		int textLength = CurrentDataInfo.Text.IndexOf( "\n", CurrentTextLength );
		if ( textLength != -1 && textLength < CurrentDataInfo.Text.Length ) 
		{
			CurrentTextLength = textLength + 1;
			if ( CurrentDataInfo.eSize == ESize.eSmall )
			{
				Transform tf1 = goCurrentText.transform.Find("Label_SmallText");
				UILabel uiLabel = tf1.GetComponent<UILabel>();
				uiLabel.text = CurrentDataInfo.Text.Substring( 0, CurrentTextLength );
			}
			else
			{
				Transform tf1 = goCurrentText.transform.Find("Label_BigText");
				UILabel uiLabel = tf1.GetComponent<UILabel>();
				uiLabel.text = CurrentDataInfo.Text.Substring( 0, CurrentTextLength );
			}
			CurrentTextSpeed = DEFAULT_ENTER_DELAY_TIME;
			return;
		}
		else
		{
			if ( CurrentDataInfo.eSize == ESize.eSmall )
			{
				Transform tf1 = goCurrentText.transform.Find("Label_SmallText");
				UILabel uiLabel = tf1.GetComponent<UILabel>();
				uiLabel.text = CurrentDataInfo.Text;
			}
			else
			{
				Transform tf1 = goCurrentText.transform.Find("Label_BigText");
				UILabel uiLabel = tf1.GetComponent<UILabel>();
				uiLabel.text = CurrentDataInfo.Text;
			}
		}

		CurrentTextLength = CurrentDataInfo.Text.Length;
	}

	/// <summary>
	/// data.Text is a key into the scenario string table. Before typing starts, each literal
	/// backslash-n becomes a newline and #LeaderName becomes the leader's name.
	/// </summary>
	public static void ActiveText( GameObject goBottom, sDataInfo data )
	{
		goCurrentText = goBottom;
		CurrentDataInfo = data;

		CurrentDataInfo.Text = TableManager.instance.GetTable<String2Table>().GetScenarioStringData( data.Text );
          
		CurrentDataInfo.Text = CurrentDataInfo.Text.Replace( "\\n", "\n" );
		CurrentDataInfo.Text = CurrentDataInfo.Text.Replace( "#LeaderName" , GameManager.instance.playerData.GetLeaderCharacter().name);


		InitializeActiveText( goBottom, data );
	}

	
	/// <summary>
	/// Works like the other overload but types inString directly without a table lookup. The size
	/// is always small, and the speaker name key comes from the character data set.
	/// </summary>
	public static void ActiveText( GameObject goBottom, string inString, string characterDataSetKey )
	{
		sCharacterDataSet char_DataSet	= new sCharacterDataSet();
		ScenarioDataMgr.Instance.GetCharacterDataSet( characterDataSetKey, ref char_DataSet );

		sDataInfo data					= new sDataInfo();
		data.TargetID					= char_DataSet.NameStringKey;
		data.Text						= inString;
		data.eSize						= ESize.eSmall;

		goCurrentText = goBottom;
		CurrentDataInfo = data;
          
		CurrentDataInfo.Text = CurrentDataInfo.Text.Replace( "\\n", "\n" );
		CurrentDataInfo.Text = CurrentDataInfo.Text.Replace( "#LeaderName" , GameManager.instance.playerData.GetLeaderCharacter().name);

		InitializeActiveText( goBottom, data );
	}



	/// <summary>
	/// Resets state for a new text. It shows the background and fills the name label: "NONE" clears
	/// it, "#LeaderName" uses the leader, and anything else is a localization key. It then shows
	/// one empty label for the size and takes the speed from VectorType1.x, where 0 means the
	/// default. CurrentTextSpeed 0 makes the first Update reveal a character at once.
	/// </summary>
	static void InitializeActiveText( GameObject goBottom, sDataInfo data )
	{
		TextComplete = false;

		Transform tfBG = goBottom.transform.Find("Object_Common/Sprite_BG");
		tfBG.gameObject.SetActive(true);
		
		if ( data.TargetID == "NONE" )
		{
			Transform tfName = goBottom.transform.Find( "Label_Name" );
			UILabel uiLabel = tfName.GetComponent<UILabel>();
			uiLabel.text = string.Empty;
		}
		else if ( data.TargetID == "#LeaderName")
		{
			Transform tfName = goBottom.transform.Find( "Label_Name" );
			UILabel uiLabel = tfName.GetComponent<UILabel>();
			uiLabel.text = GameManager.instance.playerData.GetLeaderCharacter().name;
		}
		else
		{
			Transform tfName = goBottom.transform.Find( "Label_Name" );
			UILabel uiLabel = tfName.GetComponent<UILabel>();
			uiLabel.SetTextByLocalizedString( data.TargetID );
		}
		Transform tfName1 = goBottom.transform.Find( "Label_Name" );
		tfName1.gameObject.SetActive(true);

		//show / hide
		if ( data.eSize == ESize.eSmall )
		{
			Transform tfLabel_Big = goBottom.transform.Find( "Label_BigText" );
			tfLabel_Big.gameObject.SetActive(false);

			Transform tfLabel_Normal = goBottom.transform.Find( "Label_SmallText" );
			UILabel uiLabel = tfLabel_Normal.GetComponent<UILabel>();
			uiLabel.text = string.Empty;
			tfLabel_Normal.gameObject.SetActive(true);
		}
		else
		{
			Transform tfLabel_Normal = goBottom.transform.Find( "Label_SmallText" );
			tfLabel_Normal.gameObject.SetActive(false);

			Transform tfLabel_Big = goBottom.transform.Find( "Label_BigText" );
			UILabel uiLabel = tfLabel_Big.GetComponent<UILabel>();
			uiLabel.text = string.Empty;
			tfLabel_Big.gameObject.SetActive(true);
		}

		CurrentTextSpeed = 0.0f;

		if( data.VectorType1.x == 0.0f )
		{
			TextSpeed = DEFAULT_TEXT_SPEED;
		}
		else
		{
			TextSpeed = data.VectorType1.x;
		}
	}
	
	
	/// <summary>
	/// Hides the name label and both text labels of the active text, then calls Init, which stops
	/// Update.
	/// </summary>
	public static void ActiveTextOff( GameObject goCenter )
	{
		if ( goCurrentText != null )
		{
			Transform tf = goCurrentText.transform.Find("Label_Name");
			tf.gameObject.SetActive(false);
			
			tf = goCurrentText.transform.Find("Label_SmallText");
			tf.gameObject.SetActive(false);
			
			tf = goCurrentText.transform.Find("Label_BigText");
			tf.gameObject.SetActive(false);	
			
			Init();
		}
	}
	
	
	/// <summary>
	/// Turns on only the inner background sprite. ActiveTextBgOff hides its parent, and
	/// InitializeActiveText turns that parent back on.
	/// </summary>
	public static void ActiveTextBgOn( GameObject goCenter )
	{
		Transform tf = goCenter.transform.Find("Object_Common/Sprite_BG/Sprite_BG");
		tf.gameObject.SetActive(true);
	}


	
	public static void ActiveTextBgOff( GameObject goCenter )
	{
		Transform tf = goCenter.transform.Find("Object_Common/Sprite_BG");
		tf.gameObject.SetActive(false);
	}
	
	
	/// <summary>
	/// Captures the rest positions of the inner background sprite and the three labels, then
	/// enables the Animator that moves the sprite. A second call while shaking is ignored, so the
	/// first rest positions are kept. A time of 0 or less never counts down, so that shake lasts
	/// until ActiveTextShakeOff.
	/// </summary>
	public static void ActiveTextShakeOn( GameObject goCenter, float time )
	{
		if ( _shakeOn )
		{
			return;
		}

		{
			_spriteBgTransform = goCenter.transform.Find("Object_Common/Sprite_BG/Sprite_BG").transform;
			_spriteBgPosition = _spriteBgTransform.position;

			_labelNamePosition = goCenter.transform.Find("Label_Name").transform.position;
			_labelSmallTextPosition  = goCenter.transform.Find("Label_SmallText").transform.position;
			_labelBigTextPosition  = goCenter.transform.Find("Label_BigText").transform.position;

			Animator anim = goCenter.transform.Find("Object_Common/Sprite_BG").GetComponent<Animator>();
			anim.enabled = true;
		}

		_shakeRemainTime = time;
		_shakeOn = true;
	}
	
	
	
	/// <summary>
	/// Stops the Animator and puts the sprite and labels back at the positions captured by
	/// ActiveTextShakeOn.
	/// </summary>
	public static void ActiveTextShakeOff( GameObject goCenter )
	{
		if ( _shakeOn == false )
		{
			return;
		}

		Animator anim = goCenter.transform.Find("Object_Common/Sprite_BG").GetComponent<Animator>();
		anim.enabled = false;

		_spriteBgTransform.position = _spriteBgPosition;

		goCenter.transform.Find("Label_Name").transform.position = _labelNamePosition;
		goCenter.transform.Find("Label_SmallText").transform.position = _labelSmallTextPosition;
		goCenter.transform.Find("Label_BigText").transform.position = _labelBigTextPosition;

		_shakeRemainTime = -1.0f;

		_shakeOn = false;
	}

	
	
	/// <summary>
	/// Runs only from Update, so the shake follows goCurrentText and stops updating while no text
	/// is active. Labels copy the sprite's offset: if the sprite moved by (2, -1, 0), each label
	/// sits at its rest position plus (2, -1, 0).
	/// </summary>
	static void UpdateShakePosition()
	{
		if ( _shakeOn == false )
		{
			return;
		}

		if ( _shakeRemainTime > 0.0f )
		{
			_shakeRemainTime -= Time.unscaledDeltaTime;
			if ( _shakeRemainTime <= 0.0f )
			{
				ActiveTextShakeOff(goCurrentText);
				return;
			}
		}
		
		Vector3 diff = _spriteBgTransform.position - _spriteBgPosition;

		goCurrentText.transform.Find("Label_Name").transform.position = _labelNamePosition + diff;
		goCurrentText.transform.Find("Label_SmallText").transform.position = _labelSmallTextPosition + diff;
		goCurrentText.transform.Find("Label_BigText").transform.position = _labelBigTextPosition + diff;
	}
}
