/*
 * Models one collectible student: its identity, stat blocks, learned abilities, status effects and
 * timed boosts, plus the rules for combat, healing and leveling. Both constructors go through
 * Initialize, which builds a level-1 student; the string constructor then lays saved level,
 * experience, stats, abilities and effects over a template fetched from DAL. Stat growth is
 * incremental: each level adds random rolls to CurrentStats and MaxStats. Changes to effects,
 * boosts or stats are followed by CalculateSecondaryStats so Accuracy, Dodge and Mitigation stay
 * in step. Leveling can hand off to GameState for rank-ups and ability replacement, then resume
 * through RankUp or ContinueLevelUpPostRankUp.
 */
using UnityEngine;
using System.Collections.Generic;

public class Student
{
	/// <summary>
	/// GainExperience stops accepting experience once Level equals this cap.
	/// </summary>
	private const int MAX_LEVEL = 40;
	/// <summary>
	/// Per-stat scale values (1, 2 or 3 in the formulas below) that drive every level-up roll;
	/// RankUp replaces them with the target's.
	/// </summary>
	private Stats _baseStats;
	/// <summary>
	/// Filled lazily by FrontFacingSprite and destroyed by UnloadSprites.
	/// </summary>
	private Sprite _frontSprite;
	private Sprite _backSprite;


	public Student ( int in_id, string in_name, StudentTypes in_type, int in_rankUpLevel,
	                 int in_rankUpStudentID, Stats in_stats, int in_XPGain,
	                 Dictionary<int,List<Ability>> in_abilities, string in_spriteName,
	                 string in_description )
	{
		Initialize( in_id, in_name, in_type, in_rankUpLevel, in_rankUpStudentID,
		            in_stats, in_XPGain, in_abilities, in_spriteName, in_description );
	}


	/// <summary>
	/// Rebuilds a saved student from '_'-separated fields: id, level, experience, next-level
	/// threshold, current stats, max stats, ability list, status list. The last two each carry one
	/// wrapping character at each end, which Substring strips before splitting on ','.
	/// </summary>
	public Student ( string in_serializedProperties )
	{
		string[] p = in_serializedProperties.Split( '_' );
		int id = System.Convert.ToInt32( p[0] );
		// The template supplies the data that is not saved: name, type, base stats, ability map,
		// sprite and description.
		Student s = DAL.GetStudentByID( id ); // Load default ( level 1 ) value

		int level = System.Convert.ToInt32( p[1] );
		int experience = System.Convert.ToInt32( p[2] );
		int nextLevelExperience = System.Convert.ToInt32( p[3] );
		Stats currentStats = new Stats( p[4] );
		Stats maxStats = new Stats( p[5] );
		List<Ability> knownAbilities = new List<Ability>();
		string abilities = p[6].Substring( 1, p[6].Length - 2 );
		string[] abilityIDs = abilities.Split( new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries );	
		foreach ( string ability in abilityIDs )
			knownAbilities.Add( DAL.GetAbilityByID( System.Convert.ToInt32( ability ) ) );
		

		List<StatusEffect> statusEffects = new List<StatusEffect>();
		{
			string status = p[7].Substring( 1, p[7].Length - 2 );
			if ( status.Length > 0 )
			{
				string[] effects = status.Split( ',' );
				// Status entries have the form type-duration-intensity; the list is parsed only
				// when the first entry contains '-', otherwise no effects are restored.
				if ( effects[0].Contains( "-" ) )
				{
					foreach ( string effect in effects )
					{
						string[] e = effect.Split( '-' );
						StatusTypes type = (StatusTypes)System.Convert.ToInt32( e[0] );
						int duration = System.Convert.ToInt32( e[1] );
						int intensity = System.Convert.ToInt32( e[2] );
						StatusEffect se = new StatusEffect( type, duration, intensity );
						statusEffects.Add( se );
					}
				}
			}

			// Initialize rolls fresh level-1 stats; the lines below overwrite them with the saved
			// level, experience and stat blocks.
			Initialize( id, s.Name, s.Type, s.RankUpLevel, s.RankUpStudentID,
			            s._baseStats, s.XPGain, s.AbilitiesMap, s.SpriteName,
                        s.Description );
			Level = level;
			Experience = experience;
			NextLevelExperience = nextLevelExperience;
			CurrentStats = currentStats;
			MaxStats = maxStats;
			// Recomputes the default ability set for the restored level so it can be compared with
			// the saved one.
			DetermineStartingAbilities();
			// When the counts match, saved abilities win slot by slot. When more were saved, the
			// saved list replaces the default. When fewer were saved, the default is kept; for
			// example, 3 saved against 4 default keeps the 4 default.
			if ( knownAbilities.Count == KnownAbilities.Count ) // If the max number of abilities are known
			{
				for ( int i = 0; i < knownAbilities.Count; i++ )	
				{
					if ( knownAbilities[i].ID != KnownAbilities[i].ID ) // If the ability loaded from the DB is different than serialized ability
					{
						KnownAbilities[i] = knownAbilities[i]; // Use the serialized ability
					}
				}
			}
			else if ( knownAbilities.Count > KnownAbilities.Count )
			{
				KnownAbilities = knownAbilities;
			}
			StatusEffects = statusEffects;
			// Needed because the restored CurrentStats and effects such as Blind feed Accuracy,
			// Dodge and Mitigation.
			CalculateSecondaryStats();
		}
	}


