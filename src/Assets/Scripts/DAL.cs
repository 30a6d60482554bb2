/*
 * Loads the game's data into static lists and dictionaries: students, abilities, items, NPCs with
 * their event scripts, global variables, random encounters and attack animation textures.
 * Initialize is the entry point, and its call order matters because later loaders look up records
 * loaded earlier by ID: students need their abilities, and encounter groups need their students.
 * Every text, texture and audio lookup first tries a file under modFolder with a list of candidate
 * extensions. If none exists, it falls back to a Unity Resources asset under dataFolder or
 * guiDataFolder. The XML loaders all reuse the shared doc field and build objects by passing
 * parsed values to constructors; the ID searches are linear scans of the lists.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

/// <summary>
/// Static, so all state is global. Everything below assumes Initialize has run, because before that
/// the lists are null.
/// </summary>
public static class DAL {

    // XML data objects
    public static XmlDocument doc;

    // Character related
    public static List<Student> students;
    /// <summary>
    /// Filled before students, since each student's learnable abilities are resolved against this
    /// list by ID.
    /// </summary>
    public static List<Ability> abilities;
    public static List<Item> items;
    /// <summary>
    /// Keyed by animation number starting at 1, not 0. Built-in textures are loaded first, and mod
    /// files can replace entries with the same number.
    /// </summary>
    public static Dictionary<int, Texture2D> attackAnimations;
    /// <summary>
    /// Cleared and refilled by LoadNPCsFromXML, so NPC data can be reloaded without restarting.
    /// </summary>
    public static List<NPC> npcs;

    // Misc
    public static List<GlobalVariable> variables;
    /// <summary>
    /// Encounter areas keep a reference to one of these groups, so groups must be loaded before
    /// areas.
    /// </summary>
    public static List<EncounterGroup> encounterGroups;
    /// <summary>
    /// Each entry ties a rectangular region of a tilemap to an encounter group.
    /// </summary>
    public static List<Encounter> encounters;

    /// <summary>
    /// Used for the Resources fallback of text and audio files. Textures use guiDataFolder instead.
    /// </summary>
    public static string dataFolder = "data/";	// The directory within resources where default game data is found
    /// <summary>
    /// Prefix for the Resources fallback in LoadTextureFile.
    /// </summary>
    public static string guiDataFolder = "data/";
    /// <summary>
    /// Checked first by every file loader. A file found here overrides the built-in asset with the
    /// same relative name.
    /// </summary>
    public static string modFolder = "C:/dojostorm/Data/";	// The directory where all XML information is stored for a given game

    /// <summary>
    /// These names are relative and have no extension; LoadTextFile resolves them against
    /// modFolder, then against Resources.
    /// </summary>
    public static string studentsXMLFilename = "core/students";
    public static string abilitiesXMLFilename = "core/abilities";
    public static string itemsXMLFilename = "core/items";
    public static string npcXMLFilename = "core/npcs";
    public static string variableXMLFilename = "core/variables";
    public static string encountersXMLFilename = "core/encounters";

    /// <summary>
    /// Subdirectory of modFolder that is scanned for animation overrides.
    /// </summary>
    public static string animationsDirectory = "animations";

    /// <summary>
    /// Number of built-in attack animations, loaded as attackanim_1 up to attackanim_6.
    /// </summary>
    static int _numOfCombatAnimations = 6;

    /* ----- Initialization ----- */
    public static void Initialize() {

        // All collections are recreated here, so calling Initialize again discards previously
        // loaded data.
        students = new List<Student>();
        abilities = new List<Ability>();
        items = new List<Item>();

        attackAnimations = new Dictionary<int, Texture2D>();

        npcs = new List<NPC>();
        variables = new List<GlobalVariable>();
        encounterGroups = new List<EncounterGroup>();
        encounters = new List<Encounter>();

        // Must run before LoadStudentsFromXML. GetAbilityByID returns null for abilities that
        // aren't loaded yet, so students would end up holding null abilities.
        LoadAbilitiesFromXML();
        LoadStudentsFromXML();
        LoadItemsFromXML();

        // LoadNPCsFromXML and LoadRandomEncountersFromXML come after the student load. The
        // encounter loader resolves student IDs through GetStudentByID.
        LoadVariablesFromXML();
        LoadNPCsFromXML();
        LoadRandomEncountersFromXML();

        // Runs last and builds its dictionary again inside the method, so the empty one created
        // above is replaced.
        LoadAttackAnimations();

    } // Initialize
    /* ----- End Initialization ------ */

    /* ------ Begin Loading from XML function --------- */
 public static void LoadStudentsFromXML() {

        // "core/students" resolves to a mod file with no extension, .xml, .txt or .tmx, and
        // otherwise to the Resources asset "data/core/students".
        string xmlText = LoadTextFile(studentsXMLFilename);
        // The shared doc field is overwritten by each loader, so after Initialize it holds
        // whichever document was parsed last.
        doc = new XmlDocument();
        // With no resolver, external references such as DTDs or external entities aren't fetched
        // while parsing.
        doc.XmlResolver = null;
        doc.LoadXml(xmlText);

        // Each child of the root element is one student. A missing required element or attribute
        // makes the indexer return null, and the load throws.
        foreach(XmlNode node in doc.DocumentElement.ChildNodes) {
            // int.Parse throws on a non-numeric id, which aborts the whole load.
            int id = int.Parse(node.Attributes["id"].Value);
            string name = node["name"].InnerText;
                        
            // Matched case-insensitively. A value outside the five listed keeps the default
            // Generic.
            StudentTypes type = StudentTypes.Generic;
            switch(node["type"].InnerText.ToLower()) {
            case "grappler":
                type = StudentTypes.Grappler;
                break;
            case "striker":
                type = StudentTypes.Striker;
                break;
            case "brawler":
                type = StudentTypes.Brawler;
                break;
            case "spirit":
                type = StudentTypes.Spirit;
                break;
            case "weapon":
                type = StudentTypes.Weapon;
                break;
            } // switch
            
            // Rank-Up Data (ie what level they evolve at, and what their new ID is)
            int level = 0;
            // Both values stay 0 when the rankup element has no level or next_student child.
            int nextStudent = 0;
            // Iterates the child nodes of rankup and ignores any whose name isn't level or
            // next_student.
            foreach(XmlNode child in node["rankup"]) {
                if(child.Name.Equals("level")) {
                    level = int.Parse(child.InnerText);
                } else if(child.Name.Equals("next_student")) {
                    nextStudent = int.Parse(child.InnerText);
                }
            } // rank-up node
                     
            // Base Stats
            Stats stats = new Stats();
            // Each stat child is matched by exact, case-sensitive element name. A stat that is
            // absent keeps whatever default the Stats constructor gives.
            foreach(XmlNode child in node["stats"]) {
                // Parsed before the name check, so even an unrecognized child of stats must
                // contain an integer.
                int statVal = int.Parse(child.InnerText);
                if(child.Name.Equals("health")) {
                    stats.Health = statVal;
                } else if(child.Name.Equals("attack")) {
                    stats.Attack = statVal;
                } else if(child.Name.Equals("defense")) {
                    stats.Defense = statVal;
                } else if(child.Name.Equals("special")) {
                    stats.Special = statVal;
                } else if(child.Name.Equals("speed")) {
                    stats.Speed = statVal;
                }
            } // stats node


            // How much XP does it yield when beaten in battle?
            int XPGain = Convert.ToInt16(node["xp_gain"].InnerText);
            
            // Abilities a character learns at certain levels
            Dictionary<int, List<Ability>> studentAbilities = new Dictionary<int, List<Ability>>();
            // An element like <ability id="4" level="7"/> means ability 4 is learned at level 7.
            foreach(XmlNode aNode in node["abilities"]) {
                int abilID = int.Parse(aNode.Attributes["id"].Value);
                int abilLevel = int.Parse(aNode.Attributes["level"].Value);
                // Abilities learned at the same level share one list. For example, two entries
                // with level 5 produce the key 5 mapping to a two-item list.
                if(!studentAbilities.ContainsKey(abilLevel)) {
                    studentAbilities.Add(abilLevel, new List<Ability>());
                }
                // Holds the shared Ability instance from the abilities list. If the ID wasn't
                // loaded, it stores null.
                studentAbilities[abilLevel].Add(GetAbilityByID(abilID));
            } // abilities node
                        
            // Graphics
            string spriteName = "students/" + node["sprite"].InnerText.Split('.')[0];
            
            // Description
            string description = node["description"].InnerText;

            // The sprite value is the file name up to its first dot under "students/". For
            // example, "karate.png" becomes "students/karate", which LoadSprite can later split
            // into front and back.
            Student s = new Student(id, name, type, level, nextStudent, stats, XPGain, studentAbilities, spriteName, description);
            students.Add(s);
        } // student node loop
    } // LoadStudentsFromXML
    
    /* ------ End Load from XML functions ---- */

    /* ------------ Graphical functions --------- */
    // Take a single sprite-sheet and decompose it into the front and back sprites
    public static Sprite LoadSprite(string in_spriteName, bool in_isFront) {
        // The sheet holds two equal halves side by side: the front view on the left and the back
        // view on the right.
        Texture2D source = LoadTextureFile(in_spriteName);
        // Half the sheet width and the full height. A 128x64 sheet gives a 64x64 sprite.
        Texture2D target = new Texture2D(source.width/2, source.height);

        // GetPixels starts at x 0, the left half, for the front view.
        if(in_isFront) {
            target.SetPixels(source.GetPixels(0, 0, target.width, target.height));
        } else {
            // The back view starts at x = target.width, the first column of the right half. In the
            // 128x64 example that is x 64.
            target.SetPixels(source.GetPixels(target.width, 0, target.width, target.height));
        }

        // Bilinear filtering here replaces the Point filtering that LoadTextureFile sets on
        // textures read from mod files.
        target.filterMode = FilterMode.Bilinear;
        target.wrapMode = TextureWrapMode.Clamp;
        target.Apply();
        
        // Uses the whole target texture, with a center pivot and one world unit across.
        Sprite finalSprite = CreateSpriteFromTexture(target);
        return finalSprite;                
    } // LoadSprite
    /* --------- End Graphical functions --------- */

    /* ============ Searching functions ============ */
    public static Student GetStudentByID(int in_id) {
        // Linear scan returning the first student with a matching ID, or null when none matches.
        Student tempStudent = null;
        foreach(Student s in students) {
            if(s.ID == in_id) {
                tempStudent = s;
                break;
            }
        }
        return tempStudent;
    }
    /* ========== End searching functions ========= */
    
    /* ========= Abilities section ========= */
    public static void LoadAbilitiesFromXML() {
        // Runs before the student load, because students resolve their abilities through
        // GetAbilityByID.
        string xmlText = LoadTextFile(abilitiesXMLFilename);
        doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(xmlText);
        
        foreach(XmlNode node in doc.DocumentElement.ChildNodes) {
            int id = int.Parse(node.Attributes["id"].Value);
            string name = node["name"].InnerText;

            // The type of character required to use this ability.
            StudentTypes type = StudentTypes.Generic;
            // Type required to use the ability. Unknown values keep Generic, the same as an
            // explicit "generic".
            switch(node["type"].InnerText.ToLower()) {
            case "grappler":
                type = StudentTypes.Grappler;
                break;
            case "striker":
                type = StudentTypes.Striker;
                break;
            case "brawler":
                type = StudentTypes.Brawler;
                break;
            case "weapon":
                type = StudentTypes.Weapon;
                break;
            case "spirit":
                type = StudentTypes.Spirit;
                break;
            case "generic":
                type = StudentTypes.Generic;
                break;
            } // switch

            // Both bounds are taken as written; no check enforces min <= max.
            int minDamage = int.Parse(node["min_damage"].InnerText);
            int maxDamage = int.Parse(node["max_damage"].InnerText);

            // Load the status attacks if there are any
            List<StatusEffect> stateffects = new List<StatusEffect>();
            // The num attribute only gates parsing. When it is above 0, every child of
            // status_effects is read, whatever the count says.
            if(int.Parse(node["status_effects"].Attributes["num"].InnerText) > 0) {
                foreach(XmlNode statattNode in node["status_effects"].ChildNodes) {
                    int duration = int.Parse(statattNode.Attributes["duration"].Value);
                    int intensity = int.Parse(statattNode.Attributes["intensity"].Value);
                    string stateffString = statattNode.InnerText;
                    // An unrecognized effect name stays None, and the effect is still added with
                    // its duration and intensity.
                    StatusTypes stat = StatusTypes.None;

                    switch(stateffString.ToLower()) {
                    case "stun":
                        stat = StatusTypes.Stun;
                        break;
                    case "wound":
                        stat = StatusTypes.Wound;
                        break;
                    case "disorient":
                        stat = StatusTypes.Disorient;
                        break;
                    case "blind":
                        stat = StatusTypes.Blind;
                        break;
                    case "cripple":
                        stat = StatusTypes.Cripple;
                        break;
                    } // switch

                    // An element like <effect duration="3" intensity="2">stun</effect> yields a
                    // Stun effect lasting 3 with intensity 2.
                    StatusEffect statEff = new StatusEffect(stat, duration, intensity);
                    stateffects.Add(statEff);
                } // status_effects node
            } // if stateffects > 0
            
            // Attack animation data
            int attackAnim = Convert.ToInt16(node["attack_animation"].InnerText);
                                    
            // Display text
            string hitText = node["hit_text"].InnerText;
            string missText = node["miss_text"].InnerText;
            
            // Description
            string abilDesc = node["description"].InnerText;
            
            Ability ability = new Ability(id, name, type, minDamage, maxDamage, stateffects, attackAnim, hitText, missText, abilDesc);
            abilities.Add(ability);
        } // abilities node loop
    } // LoadAbilitiesFromXML

    /// <summary>
    /// Linear scan that returns null for an ID not loaded. The student loader depends on this
    /// method finding abilities already loaded.
    /// </summary>
    public static Ability GetAbilityByID(int in_id) {
        Ability tempAbility = null;               
        foreach(Ability a in abilities) {
            if(a.ID == in_id) {
                tempAbility = a;
                break;
            }
        }
        return tempAbility;
    } // GetAbilityByID
    /* ======= End abilities section ======= */


    /* ======= Items section =========== */
    public static void LoadItemsFromXML() {
        // Every item shares id, name, use text, description and price. The type-specific data
        // comes from the three generic variable elements.
        string xmlText = LoadTextFile(itemsXMLFilename);
        doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(xmlText);
        
        // An item type outside the switch cases leaves it as null.
        foreach(XmlNode node in doc.DocumentElement.ChildNodes) {
            Item it = null;
            
            int id = int.Parse(node.Attributes["id"].Value);
            string name = node["name"].InnerText;
            string useText = node["use_text"].InnerText;
            string description = node["description"].InnerText;
            // Convert.ToInt32 throws on non-numeric or out-of-range text.
            int price = Convert.ToInt32(node["price"].InnerText);

            // Split always returns at least one element, so an empty element gives a single empty
            // string and the variable[0] reads below still exist.
            string[] variable1 = node["variable1"].InnerText.Split(',');
            string[] variable2 = node["variable2"].InnerText.Split(',');
            string[] variable3 = node["variable3"].InnerText.Split(',');         
           
            // Type matching is case-insensitive. The meaning of variable1 to variable3 depends on
            // the case.
            switch(node["type"].InnerText.ToLower()) {
            case "potion":
                #region Potion
                int healing = 0;
                List<StatusTypes> cures = new List<StatusTypes>();
                bool heal = false;
                bool cure = false;
                // Index in variable2 where cure names begin. It becomes 1 when the first slot
                // holds the heal amount.
                int startPoint = 0;

                // Two or more entries in variable1 turn on both heal and cure, whatever the words
                // are. For example, "heal,cure" with variable2 "50,blind,stun" gives healing 50
                // and cures Blind and Stun.
                if(variable1.Length > 1) {  // both heal and cure
                    heal = true;
                    cure = true;
                    startPoint = 1; // skip the first item in cure, since it was a heal.
                }
                else if(variable1.Length > 0) { // just one
                    // With a single entry, exactly "heal" or exactly "cure" turns on that one
                    // mode. Any other word leaves both off, giving 0 healing and a null cure list.
                    heal = (variable1[0].Equals("heal") ? true : false);
                    cure = (variable1[0].Equals("cure") ? true : false);
                }

                // The heal amount is always the first entry of variable2.
                if(heal) {
                    healing = int.Parse(variable2[0]);
                }
                // Cure names are matched case-sensitively and must be lowercase. Unknown names are
                // skipped without error.
                if(cure) {
                    for(int i = startPoint; i < variable2.Length; i++) {
                        switch(variable2[i]) {
                        case "blind":
                            cures.Add(StatusTypes.Blind);
                            break;
                        case "cripple":
                            cures.Add(StatusTypes.Cripple);
                            break;
                        case "disorient":
                            cures.Add(StatusTypes.Disorient);
                            break;
                        case "stun":
                            cures.Add(StatusTypes.Stun);
                            break;
                        case "wound":
                            cures.Add(StatusTypes.Wound);
                            break;
                        } // switch
                    }
                } // cures

                // The cure list is passed only when cure is on, so a heal-only potion receives
                // null rather than an empty list.
                it = new Potion(id, name, useText, description, price, healing, cure ? cures : null);
                #endregion
                break;
                
            case "vitamin":
                #region Vitamin
                // variable1 lists the stat names and variable2 their amounts at matching indexes.
                // variable2 needs at least as many entries as variable1.
                string[] boostTypes = variable1;
                // Sized from variable1, so extra entries in variable2 are ignored.
                int[] boostVals = new int[boostTypes.Length];
                for(int i = 0; i < boostVals.Length; i++) {
                    boostVals[i] = Convert.ToInt32(variable2[i]);      
                }

                it = new Vitamin(id, name, useText, description, price, boostTypes, boostVals);
                #endregion
                break;
                
            case "stripe":
                #region Stripe
                it = new Stripe(id, name, useText, description, price);
                #endregion
                break;
                
            case "quest":
                #region Quest Item
                it = new Quest(id, name, useText, description, price);
                #endregion
                break;
                
            case "flyer":
                #region Flyer
                // variable1[0] holds the flyer's level cap.
                int maxLevel = Convert.ToInt32(variable1[0]);
                it = new Flyer(id, name, useText, description, price, maxLevel);
                #endregion
                break;
                
            case "boost":
                #region Boost
                string[] boosts = variable1;
                int[] values = new int[boosts.Length];
                // Boost items use all three variables: stat names, amounts at matching indexes,
                // and a single duration in variable3[0].
                int duration = Convert.ToInt32(variable3[0]);
 
                for(int i = 0; i < boosts.Length; i++) {
                    values[i] = Convert.ToInt32(variable2[i]);                    
                }
                it = new Boost(id, name, useText, description, price, boosts, values, duration);                
                #endregion
                break;
                
            case "revive":
                #region Revive
                // variable1[0] is passed as the revive's numeric parameter.
                it = new Revive(id, name, useText, description, price, Convert.ToInt32(variable1[0]));
                #endregion
                break;

            } // switch

            // Items are stored in file order; GetItemByID returns the first match.
            items.Add(it);
        } // item node iteration
    } // LoadItemsFromXML
        
    /// <summary>
    /// Linear scan that returns null when no item has the ID.
    /// </summary>
    public static Item GetItemByID(int in_id) {
        Item i = null;
        foreach(Item item in items) {
            if(item.ID == in_id) {
                i = item;
                break;
            }
        }
        return i;
    } // GetItemByID
    /* ============= Items section end ============= */

    /* ------- NPCs ------- */
    public static void LoadNPCsFromXML() {
        // Clear NPCs from memory
        npcs.Clear();
        
        // Runs after the variable load in Initialize. Because the list is cleared first, this
        // method can be called again to reload NPCs.
        string xmlText = LoadTextFile(npcXMLFilename);
        doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(xmlText);
        
        // Loop through all NPCs defined
        foreach(XmlNode node in doc.DocumentElement.ChildNodes) {
            // NPC ID, later stamped onto each of its events through SetNPCID.
            int id = int.Parse(node.Attributes["id"].Value);
            string name = node["name"].InnerText;
            
            // Events keep file order, so an NPC's script runs in the order its event elements
            // appear.
            List<NPCEvent> events = new List<NPCEvent>();
            // Loop through the data for this NPC's event(s)
            foreach(XmlNode eventNode in node["events"].ChildNodes) {
                // Stays null for a "custom" event whose sub-type is not recognized, and that event
                // is then dropped.
                NPCEvent tempEvent = null; // The temporary event to be stored in 'eventNode'

                // The type attribute is matched case-insensitively. Each event class gets the
                // event's full XML and parses its own fields.
                switch(eventNode.Attributes["type"].Value.ToLower()) {
                case "break":
                    tempEvent = new Break(eventNode.OuterXml);
                    break;
                case "changemusic":
                    tempEvent = new ChangeMusic(eventNode.OuterXml);
                    break;
                case "choice":
                    tempEvent = new Choice(eventNode.OuterXml);
                    break;
                case "combat":
                    tempEvent = new Combat(eventNode.OuterXml);
                    break;
                case "conditional":
                    tempEvent = new Conditional(eventNode.OuterXml);
                    break;
                case "destroy":
                    tempEvent = new Destroy(eventNode.OuterXml);
                    break;
                case "dialogue":
                    tempEvent = new Dialogue(eventNode.OuterXml);
                    break;
                case "endgame":
                    tempEvent = new EndGame(eventNode.OuterXml);
                    break;
				case "heal":
					tempEvent = new Heal(eventNode.OuterXml);
					break;
                case "toggleplayer":
                    tempEvent = new TogglePlayerVisible(eventNode.OuterXml);
                    break;
                case "move":
                    tempEvent = new Move(eventNode.OuterXml);
                    break;
                case "obtain":
                    tempEvent = new Obtain(eventNode.OuterXml);
                    break;
                case "playsound":
                    tempEvent = new PlaySound(eventNode.OuterXml);
                    break;
                case "shop":
                    tempEvent = new Shop(eventNode.OuterXml);
                    break;
                case "stash":
                    tempEvent = new Stash(eventNode.OuterXml);
                    break;
                case "teleport":
                    tempEvent = new Teleport(eventNode.OuterXml);
                    break;
                case "variable":
                    tempEvent = new Variable(eventNode.OuterXml);
                    break;
                case "custom":
                    // For custom events the real kind is read from a child type element, and only
                    // toggleplayer and endgame are recognized.
                    if(eventNode["type"].InnerText.ToLower().Equals("toggleplayer")) {
                        tempEvent = new TogglePlayerVisible(eventNode.OuterXml);
                    } else if(eventNode["type"].InnerText.ToLower().Equals("endgame")) {
                        tempEvent = new EndGame(eventNode.OuterXml);
                    }
                    break;
                default:
                    // An unknown type attribute stops the whole NPC load; NPCs already added stay
                    // in the list.
                    throw new Exception("Event type " + eventNode.Attributes["type"].Value + " not supported.");
                }
                // if the event was properly initialized, associate the event with this NPC
                if(tempEvent != null) {
                    // Links the event back to its owner before the event is stored.
                    tempEvent.SetNPCID(id);
                    events.Add(tempEvent);
                }
            }
            
            string map = node["tilemap_name"].InnerText;
            // Expects "x,y" integers. For example, "12,7" gives the tile position (12, 7).
            string[] location = node["tilemap_location"].InnerText.Split(',');
            Vector2 mapLoc = new Vector2(int.Parse(location[0]), int.Parse(location[1]));
        
			// The number is cast straight to Direction, so its value must match the enum's
			// underlying numbers.
			Direction facing = (Direction)int.Parse(node["facing"].InnerText);
			
            // The extension is dropped, so "guard.png" becomes "guard", which is then looked up
            // under "npcs/".
            string sprite = node["sprite"].InnerText.Split('.')[0];
            Sprite npcSprite = new Sprite();
            // An empty sprite name keeps the blank Sprite created above, and no texture is loaded.
            if(!string.IsNullOrEmpty(sprite)) {
                Texture2D npcTex = LoadTextureFile("npcs/" + sprite);
                // Takes only the 16x16 region at the texture's origin, with 16 pixels per unit, so
                // the NPC sprite is one world unit wide.
                npcSprite = CreateSpriteFromTexture(npcTex, 16, 16);
            }

            // The animated attribute must exist on the sprite element. Only the exact lowercase
            // "true" counts; anything else means false.
            bool animated = ((node["sprite"].Attributes["animated"].Value.Equals("true")) ? true : false);
            
            // The same exact "true" comparison applies to both trigger flags.
            bool triggeredByTouch = ((node["triggered_by_touch"].InnerText.Equals("true")) ? true : false);
            bool triggeredByLOS = ((node["triggered_by_los"].InnerText.Equals("true")) ? true : false);
                        
            NPC npc = new NPC(id, name, events, map, mapLoc, facing, npcSprite, animated, triggeredByTouch, triggeredByLOS);

            npcs.Add(npc);
        } // foreach npc tag in npcs.xml
    } // LoadNPCsFromXML

    /// <summary>
    /// Returns a freshly constructed NPC rather than null when no ID matches, so callers always
    /// receive an object.
    /// </summary>
    public static NPC GetNPCByID(int in_id) {
        NPC tempNPC = new NPC();
        foreach(NPC npc in npcs) {
            if(npc.ID == in_id) {
                tempNPC = npc;
                break;
            }
        }
        return tempNPC;
    } // GetNPCByID

    /// <summary>
    /// Both the position and the tilemap name must match. Like GetNPCByID, a miss returns a new
    /// NPC.
    /// </summary>
    public static NPC GetNPCByLocation(string in_tilemap, Vector2 in_location) {
        NPC retNpc = new NPC();
        foreach(NPC npc in npcs) {
            // The name comparison is case-sensitive Equals.
            if(npc.LocationOnTilemap == in_location && npc.TilemapName.Equals(in_tilemap)) {
                retNpc = npc;
                break;
            }
        }
        return retNpc;
    } // GetNPCbyLocation

    /// <summary>
    /// Accepts a full path with an extension. For example, "maps/dojo.tmx" becomes "dojo" before
    /// comparing with each NPC's tilemap name.
    /// </summary>
    public static List<NPC> GetNPCsByMap(string in_tilemap) {
        // Strips the directories first so that dots in folder names don't interfere with the split
        // below.
        string tilemap = GetFilenameWithoutPath(in_tilemap);
        // Keeps everything before the first dot of the bare file name.
        tilemap = tilemap.Split('.')[0];
        List<NPC> retNPCs = new List<NPC>();
        foreach(NPC npc in npcs) {
            if(npc.TilemapName.Equals(tilemap)) {
                retNPCs.Add(npc);
            }
        }
        return retNPCs;
    } // GetNPCsByMap

    public static void LoadVariablesFromXML() {
        string xmlText = LoadTextFile(variableXMLFilename);
        doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(xmlText);

        // Values go into GameState.GlobalVariables, replacing the dictionary, so every variable is
        // reset to its initial value on each call.
        GameState.GlobalVariables = new Dictionary<int, int>();
        // Loop through all global variables defined
        foreach(XmlNode node in doc.DocumentElement.ChildNodes) {
            int id = int.Parse(node.Attributes["id"].Value);
            int initValue = int.Parse(node["init_value"].InnerText);

            // Dictionary.Add throws if two variables share an id.
            GameState.GlobalVariables.Add(id, initValue);
        }
    }

    /* ------- Attacks Animations ------- */
    public static void LoadAttackAnimations() {
        // Replaces the whole dictionary, so earlier overrides are dropped on reload.
        attackAnimations = new Dictionary<int, Texture2D>();
        // Keys run from 1 to _numOfCombatAnimations, matching the numbers in the file names.
        for(int i = 0; i < _numOfCombatAnimations; i++) {
            Texture2D tempAnim = LoadTextureFile("animations/attackanim_" + (i+1));
            attackAnimations.Add((i+1), tempAnim);
        }   
        // The mod folder is optional, and only the built-in animations are used when it is absent.
        bool dirExists = Directory.Exists(modFolder + animationsDirectory);
        if(dirExists) {
            string[] files = Directory.GetFiles(modFolder + animationsDirectory);
            foreach(string file in files) {
                // Strips the extension and then the directories. For example,
                // ".../animations/attackanim_3.png" becomes "attackanim_3".
                string filename = file.Split('.')[0];
                filename = DAL.GetFilenameWithoutPath(filename);
                // The number after the first underscore picks the slot, so "attackanim_3"
                // overrides animation 3. A name without an underscore or number throws.
                int whichAnim = Convert.ToInt32(filename.Split('_')[1]);
                // Reloaded through LoadTextureFile by relative name, which looks in modFolder
                // first and tries the candidate extensions.
                Texture2D tempCustomAnim = DAL.LoadTextureFile(animationsDirectory + "/" + filename);
                // Removing the key before Add lets a mod file replace a built-in texture. A new
                // number simply adds a slot.
                if(attackAnimations.ContainsKey(whichAnim)) {
                    attackAnimations.Remove(whichAnim);
                }
                attackAnimations.Add(whichAnim, tempCustomAnim);
            }
        }
    }

    /* ------ Random Encounters ------ */
    public static void LoadRandomEncountersFromXML () {
        // Runs after the student load, because each encounter group resolves its members through
        // GetStudentByID.
        string xmlText = LoadTextFile(encountersXMLFilename);
        doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.LoadXml(xmlText);
        
		// Load all encounter groups
        foreach(XmlNode node in doc.DocumentElement["encounter_groups"].ChildNodes) {
            // The encounter_groups section must come first in the method, since the
            // specific_encounters loop below looks groups up by ID.
            int id = Convert.ToInt32(node.Attributes["id"].Value);
            string name = node.Attributes["name"].Value;
            
            // This local list shadows the static students field inside this loop.
            List<EncounterGroupStudent> students = new List<EncounterGroupStudent>();
            
            foreach(XmlNode child in node.ChildNodes) {
                int studentID = Convert.ToInt32(child.Attributes["id"].Value);
                int levelMin = Convert.ToInt32(child.Attributes["level_min"].Value);
                int levelMax = Convert.ToInt32(child.Attributes["level_max"].Value);
                int frequency = Convert.ToInt32(child.Attributes["frequency"].Value);

                // A student ID that isn't loaded gives null, which is stored in the group
                // unchanged.
                Student temp = DAL.GetStudentByID(studentID);
                students.Add(new EncounterGroupStudent(temp, levelMin, levelMax, frequency));
            }
            EncounterGroup group = new EncounterGroup(id, name, students);
            DAL.encounterGroups.Add(group);
        }

		// Load all encounter areas, each a region of a map tied to an encounter group.
        foreach(XmlNode node in doc.DocumentElement["specific_encounters"].ChildNodes) {
            // Each area gives its tilemap name, two corner points and a group ID.
            int id = Convert.ToInt32(node.Attributes["id"].Value);
            string tilemap = node["tilemap"].InnerText;
            int minX = Convert.ToInt32(node["start_point"].Attributes["x"].Value);
            int minY = Convert.ToInt32(node["start_point"].Attributes["y"].Value);
            int maxX = Convert.ToInt32(node["end_point"].Attributes["x"].Value);
            int maxY = Convert.ToInt32(node["end_point"].Attributes["y"].Value);

            // Corners may be written in any order; these swaps make start the minimum corner and
            // end the maximum corner. For example, start (10,4) and end (2,8) become start (2,4)
            // and end (10,8).
            if(minX > maxX) {
                int temp = minX;
                minX = maxX;
                maxX = temp;                
            }
            if(minY > maxY) {
                int temp = minY;
                minY = maxY;
                maxY = temp;
            }

            Vector2 start = new Vector2(minX, minY);
            Vector2 end = new Vector2(maxX, maxY);
            // The group element holds the ID of a group loaded by the first loop.
            int egID = Convert.ToInt32(node["group"].InnerText);

            // Returns null if no group has this ID.
            EncounterGroup group = DAL.GetEncounterGroupByID(egID);

            Encounter en = new Encounter(id, tilemap, start, end, group);
            DAL.encounters.Add(en);
        }
    }

    /* --------- Searches and other get-data functions --------- */
    public static EncounterGroup GetEncounterGroupByID(int in_id) {
        // Linear scan that returns the first match, or null.
        EncounterGroup retEG = null;
        foreach(EncounterGroup eg in encounterGroups) {
            if(eg.ID == in_id) {
                retEG = eg;
                break;
            }
        }
        return retEG;
    }

    /// <summary>
    /// Linear scan over the loaded areas, returning null when the ID is absent.
    /// </summary>
    public static Encounter GetEncounterByID(int in_id) {
        Encounter retEn = null;
        foreach(Encounter en in encounters) {
            if(en.ID == in_id) {
                retEn = en;
                break;
            }
        }
        return retEn;
    }

    /// <summary>
    /// The rectangle starts at the texture origin. With pixelsPerUnit equal to width, the sprite is
    /// one world unit wide; a 16x16 region becomes 1x1 units with a center pivot.
    /// </summary>
    public static Sprite CreateSpriteFromTexture(Texture2D in_texture, int width, int height) {
        // The center pivot is (0.5, 0.5) in normalized coordinates.
        Sprite newSprite = Sprite.Create(in_texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), width);
        return newSprite;
    }

    /// <summary>
    /// Uses the whole texture, so the resulting sprite is also one unit wide.
    /// </summary>
    public static Sprite CreateSpriteFromTexture(Texture2D in_texture) {
        return CreateSpriteFromTexture(in_texture, in_texture.width, in_texture.height);
    }

    /// <summary>
    /// Returns the part after the last separator. For example, "maps\\dojo.tmx" becomes "dojo.tmx";
    /// the extension is kept.
    /// </summary>
    public static string GetFilenameWithoutPath(string in_filename) {
        string retVal = in_filename;
        // Backslash paths are checked first, and in that case forward slashes are not considered.
        if(retVal.Contains("\\")) {
            retVal = in_filename.Substring(in_filename.LastIndexOf("\\") + 1);
        }
        else {
            // When there is no slash, LastIndexOf returns -1 and Substring(0) returns the whole
            // string.
            retVal = in_filename.Substring(in_filename.LastIndexOf("/") + 1);
        }
        return retVal;
    } // GetFilenameWithoutPath

    /// <summary>
    /// Returns the contents of a mod file if one exists, otherwise the text of a Resources
    /// TextAsset.
    /// </summary>
    public static string LoadTextFile(string in_filename) {
        string retVal = string.Empty;

        bool foundFile = false;
        string theFilename = String.Empty;

        // The bare name is tried first, then .xml, .txt and .tmx. The first existing file wins, so
        // "core/items" would win over "core/items.xml".
        foreach(string s in new string[] {String.Empty, ".xml", ".txt", ".tmx"}) {
            if(File.Exists(modFolder + in_filename + s)) {
                foundFile = true;
                theFilename = s;
                break;
            }            
        }
        // The file is read in full into one string.
        if(foundFile) {
            retVal = File.ReadAllText(modFolder + in_filename + theFilename);
        } else {
            // Resources paths take no extension, so everything from the first dot on is removed.
            // For example, "maps/dojo.tmx" loads "data/maps/dojo".
            string name = in_filename;
            if(name.Contains(".")) {
                name = name.Substring(0, name.IndexOf('.'));
            }
            // Resources.Load returns null when no asset exists at that path.
            TextAsset tempText = Resources.Load<TextAsset>(dataFolder + name);
            if(tempText == null) {
            	Debug.Log("Load Text File null: " + name);
            }
            retVal = tempText.text;
        }

        return retVal;
    } // LoadTextFile

	/// <summary>
	/// Reads a mod image if one exists, otherwise loads a Resources texture from guiDataFolder.
	/// </summary>
	public static Texture2D LoadTextureFile(string in_filename) {
		// Starts at 0x0; LoadImage resizes it to the decoded image's dimensions.
		Texture2D tex = new Texture2D(0, 0);
		tex.filterMode = FilterMode.Point;
		tex.wrapMode = TextureWrapMode.Clamp;
		bool foundFile = false;

        // Placeholder buffer that is replaced when a file is found.
        byte[] bytes = new byte[1];
		// Same search order as for text: the exact name, then .png, .jpg and .bmp.
		foreach(string s in new string[] {String.Empty, ".png", ".jpg", ".bmp"}) {
			if(File.Exists(modFolder + in_filename + s)) {
				foundFile = true;
				bytes = File.ReadAllBytes(modFolder + in_filename + s);
	            break;
			}            
		}
		if(foundFile) {
			// Decodes the PNG or JPG bytes into this texture, which keeps the Point filter set
			// above.
			tex.LoadImage(bytes);			
		} else {
			// This replaces the texture object, so the Point filter set above does not apply to
			// assets from Resources.
			tex = Resources.Load<Texture2D>(guiDataFolder + in_filename);
		}
		if(tex == null) {
			Debug.Log("Null: " + guiDataFolder + in_filename);
		}
		// Clamp is set again here so textures from both sources get it.
		tex.wrapMode = TextureWrapMode.Clamp;

		return tex;
	} // LoadTextureFile

	/// <summary>
	/// Looks under the "music" subfolder unless another one is given. Returns a mod .ogg file
	/// loaded through WWW, or a Resources clip.
	/// </summary>
	public static AudioClip LoadAudioFile(string in_filename, string in_subDirectory = "music") {
		AudioClip clip = new AudioClip();
		// Drops the extension. For example, "theme.ogg" under "music" gives the path
		// "music/theme".
		string filenameNoExt = in_filename.Split('.')[0];
		string path = in_subDirectory + "/" + filenameNoExt;

		bool foundFile = false;
		// Tries the bare path and then .ogg. The loop has no break, so both candidates are
		// checked.
		foreach(string s in new string[] {String.Empty, ".ogg"}) {
			if(File.Exists(modFolder + path + s)) {
				foundFile = true;
				WWW www = new WWW("file:///" + modFolder + path + s);
				clip = www.audioClip;
				// Spins until the request reports done or until 10000 iterations pass, whichever
				// comes first.
				int timeout = 0;
				while(!www.isDone) {
					timeout++;
					if(timeout > 10000) {
						break;
					}
				}
				clip.name = filenameNoExt;
			}            
		}
		// Falls back to Resources under dataFolder, for example "data/music/theme".
		if(!foundFile) {
			// Resources.Load returns null when no clip is found there.
			clip = Resources.Load<AudioClip>(dataFolder + path);
		}

		return clip;
	} // LoadAudioFile
} // DAL class
