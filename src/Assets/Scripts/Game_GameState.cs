using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Handles overall game state.
/// </summary>
public static class GameState
{
    /// <summary>
    /// player is set by GameInitializer.Awake, while tilemap and saveLoadManager are set in its
    /// Start. Members that use them fail before then.
    /// </summary>
    public static Player player;                                // World object for the player.

    public static TileMap tilemap;                              // Currently loaded tilemap.
    public static Dictionary<int, int> GlobalVariables;   // Global variables.

    public static Inventory stash;                              // Stashed items.
    public static List<Student> stashedRoster;                  // Students in the stash.
    public static SaveLoadManager saveLoadManager;              // Save Load manager.
    public static Checkpoint currentCheckpoint;                 // Player's most recent checkpoint.
    public static SoundManager soundManager;                    // Sound and music manager.
    public static EventManager eventManager;                      // Event manager.

    /// <summary>
    /// These private fields carry state between the two halves of a flow, such as Teleport and
    /// Teleport_PostFade, or ObtainAbility and the Finished methods.
    /// </summary>
    private static Ability _abilityToObtain;                    // Ability the player is trying to learn.
    private static bool _determineAmbience;                     // Whether or not to determine ambience on teleport.
    private static string _teleportTilemap;                     // Which tilemap to teleport to.
    private static Vector2 _teleportLocation;                   // Location to teleport to.
    private static NPCGameObject _currentNPC;                   // Current NPC in the tilemap.
    private static int _indexOfStudentToLearnAbility;           // Index of the student we are gaining an ability for.

    /// <summary>
    /// Initializes the game state.
    /// </summary>
    /// <param name="in_startMap">Map to start the player on.</param>
    /// <param name="in_startPosition">Position to start the player at.</param>

    public static void Initialize(string in_startMap, Vector2 in_startPosition)
    {
        // GlobalVariables, player, tilemap and the managers are not touched here.
        IsInCombat = false;
        IsSelectingStudent = false;
        stash = new Inventory();
        stashedRoster = new List<Student>();
        currentCheckpoint = new Checkpoint(in_startMap, in_startPosition);
    }

    #region Get/Set
    public static bool IsGreenMode { get; set; }

    public static bool IsInCombat {get; private set;}
    public static bool IsRandomEncounter {get; private set;}
    
    /// <summary>
    /// These flags are read from live GUI state each time rather than stored.
    /// </summary>
    public static bool IsShowingDialogue
    {
        get { return GUIState.OverworldScreen.IsDisplayingMessage; }
    }
    public static bool IsEventActive { get; private set; }
    public static bool IsSelectingStudent { get; private set; }
    public static bool IsSelectingAbility { get; private set; }
   
    // Returns true if the player is currently inside the shop.
    public static bool IsShopOpen
    {
        get { return GUIState.ShopScreen.gameObject.activeInHierarchy; }
    }

    // Returns true if the player is currently inside the stash.
    public static bool IsStashOpen
    {
        get { return GUIState.StashScreen.gameObject.activeInHierarchy; }
    }

    // Returns true if the screen is in the process of transitioning.
    public static bool IsTransitioning
    {
        get { return GUIState.ScreenTransition.enabled; }
    }

    // Returns true if the player is in the middle of the in game menu.
    public static bool IsInGameMenuOption
    {
        get { return GUIState.InGameMenu.gameObject.activeInHierarchy; }
    }

    // Returns true if the player is in the inventory screen.
    public static bool IsInventoryOpen
    {
        get { return GUIState.InventoryScreen.gameObject.activeInHierarchy; }
    }

    // Returns true if the player is in the options screen.
    public static bool IsOptionScreenOpen
    {
        get { return GUIState.OptionsScreen.gameObject.activeInHierarchy; }
    }

    // Returns true if the current NPC is moving.
    public static bool IsNPCMoving
    {
        get
        {
            // _currentNPC stays null until an NPC is activated or moved.
            if (_currentNPC == null)
            {
                return false;
            }

            return _currentNPC.IsMoving;
        }
    }
    #endregion

    /// <summary>
    /// Plays a song with accompanying UI feedback.
    /// </summary>
    /// <param name="in_songName">Song to play.</param>
    /// <param name="in_loop">Whether or not to loop the song.</param>
    public static void PlaySong(string in_songName, bool in_loop = true)
    {
        soundManager.PlaySong(in_songName, in_loop, false);
    }