	public int ID { get; private set; }
	public string Name { get; private set; } // The name of this student
	public int Level { get; private set; } // The student's level
	public int Experience { get; private set; }
	public int NextLevelExperience { get; private set; }
	public StudentTypes Type { get; private set; }
	public bool CanRankUp { get; private set; }
	public int RankUpLevel { get; private set; }
	public int RankUpStudentID { get; private set; }
	public Stats MaxStats { get; private set; } // The student's stats at their current level
	public Stats CurrentStats { get; private set; } // The student's stats during combat
	public int CurrentHealth { get { return CurrentStats.Health; } }
	public int MaxHealth { get { return MaxStats.Health; } }
	public int XPGain { get; private set; }
	public float Accuracy { get; private set; }
	public float Dodge { get; private set; }
	public float Mitigation { get; private set; }
	public List<Ability> KnownAbilities { get; private set; }
	public List<Ability> Abilities { get { return KnownAbilities; } }
	public Dictionary<int,List<Ability>> AbilitiesMap { get; private set; } // The map of abilities that can be learned
	public bool IsDead { get { return CurrentHealth <= 0; } }
	public List<StatusEffect> StatusEffects { get; private set; }
	public string SpriteName { get; private set; }

	/// <summary>
	/// Loaded on first access from SpriteName; the flag passed to DAL.LoadSprite is true here and
	/// false for the back sprite.
	/// </summary>
	public Sprite FrontFacingSprite
	{
		get
		{
			if( _frontSprite == null )
			{
				_frontSprite = DAL.LoadSprite( SpriteName, true );
			}
			return _frontSprite;
		}
	}

	public Sprite BackFacingSprite
	{
		get
		{
			if( _backSprite == null )
			{
				_backSprite = DAL.LoadSprite( SpriteName, false );
			}
			return _backSprite;
		}
	}

	public string Description { get; private set; }


	/// <summary>
	/// Sets identity and template data, then builds the level-1 state. Rank-up fields are filled
	/// only when in_rankUpStudentID is 1 or more; otherwise CanRankUp stays false.
	/// </summary>
	private void Initialize ( int in_id, string in_name, StudentTypes in_type, int in_rankUpLevel,
	                          int in_rankUpStudentID, Stats in_stats, int in_XPGain,
	                          Dictionary<int,List<Ability>> in_abilities, string in_spriteName,
	                          string in_description )
	{
		ID = in_id;
		Name = in_name;
		Type = in_type;
		// Level must be 1 before DetermineStartingAbilities so that map entries keyed at 1 or
		// lower are learned.
		Level = 1;
		if ( in_rankUpStudentID >= 1 )
		{
			CanRankUp = true;
			RankUpLevel = in_rankUpLevel;
			RankUpStudentID = in_rankUpStudentID;
		}
		_baseStats = in_stats;
		MaxStats = new Stats();
		CurrentStats = new Stats();
		XPGain = in_XPGain;
		AbilitiesMap = in_abilities;
		SpriteName = in_spriteName;
		Description = in_description;
		StatusEffects = new List<StatusEffect>();
		_activeBoosts = new List<Boost>();
		DetermineStartingAbilities();
		// Resetting to 0 makes SetLevel(1) run IncreaseStatsForLevelUp exactly once. That gives
		// the new Stats blocks their first level of growth and sets NextLevelExperience to 4.
		Level = 0;
		SetLevel( 1 );
	}


