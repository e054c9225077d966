/*
 * Relays animation events to the SmithDirecting given in Init; both calls do nothing until Init
 * has run.
 */
using UnityEngine;

public class SmithResult : MonoBehaviour {
	
	private SmithDirecting _smithDirecting;
	
	public void Init(SmithDirecting smithDirecting) {
		_smithDirecting = smithDirecting;
	}
	
	public void ShowCard() {
		if(null != _smithDirecting) {
			_smithDirecting.ExecuteOnShowResultAction();
		}
	}
	
	public void Finish() {
		if(null != _smithDirecting) {
			_smithDirecting.finished = true;
		}
	}
}