    /// <summary>
    /// Plays a combat song with UI feedback.
    /// </summary>
    /// <param name="in_songName">Song to play.</param>
    /// <param name="in_loop">Whether or not to loop the song.</param>
    public static void PlayCombatSong(string in_songName, bool in_loop = true)
    {
        soundManager.PlaySong(in_songName, in_loop, true);
    }

    /// <summary>
    /// Play a random combat song.
    /// </summary>
    public static void PlayRandomCombatSong()
    {
        soundManager.PlayRandomCombatSong();
    }

    /// <summary>
    /// Plays a sound with UI feedback.
    /// </summary>
    /// <param name="in_soundName">Name of the sound.</param>
    public static void PlaySound(string in_soundName)
    {
        soundManager.PlaySound(in_soundName);
    }

    /// <summary>
    /// Activate a NPC by its unique ID.
    /// </summary>
    /// <param name="in_npcID">NPC's unique ID.</param>
    public static void ActivateNPC(int in_npcID)
    {
        // The NPC object must be present and active in the scene, since GetComponent is called on
        // the result without a null check.
        GameObject npc = FindNPC(in_npcID);
        _currentNPC = npc.GetComponent<NPCGameObject>();

        // If the NPC is a battle type and has line of sight, start the battle setup.
        if (_currentNPC.TriggeredByLOS)
        {
            // Line-of-sight NPCs return here, so the event manager is not invoked for them in this
            // call.
            _currentNPC.ActivateLineOfSight(player);
            return;
        }

        // Otherwise, have the NPC face the player and set up the event.
        if (_currentNPC.IsAnimated)
        {
            _currentNPC.FacePlayer(player);
        }

        eventManager.ActivateNPC(in_npcID);
    }

    #region Combat

    /// <summary>
    /// Enters into combat mode with accompanying UI.
    /// </summary>
    /// <param name="in_enemyTeam">Enemy being fought..</param>
    /// <param name="in_openDialogue">Text to start with.</param>
    /// <param name="in_loseDialogue">Text to display after losing.</param>
    /// <param name="in_isRandomEncounter">If this was a random battle.</param>
    public static void EnterCombat(List<Student> in_enemyTeam, string in_openDialogue, string in_loseDialogue, bool in_isRandomEncounter)
    {
        // The combat screen is prepared before it is shown.
        GUIState.CombatScreen.StartNewCombat(in_enemyTeam, in_openDialogue, in_loseDialogue, in_isRandomEncounter);
        GUIState.ShowScreen(ScreenType.Combat);
        IsInCombat = true;
        IsRandomEncounter = in_isRandomEncounter;
    }
    
    /// <summary>
    /// Enters into random combat mode with accompanying UI.
    /// </summary>
    /// <param name="in_student">Student being fought.</param>
    public static void EnterCombat(Student in_student)
    {
        List<Student> encounteredStudent = new List<Student>();
        encounteredStudent.Add(in_student);
        string openingText = "A wild " + in_student.Name + " appears!";
        string losingText = "You defeated the wild " + in_student.Name + "!";
        GameState.PlayRandomCombatSong();
        GameState.EnterCombat(encounteredStudent, openingText, losingText, true);
    }

    /// <summary>
    /// Leaves combat mode and restores normal mode.
    /// </summary>
    /// <param name="in_didPlayerWin">If the player won.</param>
    /// <param name="in_didPlayerRun">If the player ran</param>
    /// <param name="in_xpGain">How much XP the player won.</param>
    /// <param name="in_participants">The player's team members.</param>
    public static void ExitCombat(bool in_didPlayerWin, bool in_didPlayerRun, int in_xpGain, int[] in_participants)
    {
        // A loss means neither a win nor a run. Running gives neither XP nor a respawn.
        GameState.soundManager.PlayOverworldSong();
        IsInCombat = false;
        GUIState.PreviousScreen();

        // If the player lost, respawn at the most recent checkpoint.
        if (!in_didPlayerWin && !in_didPlayerRun)
        {
            eventManager.PlayerLostBattle();
            ActivateCheckpoint();
        }
        // Or if the player won, recieve the XP.
        else if (in_didPlayerWin)
        {
            player.GainExperience(in_xpGain, in_participants);
        }
    }
    #endregion

