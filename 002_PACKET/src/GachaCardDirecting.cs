using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gacha draw scene: the card backs (Card1..CardN) dealt out, their glow by best rank, and
/// whether a tap may go on to the next step (not while the deal animation runs).
/// </summary>
public class GachaCardDirecting : MonoBehaviour
{
    private const float DEAL_TIME = 1.0f;
    private const int MAX_CARD = 11;

    private readonly List<GachaCardEffect> _cards = new List<GachaCardEffect>();
    private GameObject _cardEffectObj;
    private GameObject _loopObj;
    private float _lockRemain;

    /// <summary>Taps are ignored while the cards are being dealt.</summary>
    public bool canTouch
    {
        get { return _lockRemain <= 0f; }
    }

    private void Bind()
    {
        if (_cards.Count > 0)
        {
            return;
        }

        for (int i = 0; i < MAX_CARD; ++i)
        {
            Transform tf = transform.Find("Cards/Card" + (i + 1));
            GachaCardEffect card = tf.GetComponent<GachaCardEffect>();
            if (card == null)
            {
                card = tf.gameObject.AddComponent<GachaCardEffect>();
            }
            _cards.Add(card);
        }

        _cardEffectObj = transform.Find("CardEffect").gameObject;
        _loopObj = transform.Find("Loop").gameObject;
    }

    /// <summary>Deals the cards for a draw from the gacha shop.</summary>
    public void Init(WindowGachaShop window)
    {
        Deal();
    }

    /// <summary>Deals the cards for a draw opened from an item (a gacha ticket).</summary>
    public void InitByPopup(PopupEtcItemInfo popup)
    {
        Deal();
    }

    private void Deal()
    {
        Bind();
        _lockRemain = DEAL_TIME;
        for (int i = 0; i < _cards.Count; ++i)
        {
            _cards[i].ShowCard();
        }

        _cardEffectObj.SetActive(false);
        _loopObj.SetActive(true);
    }

    void Update()
    {
        if (_lockRemain > 0f)
        {
            _lockRemain -= Time.unscaledDeltaTime;
        }
    }

    public GachaCardEffect GetCard(int index)
    {
        Bind();
        return index >= 0 && index < _cards.Count ? _cards[index] : null;
    }

    public void HideCard(int index)
    {
        GachaCardEffect card = GetCard(index);
        if (card != null)
        {
            card.HideCard();
        }
    }

    public void ShowCardEffect(bool show)
    {
        Bind();
        _cardEffectObj.SetActive(show);
    }

    public void ResetLoopAnimation()
    {
        Bind();
        _loopObj.SetActive(false);
        _loopObj.SetActive(true);
    }

    /// <summary>The reveal is over; the glow of the best rank drawn stays on.</summary>
    public void EndAnimation(int bestRank)
    {
        Bind();
        _lockRemain = 0f;
        _cardEffectObj.SetActive(Rank2EffectIndex(bestRank) > 0);
    }

    /// <summary>Effect strength by equipment rank: ranks 1-3 plain, 4 silver, 5 gold, 6 and up rainbow.</summary>
    public int Rank2EffectIndex(int rank)
    {
        if (rank >= 6) return 3;
        if (rank == 5) return 2;
        if (rank == 4) return 1;
        return 0;
    }
}
