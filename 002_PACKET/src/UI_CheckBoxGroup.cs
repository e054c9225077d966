/*
 * Groups UI_CheckBox items so they act either as a radio set, where checking one unchecks the
 * rest, or as independent check boxes whose combined state is packed into an int bitmask. Each
 * state change goes through SetCheckBoxObjState, which sets bChecked and shows the matching
 * CheckOn, CheckOff and CheckClose objects. Both SetCheckBoxState overloads then fire UpdateState
 * unless isEvent is false. OnEnable applies the first item flagged StartingState.
 * AllCloseExceptIndex locks every item after showing one as checked, and they stay locked until
 * the next SetCheckBoxState call makes them clickable again.
 */
using UnityEngine;
using System.Collections.Generic;


//! UICheckbox 들을 조합해서 제어하기 옵션이 별로 없어서..
public class UI_CheckBoxGroup : MonoBehaviour {

	[Header("True : CheckBox, False : RadioBox")]

	public bool					isCheckBox;						// true 일경우 체크박스로, false 일경우 라디오박스로 동작

	public EventDelegate.Callback UpdateState = null;			// CheckBox에서 Check가 변경될 경우 호출


	//! 체크박스 리스트
	public List<UI_CheckBox>	_checkBoxGroupList	=	new List<UI_CheckBox>();
	public List<UI_CheckBox>	checkBoxGroupList	{ get { return _checkBoxGroupList; } }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnEnable()
	{
		for (int i = 0; i<_checkBoxGroupList.Count; ++i) 
		{
			if(_checkBoxGroupList[i] == null)
				continue;

			// Applies only the first flagged item, without firing UpdateState; in check box mode
			// this toggles that item rather than forcing it on.
			if(_checkBoxGroupList[i].StartingState)
			{
				SetCheckBoxState(_checkBoxGroupList[i], false);
				break;
			}
			
		}
	}

	public void SetStartingState(int index)
	{
		for (int i = 0; i<_checkBoxGroupList.Count; ++i) 
		{
			if(i == index)
				_checkBoxGroupList[i].StartingState = true;
			else
				_checkBoxGroupList[i].StartingState = false;

		}
	}

	/// <summary>
	/// Shows the index item as checked and every other item as closed, and sets bClickPossible
	/// false on all of them; both SetCheckBoxState overloads set it back to true.
	/// </summary>
	public void AllCloseExceptIndex(int index)
	{

		for (int i = 0; i<_checkBoxGroupList.Count; ++i) 
		{
			if(_checkBoxGroupList[i] == null)
				continue;
			
			_checkBoxGroupList[i].bClickPossible	= false;
			if(i == index)
			{
				if(_checkBoxGroupList[i].CheckOn != null)
					_checkBoxGroupList[i].CheckOn.SetActive(true);
				if(_checkBoxGroupList[i].CheckOff != null)
					_checkBoxGroupList[i].CheckOff.SetActive(false);
				if(_checkBoxGroupList[i].CheckClose != null)
					_checkBoxGroupList[i].CheckClose.SetActive(false);
				_checkBoxGroupList[i].bChecked		= true;
			}
			else
			{
				if(_checkBoxGroupList[i].CheckOn != null)
					_checkBoxGroupList[i].CheckOn.SetActive(false);
				if(_checkBoxGroupList[i].CheckOff != null)
					_checkBoxGroupList[i].CheckOff.SetActive(false);
				if(_checkBoxGroupList[i].CheckClose != null)
					_checkBoxGroupList[i].CheckClose.SetActive(true);
				_checkBoxGroupList[i].bChecked		= false;
			}
		}
	}
	private void SetCheckBoxObjState(UI_CheckBox obj, bool state)
	{
		bool bTrue	= true;
		if(obj == null)
			return;
		
		obj.bChecked		= (state == bTrue);
		
		if(obj.CheckOn != null)
			obj.CheckOn.SetActive(state == bTrue);
		if(obj.CheckOff != null)
			obj.CheckOff.SetActive(!state);
		if(obj.CheckClose != null)
			obj.CheckClose.SetActive(!state);
	}
	
	//! 버튼에 Send 시킨다.
	public void SetCheckBoxState(UI_CheckBox obj, bool isEvent = true)
	{
		for (int i=0; i<_checkBoxGroupList.Count; ++i)
		{
			_checkBoxGroupList[i].bClickPossible	= true;
			if (!isCheckBox)
			{
				// Radio mode: only the passed item ends up checked, and passing an item that is
				// not in the list unchecks all of them.
				SetCheckBoxObjState(_checkBoxGroupList[i], (_checkBoxGroupList[i] == obj));
			}
			else
			{
				if( _checkBoxGroupList[i] == obj )
				{
					SetCheckBoxObjState(_checkBoxGroupList[i], !_checkBoxGroupList[i].bChecked);
				}
			}
		}

		if(UpdateState != null)
		{
			if(isEvent)
				UpdateState();
		}
		
	}
	
	//! 직접 호출 시킴.
	public void SetCheckBoxState(int index, bool isEvent = true)
	{
		for (int i=0; i<_checkBoxGroupList.Count; ++i)
		{
			_checkBoxGroupList[i].bClickPossible = true;
			if (!isCheckBox) // 라디오 버튼이면 check는 1개만 존재
			{
				SetCheckBoxObjState(_checkBoxGroupList[i], (i == index));
			}
			else
			{
				// Check box mode reads index as a bitmask, bit i for item i: index 5 (binary 101)
				// checks items 0 and 2 and unchecks the rest.
				SetCheckBoxObjState(_checkBoxGroupList[i], ( (index & (1<<i)) == (1<<i)));
			}
		}

		if(UpdateState != null)
		{
			if(isEvent)
				UpdateState();
		}
	}
	
	//! check 된 버튼의 인덱스를 가져온다. 
	public int GetSelectCheckBoxIndex()
	{
		int checkBoxFlag = 0;
		for (int i=0; i<_checkBoxGroupList.Count; ++i)
		{
			if (!isCheckBox)
			{
				// Radio mode returns the first checked item's index, or -1 below when none is
				// checked.
				if (_checkBoxGroupList[i].bChecked)
					return i;	
			}
			else
			{
				if (_checkBoxGroupList[i].bChecked)
					checkBoxFlag |= (1 << (i&0x1f));

			}
		}
		return (!isCheckBox ? -1 : checkBoxFlag);
	}
	
	//! check 된 live object를 가져온다. 
	public GameObject GetSelectCheckBoxObj()
	{
		for (int i=0; i<_checkBoxGroupList.Count; ++i)
		{
			if (_checkBoxGroupList[i].bChecked)
				return _checkBoxGroupList[i].gameObject;
		}
		return null;
	}

	void OnDisable()
	{
		
	}

	public void AddItem(UI_CheckBox checkBox)
	{
		checkBoxGroupList.Add(checkBox);
	}

	public void SetClickPossible(int index, bool state)
	{
		if(index < 0 || _checkBoxGroupList.Count <= index)
			return;
		
		_checkBoxGroupList[index].bClickPossible = state;
	}
}