    #region NPC Control
    /// <summary>
    /// Destroys a NPC in the scene.
    /// </summary>
    /// <param name="in_ID">Unique ID of the NPC.</param>
    /// <param name="in_delay">Delay until the NPC will be destroyed.</param>
    public static void DestroyNPC(int in_ID, int in_delay)
    {
        // If the NPC is in the scene, destroy it.
        GameObject npcObject = FindNPC(in_ID);
        // Both branches mark the NPC destroyed, and the tilemap entry is removed either way.
        if (npcObject != null)
        {
            NPCGameObject npc = npcObject.GetComponent<NPCGameObject>();
            npc.DestroyNPC(in_delay);
        }
        // Otherwise, for consistency sake, treat it like one is and mark it as destroyed.
        else
        {
            NPC npc = DAL.GetNPCByID(in_ID);
            npc.Destroy();
        }

        tilemap.RemoveNPCFromTilemap(in_ID);
    }

    /// <summary>
    /// Move a NPC by its unique ID.
    /// </summary>
    /// <param name="in_ID">NPC's unique ID.</param>
    /// <param name="in_direction">Direction to move.</param>
    /// <param name="in_distance">Amount to move.</param>
    /// <param name="in_isPermanent">Whether to save the moved state.</param>
    public static void MoveNPC(int in_ID, Direction in_direction, int in_distance, bool in_isPermanent)
    {
        GameObject npc = FindNPC(in_ID);
        _currentNPC = npc.GetComponent<NPCGameObject>();
        // IsEventActive stays true until DoneMovingNPC is called, and the player is stopped first.
        IsEventActive = true;
        player.StopMoving();
        _currentNPC.Move(in_direction, in_distance, in_isPermanent);
    }

    /// <summary>
    /// Resets the state of whether the current NPC is moving.
    /// </summary>
    public static void DoneMovingNPC()
    {
        IsEventActive = false;
    }
    #endregion

    /// <summary>
    /// Locates a NPC object by its unique ID.
    /// </summary>
    /// <param name="in_ID">NPC's unique ID.</param>
    public static GameObject FindNPC(int in_ID)
    {
        // NPC objects are named "NPC:" plus the ID, such as "NPC:12". GameObject.Find returns null
        // when no active object has that name.
        return GameObject.Find("NPC:" + in_ID);
    }

    /// <summary>
    /// Loads the selected overworld map.
    /// </summary>
    /// <param name="in_mapName">Name of the map.</param>
    public static void LoadMap(string in_mapName)
    {
        tilemap.LoadTilemap(in_mapName);
    }

    #region Choices

    /// <summary>
    /// Queues up a choice to be displayed to the player.
    /// </summary>
    /// <param name="in_text">Text to display for the choice.</param>
    /// <param name="in_options">Choices for the player to make.</param>
    public static void DisplayChoice(string in_text, List<string> in_options)
    {
        GUIState.OverworldScreen.AddChoice(in_text, in_options);
    }

    /// <summary>
    /// Selects which choice to get the next event for.
    /// </summary>
    /// <param name="in_choiceNum">Choice the player selected.</param>

    public static void SelectChoice(int in_choiceNum)
    {
        eventManager.SelectChoice(in_choiceNum);
    }
    #endregion
    #region Students
    /// <summary>
    /// Displays the select fighter screen during combat.
    /// </summary>
    /// <param name="in_currentFighter">Fighter currently in combat.</param>
    public static void ChangeFighterInCombat(Student in_currentFighter)
    {
        GUIState.SelectFighterScreen.SetSelectionReason(FighterSelectReason.Combat, in_currentFighter);
        GUIState.ShowScreen(ScreenType.SelectFighter);
        IsSelectingStudent = true;
    }

    /// <summary>
    /// Displays the select fighter screen for obtaining a new student.
    /// </summary>
    public static void SelectFighterToReplace()
    {
        GUIState.SelectFighterScreen.SetSelectionReason(FighterSelectReason.Replace, null);
        GUIState.ShowScreen(ScreenType.SelectFighter);
        IsSelectingStudent = true;
    }