	// Perform attack and display results in combat log
	public void PerformAttack( int in_abilityIndex, ref Student in_defender )
	{
		if ( HasEffect( StatusTypes.Stun ) )
		{
			Message m = new Message( "" + Name + " is stunned and cannot attack!" );
			GUIState.AddCombatMessage( m ); // Notify in combat log
		}
		else if ( HasEffect( StatusTypes.Disorient ) )
		{
			// Random.value > 0.5 confuses the student about half the time. Within that, > 0.4
			// means a harmless flail (about 60%) and the rest is a self-hit.
			if ( Random.value > 0.5f ) // If they are confused this turn
			{
				GUIState.AddCombatMessage( new Message( "" + Name + " is confused!" ) );
				if ( Random.value > 0.4f ) // If they miss hitting themselves
				{
					GUIState.AddCombatMessage( new Message( "" + Name + " flails blindly in confusion." ) );
				}
				else // They hit themselves
				{
					// Self-hit damage is the student's own Attack reduced by its own Mitigation as
					// a percent, rounded up and at least 1. For example, Attack 20 with Mitigation
					// 25 gives ceil(20 * 0.75) = 15.
					int damage = Mathf.CeilToInt( CurrentStats.Attack * ( 1.0f - Mitigation / 100.0f ) );
					if ( damage < 1 )
					{
						damage = 1;
					}
					GUIState.AddCombatMessage( new Message( "" + Name + " is confused! " + Name + " punches themselves!" ) );
					TakeDamage( damage );
				}
			}
			else
			{
				KnownAbilities[in_abilityIndex].PerformAttack( this, ref in_defender ); // Perform given attack
			}
		}
		else
		{
			KnownAbilities[in_abilityIndex].PerformAttack( this, ref in_defender ); // Perform given attack
		}
	}


	// Take damage from attack. Takes int damage, ensures that health will not drop below 0
	public void TakeDamage( int in_amount )
	{
		CurrentStats.Health -= in_amount;
		if ( CurrentHealth <= 0 ) // Ensure health never goes below 0
		{
			CurrentStats.Health = 0;
		}
	}


	// Heal the student. Does not exceed max health
	public void Heal ( int in_amount )
	{
		CurrentStats.Health += in_amount;
		if ( CurrentHealth > MaxHealth ) // Ensure health does not go above max
		{
			CurrentStats.Health = MaxHealth;
		}
	}

	// Heal the student to full health
	public void HealFull ()
	{
		CurrentStats.Health = MaxStats.Health;
	}


	/// <summary>
	/// Gives back speed taken by any Cripple before clearing, so Speed returns to its value before
	/// the effect, then recalculates because a Blind may have been removed.
	/// </summary>
	public void RemoveAllStatusEffects()
	{
		// Remove crippled effect if applicable
		foreach ( StatusEffect effect in StatusEffects )
		{
			if ( effect.Type == StatusTypes.Cripple )
			{
				CurrentStats.Speed += effect.Intensity; // Restore speed
			}
		}

		// Remove all, then recalculate status effects
		StatusEffects.Clear();
		CalculateSecondaryStats();
	}


	public void ApplyStatusEffect ( StatusEffect in_effect )
	{
		// Replacing through RemoveEffect undoes an old Cripple's speed loss first, so repeated
		// Cripples lower Speed only by the newest intensity.
		if ( HasEffect( in_effect.Type ) ) // If this student already has the status effect
		{
			RemoveEffect( in_effect.Type ); // Remove the old status effect
		}
		StatusEffects.Add( in_effect );

		switch ( in_effect.Type )
		{
		case StatusTypes.Blind:
			{} break;
		case StatusTypes.Cripple:
			{
				// Cripple is the only effect here that changes a stat directly; RemoveEffect,
				// RemoveAllStatusEffects and wearing off each undo it.
				CurrentStats.Speed -= in_effect.Intensity;
			} break;
		case StatusTypes.Disorient:
			{} break;
		case StatusTypes.Stun:
			{} break;
		case StatusTypes.Wound:
			{} break;
		}
		// Blind lowers Accuracy through this recalculation.
		CalculateSecondaryStats();
	}


	// Check to see if this student has a given status effect
	public bool HasEffect( StatusTypes in_effectType )
	{
		foreach ( StatusEffect effect in StatusEffects )
		{
			if ( effect.Type == in_effectType )
			{
				return true;
			}
		}
		return false;
	}


