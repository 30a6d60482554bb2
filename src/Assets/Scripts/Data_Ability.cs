using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents an ability a student can learn.
/// In general, each Ability object may be shared between Students.
/// </summary>
public class Ability
{
    /// <summary>
    /// Initialization Constructor.
    /// </summary>
    /// <param name="in_id">Ability unique ID.</param>
    /// <param name="in_name">Name of the ability.</param>
    /// <param name="in_type">Type of the ability.</param>
    /// <param name="in_minDamage">Minimum damage.</param>
    /// <param name="in_maxDamage">Maximum damage.</param>
    /// <param name="in_statusEffects">Any status effects caused by this ability.</param>
    /// <param name="in_attackAnimation">Attack animation used by this ability.</param>
    /// <param name="in_hitText">Text to show upon hit.</param>
    /// <param name="in_missText">Text to show upon miss.</param>
    /// <param name="in_description">Text to show upon use.</param>
    public Ability(int in_id, 
        string in_name, 
        StudentTypes in_type, 
        int in_minDamage, 
        int in_maxDamage, 
        List<StatusEffect> in_statusEffects, 
        int in_attackAnimation, 
        string in_hitText, 
        string in_missText, 
        string in_description)
    {
        ID = in_id;
        Name = in_name;
        Type = in_type;
        MinDamage = in_minDamage;
        MaxDamage = in_maxDamage;
        StatusEffects = in_statusEffects;
        AttackAnimation = in_attackAnimation;
        HitText = in_hitText;
        MissText = in_missText;
        Description = in_description;
    }

    #region Get/Set
    public int ID { get; set; }
    public string Name { get; set; }
    public StudentTypes Type { get; set; }
    public int MinDamage { get; set; }
    public int MaxDamage { get; set; }
    public List<StatusEffect> StatusEffects { get; set;}
    public int AttackAnimation { get; set; }
    public string HitText { get; set; }
    public string MissText { get; set; }
    public string Description { get; set; }
    #endregion