    /// <summary>
    /// Displays the select fighter screen for info for the inspect team option.
    /// </summary>
    public static void SelectFighterForInfo()
    {
        GUIState.SelectFighterScreen.SetSelectionReason(FighterSelectReason.Inspect, null);
        GUIState.ShowScreen(ScreenType.SelectFighter);
        IsSelectingStudent = true;
    }

    /// <summary>
    /// Displays the select fighter screen for rearranging the team.
    /// </summary>
    public static void SelectFighterForRearrange()
    {
        GUIState.SelectFighterScreen.SetSelectionReason(FighterSelectReason.Rearrange, null);
        GUIState.ShowScreen(ScreenType.SelectFighter);
        IsSelectingStudent = true;
    }

    /// <summary>
    /// Displays the select fighter screen with a certain reason.
    /// </summary>
    /// <param name="in_reason">Reason to select the fighter.</param>
    public static void SelectFighter(FighterSelectReason in_reason)
    {
        GUIState.SelectFighterScreen.SetSelectionReason(in_reason, null);
        GUIState.ShowScreen(ScreenType.SelectFighter);
        IsSelectingStudent = true;
    }

    /// <summary>
    /// Ends the student selection screen.
    /// </summary>
    public static void FinishedSelectingFighter()
    {
        GUIState.PreviousScreen();
        // The flag is cleared before the branches, so SelectAbility below can set it again.
        IsSelectingAbility = false;

        // If in combat, and not replacing start a combat with the new fighter.
        if (IsInCombat && GUIState.SelectFighterScreen.Reason != FighterSelectReason.Replace)
        {
            // Cancelling during combat keeps the current fighter.
            if (!GUIState.SelectFighterScreen.Cancelled)
            {
                GUIState.CombatScreen.ChangeStudent(GUIState.SelectFighterScreen.SelectedFighter);
            }
        }
        // Otherwise, if not cancelled, handle the selection for its reason.
        else if (!GUIState.SelectFighterScreen.Cancelled)
        {
            if (GUIState.SelectFighterScreen.Reason == FighterSelectReason.Replace)
            {
                // SelectedFighterIndex is one greater than the index into player.Team, hence the -
                // 1.
                player.AddObtainedStudent(GUIState.SelectFighterScreen.SelectedFighterIndex - 1);
            }
            else if (GUIState.SelectFighterScreen.Reason == FighterSelectReason.LearnAbility)
            {
                // If the target fighter already has 4 abilities, force learning another.
                if (player.Team[GUIState.SelectFighterScreen.SelectedFighterIndex - 1].KnownAbilities.Count >= 4)
                {
                    // A full fighter goes to the ability screen, and FinishedSelectingAbility
                    // later uses the stored _abilityToObtain.
                    SelectAbility(GUIState.SelectFighterScreen.SelectedFighter);
                }
                // Otherwise, add the ability as usual.
                else
                {
                    player.LearnAbility(_abilityToObtain, GUIState.SelectFighterScreen.SelectedFighterIndex - 1);
                }
            }
            else if (GUIState.SelectFighterScreen.Reason == FighterSelectReason.UseItem)
            {
                GUIState.InventoryScreen.UpdateUI();
            }
        }
        // Otherwise, a cancelled replacement sends the new student to the stash.
        else if (GUIState.SelectFighterScreen.Reason == FighterSelectReason.Replace)
        {
            // A cancelled replacement still keeps the new student by sending it to the stash.
            stashedRoster.Add(player.StudentToObtain);
        }

        // This is reached on every path, including cancels.
        IsSelectingStudent = false;
    }
    #endregion
    #region Abilities
    /// <summary>
    /// Displays the select ability screen for a new ability.
    /// </summary>
    /// <param name="in_ability">Ability the player wants to learn.</param>
    public static void ObtainAbility(Ability in_ability)
    {
        GUIState.SelectFighterScreen.SetSelectionReason(FighterSelectReason.LearnAbility, null);
        GUIState.ShowScreen(ScreenType.SelectFighter);
        // This ability is kept for FinishedSelectingFighter and FinishedSelectingAbility.
        _abilityToObtain = in_ability;
        IsSelectingStudent = true;
        IsSelectingAbility = true;
    }

