/*
 * Player data used during the tutorial: IsTutorial reports true, and four tutorial tuning values
 * are stored and returned through overridden setters and getters. The rates start at 1 and the
 * regen bonuses at 0 until a setter changes them.
 */
using UnityEngine;

public class TutorialPlayerData : PlayerData 
{
	int			       m_tutorialStaminaRegenBonus = 0;
	int			       m_tutorialHpRegenBonus = 0;
	int   		       m_tutorialHpRate = 1;
	int			       m_tutorialStaminaRate = 1;
	
	public override bool IsTutorial()
	{
		return true;
	}
	
	public override void SetTutorialHpRate(int rate)									{ m_tutorialHpRate = rate; }
	public override void SetTutorialStaminaRate(int rate)								{ m_tutorialStaminaRate = rate; }
	public override void SetTutorialStaminaRegenBonus(int add)							{ m_tutorialStaminaRegenBonus = add; }
	public override void SetTutorialHpRegenBonus(int add)								{ m_tutorialHpRegenBonus = add; } 	
		
	public override int GetTutorialHpRate()												{ return m_tutorialHpRate; }
	public override int GetTutorialStaminaRate()										{ return m_tutorialStaminaRate; }
	public override int GetTutorialStaminaRegenBonus()									{ return m_tutorialStaminaRegenBonus; }
	public override int GetTutorialHpRegenBonus()										{ return m_tutorialHpRegenBonus; }
}
