/*
 * Declares four plain enums and no methods. No member sets an explicit number, so each member
 * takes its position from zero. Inserting, removing or reordering a member therefore shifts the
 * value of every member after it.
 */
using UnityEngine;

/// <summary>
/// Event members come first, from EventStart to EventEnd, followed by the Currency members. For
/// example, EventEnd is 29 and CurrencyCostStart is 30.
/// </summary>
public enum AnalyticsType
{
    EventStart,
    EventTutorialStart1,
    EventTutorialDoorA1,
    EventTutorialDoorA2,
    EventTutorialDefence1,
    EventTutorialDefence2,
    EventTutorialDoorA3,
    EventTutorialDead1,
    EventTutorialGet,
    EventTutorialCost,
    EventTutorialCharacter,
    EventTutorialSelect,
    EventTutorialStart2,
    EventTutorialShot1,
    EventTutorialShot2,
    EventTutorialDoorB1,
    EventTutorialDead2,
    EventStartCharacter,         
    EventStartQuest,          
    EventGachaInto,
    EventGachaCost,
    EventAdConfirm,  
    EventAdClick,    
    EventAdCancel,   
    EventAdFinish,   
    EventAdFailed,  
    EventReviveDialog, 
    EventReviveTimeout,
    EventHeroUse,
    EventEnd,
	CurrencyCostStart, 
	CurrencyCostGacha, 
    CurrencyEarnStart, 
	CurrencyEarnQuest, 
	CurrencyEarnGame, 
	CurrencyEarnBuy,
    CurrencyEarnAd, 
	CurrencyEarnActivity, 
	CurrencyEarnSocial,
}


public enum RewardType
{
	Coin,           
    Player,       
}

/// <summary>
/// There are eighteen members, running from NoTutorial at 0 to QuickNotice at 17.
/// </summary>
public enum CheatSwitchType
{
	NoTutorial,        
	BossSequence,      
	OneHitKill,        
	NoDamage,        
	NoCollapse,        
	ShowFragment,       
	CustomDifficulty,    
	NoSecret,         
	QuickQuest,       
	QuestSequence,    
	UnlockAllHeros,   
	NoPay,          
	AdPass,         
	QuickGift,        
	GiftHero,        
	SameGacha,        
	QuickAnimation,   
	QuickNotice,      
}

public enum LevelUpRewardType
{
    /// <summary>
    /// Unknown is 0, so default(LevelUpRewardType) and an unset field of this type both read as
    /// Unknown.
    /// </summary>
    Unknown,
    Costume,
    Ability,
    Power,
    Damage,
    Attack,
    Health,
    Range,
    Speed,
    Defense,
    Pet,
    Movement,
    Weapon
}