    /// <summary>
    /// Displays the select ability screen for forcibly replacing an ability.
    /// </summary>
    /// <param name="in_student">Student trying to learn the ability.</param>
    public static void SelectAbility(Student in_student)
    {
        _indexOfStudentToLearnAbility = player.GetIndexOfStudent(in_student);
        // An empty name is passed here, while SelectAbilityForReplace passes the new ability's
        // name.
        GUIState.SelectAbilityScreen.NewSelection(in_student.KnownAbilities, string.Empty);
        GUIState.ShowScreen(ScreenType.SelectAbility);
        IsSelectingAbility = true;
    }

    /// <summary>
    /// Displays the select ability screen for replacing an existing ability.
    /// </summary>
    /// <param name="in_student">Student learning the ability.</param>
    /// <param name="in_ability">Ability being learned.</param>
    public static void SelectAbilityForReplace(Student in_student, Ability in_ability)
    {
        _abilityToObtain = in_ability;
        _indexOfStudentToLearnAbility = player.GetIndexOfStudent(in_student);
        GUIState.SelectAbilityScreen.NewSelection(in_student.KnownAbilities, in_ability.Name);
        GUIState.ShowScreen(ScreenType.SelectAbility);
        IsSelectingAbility = true;
    }

    /// <summary>
    /// Ends the student select ability screen.
    /// </summary>
    public static void FinishedSelectingAbility()
    {
        // If the player did not cancel, replace the ability.
        if (!GUIState.SelectAbilityScreen.DidCancel)
        {
            player.ReplaceAbility(GUIState.SelectAbilityScreen.SelectedAbilityIndex, _abilityToObtain, _indexOfStudentToLearnAbility);
        }

        IsInCombat = false;
        GUIState.PreviousScreen();
        IsSelectingAbility = false;
    }    
    #endregion
    #region Shop
    /// <summary>
    /// Open the shop for a certain list of items.
    /// </summary>
    /// <param name="in_items">Items to sell.</param>
    /// <param name="in_amounts">Number in stock for each item.</param>
    public static void OpenShop(List<Item> in_items, List<int> in_amounts)
    {
        GUIState.ShopScreen.SetUpShop(in_items, in_amounts);
        GUIState.ShowScreen(ScreenType.Shop);
    }

    /// <summary>
    /// Close the current shop instance.
    /// </summary>
    public static void CloseShop()
    {
        GUIState.PreviousScreen();
    }
    #endregion
    #region Stash
    /// <summary>
    /// Open the stash.
    /// </summary>
    public static void OpenStash()
    {
        GUIState.StashScreen.ResetUI();
        GUIState.ShowScreen(ScreenType.Stash);
    }

    /// <summary>
    /// Close the current stash instance.
    /// </summary>
    public static void CloseStash()
    {
        GUIState.PreviousScreen();
    }
    #endregion

    /// <summary>
    /// Teleports the player to a new tilemap.
    /// </summary>
    /// <param name="in_tilemapName">Tilemap to teleport to.</param>
    /// <param name="in_location">Location to teleport to.</param>
    public static void Teleport(string in_tilemapName, Vector2 in_location, bool in_determineAmbientMusic = true)
    {
        string tilemapName = in_tilemapName;

        // Everything from the first ".tmx" onward is dropped, so "town.tmx" becomes "town".
        if (tilemapName.Contains(".tmx"))
        {
            tilemapName = tilemapName.Substring(0, tilemapName.IndexOf(".tmx"));
        }

        _determineAmbience = in_determineAmbientMusic;

        // Teleport_PostFade reads the fields stored next; they hold the target until the fade
        // finishes.
        GUIState.FadeToTeleport();
        _teleportTilemap = tilemapName;
        _teleportLocation = in_location;

        AnalyticsManager.TrackTeleport(tilemapName);
    }

    /// <summary>
    /// Teleports the player.
    /// <remarks>This is called after a screen fade.</remarks>
    /// </summary>
    public static void Teleport_PostFade()
    {
        // The current map is unloaded before the new one is loaded.
        tilemap.UnloadCurrentTilemap();
        tilemap.LoadTilemap(_teleportTilemap);
        player.SetPositionOnTilemap(_teleportLocation);

        if (_determineAmbience)
        {
            soundManager.DetermineAmbientMusic(_teleportTilemap);
        }

        GUIState.FadeFromTeleport();
    }

