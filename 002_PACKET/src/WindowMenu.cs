/*
 * Handles the one-hand and two-hand option clicks. Choosing either one hides the other option's
 * check mark.
 */
using UnityEngine;

public class WindowMenu : MonoBehaviour
{
	public UISprite oneHandCheck;
	public UISprite twoHandCheck;

	private void OnEnable()
	{
		
	}

	public void OnClickOneHand()
	{
		twoHandCheck.gameObject.SetActive(false);
	}

	public void OnClickTwoHand()
	{
		oneHandCheck.gameObject.SetActive(false);
	}
}
