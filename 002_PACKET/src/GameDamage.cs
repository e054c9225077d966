/*
 * Shows a floating damage number built from digit sprites, with an optional elemental number
 * beside it. SetBasic, SetSpecies and SetCritical choose a damage type from the hit kind and from
 * whether the target is an army. Active then hides every sprite, lays out the main number and the
 * elemental number, and shows the object. The shared NumberSprite and m_nLoop fields carry the
 * chosen sprite array and the digit count through each layout. OnTweensFinish hides the object
 * again.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;

public class GameDamage : MonoBehaviour
{
    /// <summary>
    /// The first three values are for non-army targets and the last three for army targets; every
    /// army variant uses red digit sprites.
    /// </summary>
    private enum DAMAGE_TYPE
    {
        Damage = 0,
        Damage_Species,
        Damage_Critical,

        Damage_Army,
        Damage_Species_Army,
        Damage_Critical_Army
    }
    
    public GameObject goNormal = null;
    public GameObject goNormalEffect = null;
    public GameObject goCritical = null;
    public GameObject goCriticalEffect = null;

    public UISprite[] NormalSprite = null;
    public UISprite[] CriticalSprite = null;
    public UISprite[] NormalElementalSprite = null;
    public UISprite[] CriticalElementalSprite = null;

    public int defaultOffset = 0;
    public int defaultCriticalOffset = 0;
    public int elementalOffset = 0;
    public int elementalCriticalOffset = 0;

    private UISprite[] NumberSprite = null;
    private int m_nLoop;
    private StringBuilder strBuilder = new StringBuilder();
    private DAMAGE_TYPE DamageType;

	void Start () 
	{
		
	}

    void OnTweensFinish()
    {
        gameObject.SetActive(false);
    }

    void Active(int damage, ElementalType elementalType, int elementalDamage)
    {
        // m_nLoop is zeroed before each layout because both layouts fill their sprite array
        // starting from the first slot.
        m_nLoop = 0;
        ActiveObj(false);

        SetNumber(damage);
        m_nLoop = 0;
        SetElementalNumber(elementalType, elementalDamage);
        gameObject.SetActive(true);
    }

    void ActiveObj(bool state)
    {
        goNormal.SetActive(state);
        goNormalEffect.SetActive(state);
        goCritical.SetActive(state);
        goCriticalEffect.SetActive(state);

        // All four sprite arrays are indexed with NormalSprite's length, so each must hold at
        // least that many sprites.
        for (int i = 0; i < NormalSprite.Length; ++i)
        {
            NormalSprite[i].gameObject.SetActive(state);
            CriticalSprite[i].gameObject.SetActive(state);
            NormalElementalSprite[i].gameObject.SetActive(state);
            CriticalElementalSprite[i].gameObject.SetActive(state);
        }
    }

    #region DAMAGE

    bool IsCritical(DAMAGE_TYPE type)
    {
        if (type == DAMAGE_TYPE.Damage_Critical ||
            type == DAMAGE_TYPE.Damage_Critical_Army)
            return true;

        return false;
    }

    void SetNumber(int damage)
    {
        int iDamage = damage;
        // Digit spacing is 26 for normal numbers and 38 for critical ones, unless the matching
        // inspector offset is non-zero, in which case that offset is used.
        int iOffset = 26;

        if (defaultOffset != 0)
        {
            iOffset = defaultOffset;
        }

        if (IsCritical(this.DamageType) == true)
        {
            NumberSprite = CriticalSprite;
            iOffset = 38;

            if (defaultCriticalOffset != 0)
            {
                iOffset = defaultCriticalOffset;
            }
        }
        else
        {
            NumberSprite = NormalSprite;            
        }

        // Digits are taken from least to most significant, one sprite each. At least one digit is
        // always written, so 0 shows as a single "0". If the number has more digits than the array
        // has sprites, the higher digits are not shown.
        while (true)
        {
            int iNumber = iDamage % 10;
            iDamage = iDamage / 10;

            strBuilder.Remove(0, strBuilder.Length);
            strBuilder.Append("num_");

            // The prefixes give names such as "num_red_7" for any army type, "num_yellow_7" for a
            // non-army critical, "num_type_7" for a non-army species hit and "num_7" otherwise.
            if (this.DamageType == DAMAGE_TYPE.Damage_Army ||
                this.DamageType == DAMAGE_TYPE.Damage_Species_Army ||
                this.DamageType == DAMAGE_TYPE.Damage_Critical_Army)
            {
                strBuilder.Append("red_");
            }
            else if (this.DamageType == DAMAGE_TYPE.Damage_Critical)
            {
                strBuilder.Append("yellow_");
            }
            else if (this.DamageType == DAMAGE_TYPE.Damage_Species)
            {
                strBuilder.Append("type_");
            }
            strBuilder.Append(iNumber.ToString());

            NumberSprite[m_nLoop].alpha = 1;
            NumberSprite[m_nLoop].spriteName = strBuilder.ToString();
            NumberSprite[m_nLoop].gameObject.SetActive(true);

            m_nLoop++;

            if (iDamage == 0)
                break;

            if (m_nLoop >= NumberSprite.Length)
                break;
        }

        // 중앙 정렬
        int positionX = (m_nLoop - 1) * 10;
        // Sprite 0 holds the lowest digit and sits furthest right. For 305 with spacing 26,
        // m_nLoop is 3 and positionX is 20, so the digits 5, 0 and 3 land at x = 20, -6 and -32.
        for (int i = 0; i < m_nLoop; ++i)
        {
            Vector3 position = NumberSprite[i].transform.localPosition;
            position.x = positionX - (i * iOffset);
            NumberSprite[i].transform.localPosition = position;
        }

        if (IsCritical(this.DamageType))
        {
            goCritical.SetActive(true);
            goCriticalEffect.SetActive(true);
        }
        else
        {
            goNormal.SetActive(true);
            goNormalEffect.SetActive(true);
        }
    }
    #endregion

    #region ELEMENTAL
    void SetElementalNumber(ElementalType elementalType, int elementalDamage)
    {
        int iDamage = elementalDamage;
        // Elemental spacing defaults to 20. Critical hits use elementalCriticalOffset only when it
        // is non-zero and otherwise keep the normal elemental spacing.
        int iOffset = 20;

        if (elementalOffset != 0)
        {
            iOffset = elementalOffset;
        }

        if (IsCritical(this.DamageType) == true)
        {
            NumberSprite = CriticalElementalSprite;

            if (this.elementalCriticalOffset != 0)
            {
                iOffset = elementalCriticalOffset;
            }
        }
        else
        {
            NumberSprite = NormalElementalSprite;
        }

        // When there is no element or no elemental damage, the parent of the chosen array's first
        // sprite is hidden, which takes the whole elemental number with it.
        if (elementalType == ElementalType.NONE ||
            elementalDamage == 0)
        {
            this.NumberSprite[0].transform.parent.gameObject.SetActive(false);
            return;
        }


        while (true)
        {
            int iNumber = iDamage % 10;
            iDamage = iDamage / 10;

            strBuilder.Remove(0, strBuilder.Length);
            strBuilder.Append("num_");
            strBuilder.Append(iNumber.ToString());

            NumberSprite[m_nLoop].alpha = 1;
            NumberSprite[m_nLoop].spriteName = strBuilder.ToString();
            NumberSprite[m_nLoop].gameObject.SetActive(true);

            // Only FIRE, ICE, WIND, LIGHT and DARK tint the digit; any other type leaves the
            // sprite's existing color.
            switch (elementalType)
            {
                case ElementalType.FIRE: NumberSprite[m_nLoop].color = Color.red; break;
                case ElementalType.ICE: NumberSprite[m_nLoop].color = Color.blue; break;
                case ElementalType.WIND: NumberSprite[m_nLoop].color = Color.green; break;
                case ElementalType.LIGHT: NumberSprite[m_nLoop].color = Color.yellow; break;
                case ElementalType.DARK: NumberSprite[m_nLoop].color = new Color(0.6f, 0, 1.0f); break;
            }

            m_nLoop++;

            if (iDamage == 0)
                break;

            if (NumberSprite.Length <= m_nLoop)
                break;
        }

        // 중앙 정렬
        int positionX = (m_nLoop - 1) * 10;
        // Uses the same placement as the main number: for 42 with spacing 20, positionX is 10 and
        // the digits 2 and 4 land at x = 10 and -10.
        for (int i = 0; i < m_nLoop; ++i )
        {
            Vector3 position = NumberSprite[i].transform.localPosition;
            position.x = positionX - (i * iOffset);
            NumberSprite[i].transform.localPosition = position;
        }

        // Shows the elemental group's parent after layout, undoing a hide left by an earlier call
        // that had no element.
        this.NumberSprite[0].transform.parent.gameObject.SetActive(true);
    }

    #endregion

    /// <summary>
    /// Any actor type other than ARMY uses the non-army variant; SetSpecies and SetCritical follow
    /// the same pattern with their own types.
    /// </summary>
    public void SetBasic(ActorType type, int damage, ElementalType elementalType, int elementalDamage )
    {
        switch (type)
        {
            case ActorType.ARMY: DamageType = DAMAGE_TYPE.Damage_Army; break;
            default: DamageType = DAMAGE_TYPE.Damage; break;
        }

        Active(damage, elementalType, elementalDamage );
    }

    public void SetSpecies(ActorType type, int damage, ElementalType elementalType, int elementalDamage)
    {
        switch (type)
        {
            case ActorType.ARMY: DamageType = DAMAGE_TYPE.Damage_Species_Army; break;
            default: DamageType = DAMAGE_TYPE.Damage_Species; break;
        }

        Active(damage, elementalType, elementalDamage);
    }

    public void SetCritical(ActorType type, int damage, ElementalType elementalType, int elementalDamage)
    {
        switch (type)
        {
            case ActorType.ARMY: DamageType = DAMAGE_TYPE.Damage_Critical_Army; break;
            default: DamageType = DAMAGE_TYPE.Damage_Critical; break;
        }

        Active(damage, elementalType, elementalDamage);
    }

}