    /// <summary>
    /// Starts an evolution event.
    /// </summary>
    /// <param name="in_student">Student to evolve.</param>
    public static void EvolveStudent(Student in_student)
    {
        int studentIndex = 0;
        // If in_student is not on the team, index 0 is used.
        for (int i = 0; i < player.Team.Length; i++)
        {
            if (player.Team[i] != null && player.Team[i] == in_student)
            {
                studentIndex = i;
                break;
            }
        }
        GUIState.EvolveScreen.NewEvolution(studentIndex);
        GUIState.ShowScreen(ScreenType.Evolve);
    }

    #region Save/Load
    /// <summary>
    /// Saves the game.
    /// </summary>
    public static void SaveGame()
    {
        saveLoadManager.Save();
    }

    /// <summary>
    /// Loads the game from saved data.
    /// </summary>
    public static void LoadGame()
    {
        saveLoadManager.Load();
    }

    /// <summary>
    /// Loads the game from a predetermined location.
    /// </summary>
    /// <param name="in_map">Map to load.</param>
    /// <param name="in_position">Position to load.</param>
    public static void LoadGame(string in_map, Vector2 in_position)
    {
        // This takes effect at once, skipping the fade and the ambient music check.
        _teleportTilemap = in_map;
        _teleportLocation = in_position;
        _determineAmbience = false;
        GameState.Teleport_PostFade();
    }
    #endregion

    #region Checkpoints

    /// <summary>
    /// Sets the most recent checkpoint reached to the player's current position.
    /// </summary>
    public static void UpdateCheckpoint()
    {
        string tilemapName = tilemap.CurrentMapName;
        Vector2 position = player.CurrentPosition;

        currentCheckpoint.SetCheckpoint(tilemapName, position);
    }

    /// <summary>
    /// Activates the current checkpoint and revives the player fully.
    /// </summary>
    public static void ActivateCheckpoint()
    {
        // Teleport only starts a fade, so healing and the message happen before the player
        // arrives.
        Teleport(currentCheckpoint.TilemapName, currentCheckpoint.Position, true);
        player.FullHealAllStudents();
        GUIState.AddMessage("All students have been fully healed.  Good luck out there!");
    }
    #endregion

    #region Toggles

    /// <summary>
    /// Toggles the sound state and saves it to disk.
    /// </summary>
    public static void ToggleSound()
    {
        // Any nonzero volume mutes the game, and unmuting always restores full volume rather than
        // the earlier level.
        if (AudioListener.volume > 0.0F)
        {
            AudioListener.volume = 0.0F;
        }
        else
        {
            AudioListener.volume = 1.0F;
        }

        saveLoadManager.SaveSound();
    }

    /// <summary>
    /// Toggles the green mode state and saves it to disk.
    /// </summary>
    public static void ToggleGreenMode()
    {
        SetGreenMode(!IsGreenMode);
    }

    /// <summary>
    /// Set the green mode state and saves it to disk.
    /// </summary>
    /// <param name="enabled">Whether to set green mode to enabled.</param>
    public static void SetGreenMode(bool enabled)
    {
        IsGreenMode = enabled;

        if (IsGreenMode)
        {
            // NPCs, attack animations and the current map are reloaded below so they come from the
            // new folder.
            DAL.guiDataFolder = "data-green/";
        }
        else
        {
            DAL.guiDataFolder = "data/";
        }

        GUIState.SetGreenMode(IsGreenMode);

        DAL.LoadNPCsFromXML();
        DAL.LoadAttackAnimations();

        // The map name is empty until a map has been loaded, so the reload is skipped then.
        if (!string.IsNullOrEmpty(tilemap.CurrentMapName))
        {
            tilemap.UnloadCurrentTilemap();
            tilemap.LoadTilemap(tilemap.CurrentMapName);
        }

        player.UpdateForGreenMode(enabled);

        foreach (Student student in player.Team)
        {
            // Team slots may be empty.
            if (student != null)
            {
                student.UnloadSprites(true);
            }
        }

        saveLoadManager.SaveGreenMode(IsGreenMode);
    }
    #endregion
}