	// Remove a status effect
	public void RemoveEffect( StatusTypes in_effectType )
	{
		// Removes only the first matching effect; ApplyStatusEffect keeps at most one of each
		// type.
		for ( int i = 0; i < StatusEffects.Count; i++ )
		{
			if ( StatusEffects[i].Type == in_effectType )
			{
				if ( in_effectType == StatusTypes.Cripple )
				{
					CurrentStats.Speed += StatusEffects[i].Intensity; // Restore speed
				}
				StatusEffects.RemoveAt( i );
				break;
			}
		}
	}


	// Attacks with a random ability for now
	public void CombatAI ( ref Student in_opponent )
	{
		// Random.Range with int arguments excludes the maximum, so every known ability index can
		// be picked.
		int ability = Random.Range( 0, KnownAbilities.Count );
		PerformAttack( ability, ref in_opponent );
	}


	public void UpdateStatusEffects()
	{
		if ( StatusEffects.Count > 0 ) // Check if this student has any status effects
		{
			List<int> removeThese = new List<int>();
			for ( int i = 0; i < StatusEffects.Count; i++ ) // Then decrement them each (all of them)
			{
				bool wearsOff = false;
				// Expired indices are gathered in ascending order and removed after the loop, so
				// no entry is skipped while iterating.
				StatusEffects[i].Decrement();
				if ( StatusEffects[i].Counter <= 0 )
				{
					removeThese.Add( i );
					wearsOff = true;
					// Reset runs before the Wound and wear-off checks below, which still read Type
					// and Intensity.
					StatusEffects[i].Reset();
				}

				// Wound deals its intensity on every tick, including the tick on which it expires.
				if ( StatusEffects[i].Type == StatusTypes.Wound ) // Bleeding
				{
					TakeDamage( StatusEffects[i].Intensity );
					GUIState.AddCombatMessage( new Message( "" + Name + " gushes blood!" ) );
                }

				if ( wearsOff )
				{
					switch ( StatusEffects[i].Type )
					{
					case StatusTypes.Blind:
						{
							GUIState.AddCombatMessage( new Message( Name,
							                                        StaticStrings.StatusEffect.WearsOff_Blind ) );
						} break;
					case StatusTypes.Cripple:
						{
							CurrentStats.Speed += StatusEffects[i].Intensity;
							GUIState.AddCombatMessage( new Message( Name,
		                                                           StaticStrings.StatusEffect.WearsOff_Cripple ) );
						} break;
					case StatusTypes.Disorient:
						{
							GUIState.AddCombatMessage( new Message( Name,
		                                                           StaticStrings.StatusEffect.WearsOff_Disorient ) );
						} break;
					case StatusTypes.Stun:
						{
							GUIState.AddCombatMessage( new Message( Name,
		                                                           StaticStrings.StatusEffect.WearsOff_Stun ) );
						} break;
					case StatusTypes.Wound:
						{
							GUIState.AddCombatMessage( new Message( Name,
		                                                           StaticStrings.StatusEffect.WearsOff_Wound ) );
						} break;
					}
				}
					
			}

			// Removing from the highest stored index down keeps the remaining stored indices
			// valid.
			for ( int i = removeThese.Count - 1; i >= 0; i-- )
			{
				StatusEffects.RemoveAt( removeThese[i] );
			}
			CalculateSecondaryStats();
		}
	}


	// Used on construction and for rank-ups
	public void DetermineStartingAbilities ()
	{
		// Rebuilds from scratch for the current Level, taking every map entry keyed at or below it
		// in dictionary enumeration order. Past four abilities, later ones overwrite slots
		// round-robin from slot 0: with A to F eligible, the result is E, F, C, D.
		KnownAbilities = new List<Ability>();
		int swapIndex = 0;
		foreach ( KeyValuePair<int,List<Ability>> abilities in AbilitiesMap )
		{
			if ( abilities.Key <= Level )
			{
				foreach ( Ability ability in abilities.Value )
				{
					if ( KnownAbilities.Count >= 4 ) // Ensure we do not exceed 4 abilities
					{
						KnownAbilities[swapIndex] = ability;
						swapIndex++;
						if ( swapIndex >= KnownAbilities.Count ) // Loop back around
						{
							swapIndex = 0;
						}
					}
					else
					{
						KnownAbilities.Add( ability );
					}
				}
			}
		}
	}