    /// <summary>
    /// Performs an attack using this ability.
    /// </summary>
    /// <param name="in_attacker">Attacking student.</param>
    /// <param name="in_defender">Defending student.</param>
    public void PerformAttack(Student in_attacker, ref Student in_defender)
    {
        // The description is shown before the hit roll, so it appears on both hits and misses.
        GUIState.AddMessage(GUIState.ReplaceNameTags(Description, in_attacker, in_defender));

        // The hit chance is clamped to 30..99, so every attack has at least a 30% and at most a
        // 99% chance to land.
        float hitPercentage = (in_attacker.Accuracy / (in_defender.Dodge)) * 100;
        if (hitPercentage > 99)
        {
            hitPercentage = 99;
        }
        else if (hitPercentage < 30)
        {
            hitPercentage = 30;
        }

        // Random.value lies in 0..1 inclusive, so the roll spans 0..100 and a chance of 99 still
        // misses about once in a hundred.
        float hitRoll = Random.value * 100;
        bool didHit = hitPercentage >= hitRoll;

        if (didHit)
        {
            GUIState.ShowAttackAnimation(AttackAnimation);

            // Unity's integer Random.Range excludes its upper bound, so the + 1 makes MaxDamage
            // reachable: 3..5 yields 3, 4 or 5.
            int damage = Random.Range(MinDamage, MaxDamage + 1);
            int trueDamage = 0;

            // Abilities with status effects scale from Special instead of the level formula below.
            if (StatusEffects.Count > 0)
            {
                // With MaxDamage of 0, trueDamage stays 0 here and is later raised to the floor of
                // 1, so a pure status ability still deals 1 damage on a hit.
                if (MaxDamage > 0)
                {
                    trueDamage = in_attacker.CurrentStats.Special + damage;
                }
                foreach (StatusEffect statusEffect in StatusEffects)
                {
                    // Entries of type None are skipped rather than applied.
                    if (statusEffect.Type != StatusTypes.None)
                    {
                        in_defender.ApplyStatusEffect(statusEffect);
                    }                        
                }
            }
            else
            {
                // Formula = 1.15 * (Att + 5 * Lvl + Roll(0, 2 * Lvl) + Dmg)
                int attackerLevel = in_attacker.Level;
                // The level roll is 0..2 * level inclusive. Attack 10, level 3, roll 2 and damage
                // 4 give 1.15 * (10 + 15 + 2 + 4) = 35.65, truncated to 35.
                trueDamage = (int)(1.15F * (in_attacker.CurrentStats.Attack +
                                                5 * attackerLevel +
                                                Random.Range(0, 2 * attackerLevel + 1) +
                                                damage));
            }
            
            // Mitigation comes off before the type multiplier, so the multiplier scales the
            // reduced value: 35 - 5 = 30, and 30 * 1.25 = 37.
            trueDamage -= (int)in_defender.Mitigation;
            
            float effectMultiplier = CalculateEffectivenessMultiplier(in_attacker, in_defender);
            trueDamage = (int)(trueDamage * effectMultiplier);

            // Every hit deals at least 1, even when mitigation or a 0.75 multiplier drives the
            // result to zero or below.
            if (trueDamage < 1)
            {
                trueDamage = 1;
            }

            // Queue the player's damage.
            // We queue the damage because we cannot move the player until the
            // animation is done playing.
            GUIState.CombatScreen.QueueDamage(trueDamage);

            GUIState.AddMessage(GUIState.ReplaceNameTags(HitText, in_attacker, in_defender));

            // These messages use the same multiplier that scaled the damage, so the text always
            // matches the outcome.
            if (effectMultiplier > 1.0F)
            {
                GUIState.AddMessage("It really hurt!");
            }
            else if (effectMultiplier < 1.0F)
            {
                GUIState.AddMessage("It doesn't hurt that much.");
            }

            GUIState.CombatScreen.QueueAttackSound(StatusEffects, in_attacker.Type == StudentTypes.Weapon);
        }
        else
        {
            GUIState.AddMessage(GUIState.ReplaceNameTags(MissText, in_attacker, in_defender));
        }
    }
    #region Class Functions
    /// <summary>
    /// Find the multiplicative effectiveness for this ability.
    /// </summary>
    /// <param name="in_attacker">Attacking student.</param>
    /// <param name="in_defender">Defending student.</param>
    /// <returns></returns>
    private float CalculateEffectivenessMultiplier(Student in_attacker, Student in_defender)
    {
        // Each attacker type is strong (1.25) against two types and weak (0.75) against two.
        // Same-type matchups and any type not listed stay at 1.0.
        float multiplier = 1.0F;

        StudentTypes attacker = in_attacker.Type;
        StudentTypes defender = in_defender.Type;

        if(attacker == StudentTypes.Brawler)
        {
            // Brawler attacking spirit
            if(defender == StudentTypes.Spirit || defender == StudentTypes.Weapon)
            {
                multiplier = 1.25F;
            }
            else if(defender == StudentTypes.Striker || defender == StudentTypes.Grappler)
            {
                multiplier = 0.75F;
            }
        }
        else if(attacker == StudentTypes.Grappler)
        {
            // Grappler attacking striker
            if(defender == StudentTypes.Striker || defender == StudentTypes.Brawler)
            {
                multiplier = 1.25F;
            }
            else if(defender == StudentTypes.Spirit || defender == StudentTypes.Weapon)
            {
                multiplier = 0.75F;
            }
        }
        else if(attacker == StudentTypes.Spirit)
        {
            // Spirit attacking weapon
            if(defender == StudentTypes.Grappler || defender == StudentTypes.Weapon)
            {
                multiplier = 1.25F;
            }
            else if(defender == StudentTypes.Striker || defender == StudentTypes.Brawler)
            {
                multiplier = 0.75F;
            }
        }
        else if(attacker == StudentTypes.Striker)
        {
            // Striker attacking spirit
            if(defender == StudentTypes.Spirit || defender == StudentTypes.Brawler)
            {
                multiplier = 1.25F;
            }
            else if(defender == StudentTypes.Grappler || defender == StudentTypes.Weapon)
            {
                multiplier = 0.75F;
            }
        }
        else if(attacker == StudentTypes.Weapon)
        {
            // Weapon attacking striker
            if(defender == StudentTypes.Striker || defender == StudentTypes.Grappler)
            {
                multiplier = 1.25F;
            }
            else if(defender == StudentTypes.Brawler || defender == StudentTypes.Spirit)
            {
               multiplier = 0.75F;
            }
        }
        
        return multiplier;
    }
    #endregion
}
