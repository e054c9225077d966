using UnityEngine;

/// <summary>
/// The back of one gacha card; it is turned over (scaled away) and hidden to reveal the result.
/// </summary>
public class GachaCardEffect : MonoBehaviour
{
    public void ShowCard()
    {
        gameObject.SetActive(true);
    }

    public void HideCard()
    {
        gameObject.SetActive(false);
    }
}