	// Stats are always calculated from base + level
	private void CalculateStats ( int in_level, Stats in_stats )
	{
		// Recomputes both blocks directly from level and scale, so current values, health
		// included, return to full. Health uses the same curve multiplied by 10.
		MaxStats = new Stats();
		CurrentStats = new Stats();
		CurrentStats.Attack = MaxStats.Attack = (int)PerformStatFormula( in_level, in_stats.Attack );
		CurrentStats.Defense = MaxStats.Defense = (int)PerformStatFormula( in_level, in_stats.Defense );
		CurrentStats.Special = MaxStats.Special = (int)PerformStatFormula( in_level, in_stats.Special );
		CurrentStats.Speed = MaxStats.Speed = (int)PerformStatFormula( in_level, in_stats.Speed );
		CurrentStats.Health = MaxStats.Health = (int)( PerformStatFormula( in_level, in_stats.Health ) * 10.0f );
	}


	// Statistic scale is either low = 1, average = 2, or high = 3
	private float PerformStatFormula ( int in_level, int in_stat )
	{
		// Scale 1 grows as level^0.9, scale 2 linearly and scale 3 as level^1.1; any other value,
		// or a non-positive result, gives 1. At level 10, scale 1 gives about 7.94 and scale 3
		// about 12.59, which the int casts truncate to 7 and 12.
		float result = 0.0f;
		if ( in_stat == 1 ) // Low stat
		{
			result = Mathf.Pow( in_level, 0.9f );
		}
		else if ( in_stat == 2 ) // Average stat
		{
			result = in_level;
		}
		else if ( in_stat == 3 ) // High stat
		{
			result = Mathf.Pow( in_level, 1.1f );
		}
		if ( result <= 0.0f )
		{
			result = 1.0f;
		}
		return result;
	}


	/// <summary>
	/// Accuracy is 0.5·Attack + 0.35·Speed, cut by 10% under Blind; Attack 20 and Speed 10 give
	/// 13.5, or 12.15 when blind. Dodge and Mitigation copy Speed and Defense, and PerformAttack
	/// reads Mitigation as a percentage.
	/// </summary>
	public void CalculateSecondaryStats ()
	{
		Accuracy = 0.5f * CurrentStats.Attack + 0.35f * CurrentStats.Speed;
		if ( HasEffect( StatusTypes.Blind ) )
		{
			Accuracy *= 0.9f;
		}
		Dodge = CurrentStats.Speed;
		Mitigation = CurrentStats.Defense;
	}


	/// <summary>
	/// Cumulative threshold, the sum of 4·i² for i = 1 to level: level 1 needs 4, level 2 needs 20
	/// and level 3 needs 56. Level 0 or below gives 0.
	/// </summary>
	private int CalculateNextLevelExperience( int in_level )
	{
		int sum = 0;
		for ( int i = 1; i <= in_level; i++ )
		{
			sum += i*i*4;
		}
		return sum;
	}


	/// <summary>
	/// Normal level-ups add only abilities keyed exactly at the new Level. With in_randomize, every
	/// entry at or below Level is offered, so a generated student fills its slots.
	/// </summary>
	private void CalculateAbilities ( bool in_randomize = false )
	{
		foreach ( KeyValuePair<int,List<Ability>> abilities in AbilitiesMap )
		{
			bool addAbilities = false;
			if ( in_randomize && abilities.Key <= Level )
			{
				addAbilities = true;
			}
			else if ( abilities.Key == Level )
			{
				addAbilities = true;
			}
			if ( addAbilities )
			{
				foreach ( Ability ability in abilities.Value )
				{
					AddAbility( ability, in_randomize );
				}
			}
		}
	}


	/// <summary>
	/// Names identify duplicates, so an ability already known is ignored. With four known, a
	/// randomized student overwrites a random slot (Random.Range(0, 4) yields 0 to 3). Otherwise
	/// the choice goes to GameState.SelectAbilityForReplace and nothing changes here.
	/// </summary>
	public void AddAbility ( Ability in_ability, bool in_randomize = false )
	{
		bool doesExist = false;
		foreach ( Ability ability in KnownAbilities )
		{
			if ( ability.Name.Equals( in_ability.Name ) )
			{
				doesExist = true;
			}
		}

		if ( !doesExist )
		{
			if ( KnownAbilities.Count < 4 )
			{
				KnownAbilities.Add( in_ability );
			}
			else
			{
				if ( in_randomize )
				{
					int index = Random.Range( 0, 4 );
					KnownAbilities[index] = in_ability;
				}
				else
				{
					// Shift focus to Battle Screen to let the player decide which ability to replace
					GameState.SelectAbilityForReplace( this, in_ability );
				}
			}
		}
	}


