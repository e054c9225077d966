/*
 * Drives a quantity picker in which an NGUI slider with numberOfSteps steps maps to a count from 1
 * to numberOfSteps, shown in makeCount. Minus, plus and max buttons step the count.
 * UpdateSliderBox must be called to set the range; a range of 0 hides the controls and sets the
 * count to 0, which blocks stepping. Each change calls the plus or minus callback and
 * onUpdateMakeCount.
 */
using UnityEngine;

public class UI_SliderBox : MonoBehaviour
{
	public UISlider	slider;
	public GameObject	minusObj;
	public GameObject	plusObj;
	public UILabel	minCount;
	public UILabel	maxCount;
	public UILabel	makeCount;

	public EventDelegate.Callback onMinusFunction		= null;
	public EventDelegate.Callback onPlusFunction		= null;
	public EventDelegate.Callback onUpdateMakeCount	= null;

	/// <summary>
	/// True while OnMinus, OnPlus or OnMax move the slider themselves, so OnValueChange ignores
	/// those moves and the count is not changed twice.
	/// </summary>
	private bool _isValueChange;
	private int _makeCount = 1;
	private string _emptyString = string.Empty;
	
	void Start () {
	
	}
	

	void Update () {
	
	}

	void Awake()
	{
		if(minusObj != null)
		{
			// Wires the buttons at runtime to OnMinus and OnPlus on this object.
			UIButtonMessage button = minusObj.AddComponent<UIButtonMessage>();
			button.target = gameObject;
			button.functionName = "OnMinus";
		}
		if(plusObj != null)
		{
			UIButtonMessage button = plusObj.AddComponent<UIButtonMessage>();
			button.target = gameObject;
			button.functionName = "OnPlus";
		}
	}

    public int GetMakeCount()
    {
        return _makeCount;
    }

	public void SetEmptyString(string value)
	{
		_emptyString = value;
	}
	
	public void OnMinus ()
	{
		if(slider.value <= 0 || _makeCount <= 0 || slider.numberOfSteps <= 1)
			return;

		// One step of slider travel, so 5 steps give 0.25.
		float f = 1.0f / (float)(slider.numberOfSteps - 1);
		_isValueChange = true;
		slider.value -= f;
		--_makeCount;

		UpdateMakeCount(_makeCount);

		if( onMinusFunction != null ) 
		{
			onMinusFunction();
		}

		_isValueChange = false;
	}
	
	public void OnPlus ()
	{
		if(slider.value >= 1f || _makeCount <= 0 || _makeCount >= slider.numberOfSteps)
			return;

		float f = 1.0f / (float)(slider.numberOfSteps - 1);
		_isValueChange = true;
		slider.value += f;
		++_makeCount;

		UpdateMakeCount(_makeCount);

		if( onPlusFunction != null )
		{
			onPlusFunction();
		}
		_isValueChange = false;
	}

	public void OnValueChange ()
	{
		if(_isValueChange)
			return;

		if(_makeCount == 0 && slider.numberOfSteps == 0)
			return;

		int preCount = _makeCount;

		// Converts the slider position to a count. With 5 steps, 0.5 gives (int)2.5 + 1 = 3 and 0
		// gives 1, while 1.0 gives exactly 5 instead of 6.
		if( slider.value >= 1.0f)
			_makeCount = (int)(slider.value * slider.numberOfSteps);
		else
			_makeCount = (int)(slider.value * slider.numberOfSteps) + 1;

		if(preCount < _makeCount)
		{
			if( onPlusFunction != null )
			{
				onPlusFunction();
			}
		}
		else if(preCount > _makeCount)
		{
			if( onMinusFunction != null )
			{
				onMinusFunction();
			}
		}
		UpdateMakeCount(_makeCount);
	}

	public void OnMax ()
	{
		if(slider.value >= 1f || _makeCount <= 0 || _makeCount >= slider.numberOfSteps)
			return;
		
		_isValueChange = true;
		slider.value += 1f;
		_makeCount = slider.numberOfSteps;
		
		UpdateMakeCount(_makeCount);
		
		if( onPlusFunction != null )
		{
			onPlusFunction();
		}
		_isValueChange = false;
	}

	public void UpdateSliderBox(int numberOfSteps, int firstStep = 1)
	{
		_isValueChange = false;

		if(numberOfSteps > 0)
		{
			_makeCount = firstStep;
			UILabelExtensions.SetTextByLocalizedString(minCount, "GameUI_Common_Count", 1);
			UILabelExtensions.SetTextByLocalizedString(maxCount, "GameUI_Common_Count", numberOfSteps.ToString("N0"));
			UpdateMakeCount(_makeCount);
			minCount.gameObject.SetActive(true);
			maxCount.gameObject.SetActive(true);
			slider.gameObject.SetActive(true);
			slider.numberOfSteps = numberOfSteps;
			// Count 1 maps to slider value 0; other first steps use firstStep / numberOfSteps, so
			// 4 of 4 gives 1.0.
			if(firstStep != 1 || numberOfSteps == firstStep)
				slider.value = (float)firstStep / (float)slider.numberOfSteps;
			else
				slider.value = 0.0f;

			slider.ForceUpdate ();

			minusObj.SetActive(true);
			plusObj.SetActive(true);
			// 1개만 만들수 있는 조건일 경우 ( ex. 8만들기, 10만들기 등)
			slider.GetComponent<BoxCollider>().enabled = (numberOfSteps == 1) ? false : true;
			// The thumb's collider is turned off too, so a single-step slider cannot be dragged or
			// clicked.
			slider.transform.Find("Thumb").GetComponent<BoxCollider>().enabled = (numberOfSteps == 1) ? false : true;
		}
		else
		{
			_makeCount = 0;
			minCount.gameObject.SetActive(false);
			maxCount.gameObject.SetActive(false);
			UpdateMakeCount(_makeCount);
			slider.numberOfSteps = 0;
			slider.value = 0.0f;
			slider.gameObject.SetActive(false);
			minusObj.SetActive(false);
			plusObj.SetActive(false);
		}
	}

	//! 하단 숫자를 업데이트시킴.
	private void UpdateMakeCount(int value)
	{
		if(value == 0)
		{
			// A count of 0 shows the string set by SetEmptyString instead of a number.
			UILabelExtensions.SetTextByLocalizedString(makeCount, _emptyString);
		}
		else
		{
			// N0 adds group separators for the current culture, so 1234 shows as 1,234 in English.
			UILabelExtensions.SetTextByLocalizedString(makeCount, "GameUI_Common_Count", value.ToString("N0"));
		}

		if( onUpdateMakeCount != null )
		{
			onUpdateMakeCount();
		}
	}
}
