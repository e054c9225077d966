/*
 * Drives a smithing presentation. Init stores the outcome, the resulting equipment and two
 * one-shot callbacks, sizes the shown stones and cards, and links a child SmithResult back to this
 * object. SmithResult later fires the show-result callback and then sets finished, which passes
 * equipData to the finish callback. The camera's field of view is widened in portrait and is
 * re-applied on enable and on each orientation change reported by RotationManager.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SmithDirecting : MonoBehaviour {
	public enum Result {
		NONE,
		SUCCESS,
		GREAT,
		PERFECT,
		FAIL,
	}

	public bool _finished = false;
	public bool finished {
		get {
			return _finished;
		}
		// Setting true when already true returns early, and each callback is cleared before it is
		// invoked, so it runs at most once per Init, even if it sets finished again itself.
		set {
			if(true == value && true == _finished) return;

			_finished = value;

			if(true == _finished) {
				var action = _onFinished;
				_onFinished = null;
				if(null != action) {
					action(equipData);
				}
			}
		}
	}
	public EquipData equipData { get; set; }
	public Result result { get; set; }
	
	public GameObject resultSuccess;
	public GameObject resultGreat;
	public GameObject resultPerfect;
	public GameObject resultFail;

	public List<GameObject> cards;
	public List<GameObject> stones;	

	private System.Action<EquipData> _onFinished;
	private System.Action<EquipData> _onShowResult;

	private Camera smithCamera;
	private float fovLandscape;

	private void OnEnable() {
		RotationManager.Instance.OnOrientationChanged += OnOrientationChanged;
		OnOrientationChanged();
	}
	private void OnDisable() {
		RotationManager.Instance.OnOrientationChanged -= OnOrientationChanged;
	}
	
	public void Init(EquipData resultEquipData, int extraCardCount, int ingredientCount, Result result, System.Action<EquipData> onShowResult, System.Action<EquipData> onFinished) {
		finished		= false;
		this.result		= result;
		equipData		= resultEquipData;
		_onFinished		= onFinished;
		_onShowResult	= onShowResult;

		smithCamera = GetComponentInChildren<Camera>();
		// The camera's field of view at Init is kept as the landscape value; before Init,
		// smithCamera is null and OnOrientationChanged does nothing.
		fovLandscape = smithCamera.fieldOfView;

		OnOrientationChanged();

		var smithResult = GetComponentInChildren<SmithResult>();
		if(null != smithResult) {
			smithResult.Init(this);
		}

		ActiveStone(ingredientCount);

		// For example, extraCardCount 2 shows the first 3 cards; a count larger than the list just
		// shows all of them.
		ActivateCard(extraCardCount + 1); //ベースが１枚＋対象の追加オプション数
	}
	
	public void SetResult(Result result) {
		
		// SetResult is not called by Init. NONE hides all four objects, and each other value shows
		// only its own.
		switch(result) {
		case Result.NONE: //表示しない。
			resultSuccess.SetActive(false);
			resultGreat.SetActive(false);
			resultPerfect.SetActive(false);
			resultFail.SetActive(false);
			break;
		case Result.SUCCESS:
			resultSuccess.SetActive(true);
			resultGreat.SetActive(false);
			resultPerfect.SetActive(false);
			resultFail.SetActive(false);
			break;
		case Result.GREAT:
			resultSuccess.SetActive(false);
			resultGreat.SetActive(true);
			resultPerfect.SetActive(false);
			resultFail.SetActive(false);
			break;
		case Result.PERFECT:
			resultSuccess.SetActive(false);
			resultGreat.SetActive(false);
			resultPerfect.SetActive(true);
			resultFail.SetActive(false);
			break;
		case Result.FAIL:
			resultSuccess.SetActive(false);
			resultGreat.SetActive(false);
			resultPerfect.SetActive(false);
			resultFail.SetActive(true);
			break;
		}
	}
	
	public void ActiveStone(int count) {
		for(int i = 0; i < stones.Count; ++i) {
			// Shows the first count stones and hides the rest; a count of zero or less hides all
			// of them.
			stones[i].SetActive(i < count);
		}
	}
	
	public void ActivateCard(int count) {
		for(int i = 0; i < cards.Count; ++i) {
			cards[i].SetActive(i < count);
		}
	}
	
	public void ExecuteOnShowResultAction() {
		var action = _onShowResult;
		_onShowResult = null;
		if(null != action) {
			action(equipData);
		}
	}

	public void OnOrientationChanged() {
		if(null != smithCamera) {
			// Portrait adds 45 degrees, so a landscape view of 30 becomes 75.
			smithCamera.fieldOfView = RotationManager.Instance.isLandscape ? fovLandscape : fovLandscape + 45.0f;
		}
	}
}