	/// <summary>
	/// Boosts currently applied; UpdateBoosts or EndAllBoosts must subtract each one again.
	/// </summary>
	private List<Boost> _activeBoosts;

	/// <summary>
	/// Applies each stat named in StatsToIncrease by the amount at the same index of
	/// IncreaseAmounts. Health raises both current and max, the other stats only CurrentStats, and
	/// unrecognized names are ignored.
	/// </summary>
	public void BoostStat( Boost in_boost )
	{
		_activeBoosts.Add( in_boost );
		for ( int i = 0; i < in_boost.StatsToIncrease.Length; i++ )
		{
			string stat = in_boost.StatsToIncrease[i];
			int amount = in_boost.IncreaseAmounts[i];
			switch( stat )
			{
			case "health":
				CurrentStats.Health += amount;
				MaxStats.Health += amount;
				break;
			case "attack":
				CurrentStats.Attack += amount;
				break;
			case "defense":
				CurrentStats.Defense += amount;
				break;
			case "special":
				CurrentStats.Special += amount;
				break;
			case "speed":
				CurrentStats.Speed += amount;
				break;
			}
		}
		CalculateSecondaryStats();
	}

	/// <summary>
	/// Counts CurrentRound up on each call and, once it reaches Duration, subtracts exactly what
	/// BoostStat added; a boost with Duration 2 ends on the second call. The reverse loop lets
	/// RemoveAt run without skipping entries.
	/// </summary>
	public void UpdateBoosts()
	{
		for ( int i = _activeBoosts.Count - 1; i >= 0; i-- ) // Looping in reverse
		{
			Boost boost = _activeBoosts[i];
			boost.CurrentRound += 1;
			if ( boost.CurrentRound >= boost.Duration )
			{
				_activeBoosts.RemoveAt( i );
				for ( int j = 0; j < boost.StatsToIncrease.Length; j++ )
				{
					string stat = boost.StatsToIncrease[j];
					int amount = boost.IncreaseAmounts[j];
					switch( stat )
					{
					case "health":
						CurrentStats.Health -= amount;
						MaxStats.Health -= amount;
						break;
					case "attack":
						CurrentStats.Attack -= amount;
						break;
					case "defense":
						CurrentStats.Defense -= amount;
						break;
					case "special":
						CurrentStats.Special -= amount;
						break;
					case "speed":
						CurrentStats.Speed -= amount;
						break;
					}
				}
				CalculateSecondaryStats();
			}
		}
	}

	/// <summary>
	/// Reverts every active boost at once and empties the list; secondary stats are recalculated
	/// only when at least one boost existed.
	/// </summary>
	public void EndAllBoosts()
	{
		bool didChangeStats = false;
		foreach ( Boost boost in _activeBoosts )
		{
			didChangeStats = true;
			for ( int j = 0; j < boost.StatsToIncrease.Length; j++ )
			{
				string stat = boost.StatsToIncrease[j];
				int amount = boost.IncreaseAmounts[j];
				switch( stat )
				{
				case "health":
					CurrentStats.Health -= amount;
					MaxStats.Health -= amount;
					break;
				case "attack":
					CurrentStats.Attack -= amount;
					break;
				case "defense":
					CurrentStats.Defense -= amount;
					break;
				case "special":
					CurrentStats.Special -= amount;
					break;
				case "speed":
					CurrentStats.Speed -= amount;
					break;
				}
			}
		}
		if ( didChangeStats )
		{
			CalculateSecondaryStats();
		}
		_activeBoosts = new List<Boost>();
	}


	/// <summary>
	/// At MAX_LEVEL experience is discarded. Otherwise, crossing NextLevelExperience triggers
	/// LevelUp, which can gain several levels at once.
	/// </summary>
	public void GainExperience ( int in_amount )
	{
		if ( Level == MAX_LEVEL )
		{
			return;
		}
		Experience += in_amount;
		if ( Experience >= NextLevelExperience )
		{
			LevelUp();
		}
	}


	/// <summary>
	/// Runs one IncreaseStatsForLevelUp per level between the current Level and in_level; a lower
	/// target changes no stats. With in_randomize, Experience is rolled from the previous level's
	/// threshold up to just below this one, for example 20 to 55 at level 3.
	/// </summary>
	public void SetLevel ( int in_level, bool in_randomize = false )
	{
		for ( int i = Level; i < in_level; i++ )
		{
			IncreaseStatsForLevelUp();
		}
		Level = in_level;
		NextLevelExperience = CalculateNextLevelExperience( Level );
		CalculateSecondaryStats();
		CalculateAbilities( in_randomize );
		if ( in_randomize ) // If student is random, pick random experience
		{
			Experience = CalculateNextLevelExperience( in_level - 1 );
			Experience = Random.Range( Experience, NextLevelExperience );
		}
	}


	/// <summary>
	/// Base (L+1)·L·2 plus a roll from -L up to L-1; at level 5 that is 60 plus -5 to 4, so 55 to
	/// 64.
	/// </summary>
	public int GetMoneyGain ()
	{
		int result = ( Level + 1 ) * Level * 2 + Random.Range( -Level, Level );
		return result;
	}


	/// <summary>
	/// Base (L+2)·L plus the same roll; level 5 gives 35 plus -5 to 4, so 30 to 39.
	/// </summary>
	public int GetXPGain ()
	{
		int result = ( Level + 2 ) * Level + Random.Range( -Level, Level );
		return result;
	}


	/// <summary>
	/// Gains levels while Experience still meets the threshold. Reaching RankUpLevel hands the
	/// student to GameState.EvolveStudent and stops, leaving that level's growth and the new
	/// threshold to ContinueLevelUpPostRankUp. The message counts the levels gained, including the
	/// rank-up level.
	/// </summary>
	private void LevelUp ()
	{
		int startingLevel = Level;
		while ( Experience >= NextLevelExperience )
		{
			Level++;
			if ( CanRankUp && Level >= RankUpLevel )
			{
				GameState.EvolveStudent( this );
				break;  // Rank up screen will deal with next level
			}
			else
			{
				IncreaseStatsForLevelUp();
				CalculateSecondaryStats();
				CalculateAbilities();
				NextLevelExperience = CalculateNextLevelExperience( Level );
			}
			// Tracked for every level gained, including the one that triggers a rank-up.
			AnalyticsManager.TrackLevelUp( Name, Level );
		}

		if ( Level - startingLevel == 1 )
		{
			GUIState.AddMessage( Name + " went up a level!" );
		}
		else
		{
			GUIState.AddMessage( Name + " went up " + ( Level - startingLevel ) + " levels!" );
		}
	}


	// The rank-up student will use the same student statistic equations but it will be loaded into
	// a new entity; therefore, when the rank-up occurs the animation will occur halfway through so
	// the display is updated mid-animation.
	public void RankUp()
	{
		// Takes identity, base stats, ability map and sprite from the target template but keeps
		// Level, Experience and the current stat blocks, so growth continues from the existing
		// numbers.
		Student s = DAL.GetStudentByID( RankUpStudentID );
		ID = s.ID;
		Name = s.Name;
		Type = s.Type;
		// Unlike Initialize, a further rank-up here also requires RankUpLevel above 1.
		if ( s.RankUpStudentID >= 1 && s.RankUpLevel > 1 )
		{
			CanRankUp = true;
			RankUpLevel = s.RankUpLevel;
			RankUpStudentID = s.RankUpStudentID;
		}
		else
		{
			CanRankUp = false;
		}
		_baseStats = s._baseStats;
		AbilitiesMap = s.AbilitiesMap;
		SpriteName = s.SpriteName;
		// Destroyed Unity objects compare equal to null, which lets the lazy sprite getters reload
		// using the new SpriteName.
		UnloadSprites( true );
		Description = s.Description;
		ContinueLevelUpPostRankUp();
	} // End of RankUp


	// Used to continue leveling up after rank up to catch up to current level
	public void ContinueLevelUpPostRankUp()
	{
		// Finishes the level LevelUp stopped at: one round of growth from the new base stats, the
		// abilities keyed at this Level, and the next threshold.
		IncreaseStatsForLevelUp();
		CalculateSecondaryStats();
		CalculateAbilities();
		NextLevelExperience = CalculateNextLevelExperience( Level );
	}


	/// <summary>
	/// Each main stat rises by its scale plus 1 or 2 (1 to 3 at scale 3), applied equally to
	/// current and max so damage already taken is kept. Health rises by a 10 to 20 roll (10 to 30
	/// at scale 3) plus scale·10, so scale 1 gives 20 to 30 and scale 3 gives 40 to 60.
	/// </summary>
	private void IncreaseStatsForLevelUp()
	{
		int attackIncrease = GetStatIncreaseValue( _baseStats.Attack );
		CurrentStats.Attack += attackIncrease;
		MaxStats.Attack += attackIncrease;

		int defenseIncrease = GetStatIncreaseValue( _baseStats.Defense );
		CurrentStats.Defense += defenseIncrease;
		MaxStats.Defense += defenseIncrease;

		int specialIncrease = GetStatIncreaseValue( _baseStats.Special );
		CurrentStats.Special += specialIncrease;
		MaxStats.Special += specialIncrease;

		int speedIncrease = GetStatIncreaseValue( _baseStats.Speed );
		CurrentStats.Speed += speedIncrease;
		MaxStats.Speed += speedIncrease;

		bool isHalfScale = _baseStats.Health == 3;
		int maxHealthIncrease = 21; // Open max value for random
		if ( isHalfScale )
		{
			maxHealthIncrease = 31;
		}
		int healthIncrease = Random.Range( 10, maxHealthIncrease ) + _baseStats.Health * 10;
		CurrentStats.Health += healthIncrease;
		MaxStats.Health += healthIncrease;
	} // End of IncreaseStatsForLevelUp


	// Returns a [roll] between [base_stat] and [base_stat + increase_variance]. The variance increases
	// as the stat scale increases.
	private int GetStatIncreaseValue( int in_stat )
	{
		// Random.Range(1, variance) excludes variance, so the roll is 1 or 2, or 1 to 3 for scale
		// 3; scale 2 therefore yields 3 or 4.
		bool isHalfScale = ( in_stat == 3 );
		int variance = 3; // Open max value for random
		if ( isHalfScale )
		{
			variance = 4;
		}
		int result = Random.Range( 1, variance );
		result = result + in_stat; // Add to the base
		return result;
	} // End of GetStatIncreaseValue


	/// <summary>
	/// Builds a new level-1 student from the same template data, then copies the stat blocks, level
	/// and experience. Base stats and stat blocks are cloned, while AbilitiesMap and Ability
	/// objects are shared. Abilities are copied only when requested; otherwise the clone keeps its
	/// level-1 set, and its status effects and boosts start empty.
	/// </summary>
	public Student Clone ( bool in_cloneAbilities = false )
	{
		Stats tempStats = _baseStats.Clone();
		Student student = new Student( ID, Name, Type, RankUpLevel, RankUpStudentID, tempStats, XPGain,
		                               AbilitiesMap, SpriteName, Description );
		student.CurrentStats = CurrentStats.Clone();
		student.MaxStats = MaxStats.Clone();
		student.Level = Level;
		student.Experience = Experience;
		student.NextLevelExperience = CalculateNextLevelExperience( Level );
		if ( in_cloneAbilities )
		{
			student.KnownAbilities = new List<Ability>( KnownAbilities );
		}

		student.CalculateSecondaryStats();

		return student;
	} // End of Clone


	/// <summary>
	/// Two students match when the argument's type is exactly Student and ID, Level, both health
	/// values and Experience agree; names, other stats and abilities are not compared.
	/// </summary>
	public override bool Equals ( object in_student ) 
	{
		bool result = false;
		if ( in_student.GetType().Equals( typeof( Student ) ) )
		{
			Student temp = (Student)in_student;
			if ( temp.ID == ID	&&
				 temp.Level == Level &&
			     temp.CurrentHealth == CurrentHealth &&
			     temp.Experience == Experience &&
			     temp.MaxHealth == MaxHealth )
			{
				result = true;
			}
		}
		return result;
	} // End of Equals


	/// <summary>
	/// Destroys both cached sprites; unloadUnused also asks Resources to free assets that are no
	/// longer referenced.
	/// </summary>
	public void UnloadSprites ( bool unloadUnused = true )
	{
		Object.Destroy( _frontSprite );
		Object.Destroy( _backSprite );
		if ( unloadUnused )
		{
			Resources.UnloadUnusedAssets();
		}
	}


} // End of class Student
