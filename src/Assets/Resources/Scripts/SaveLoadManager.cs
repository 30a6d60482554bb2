using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Persists game state in PlayerPrefs with key prefixes "p." for player, "s." for stash, "w." for
/// world and "m." for settings. Records are ';'-separated and their fields '_' or ':'-separated.
/// </summary>
public class SaveLoadManager : MonoBehaviour
{
	#region PRIVATE FIELDS
	private string _map;
	private Vector2 _position;
	private string _song;
	#endregion
	
	#region PUBLIC METHODS
	public void Save()
	{
		SavePlayer();
		SaveStash();
		SaveWorld();
	}
	
	/// <summary>
	/// World loads before player and stash. GameState.LoadGame and PlaySong run last because they
	/// use _map, _position and _song, which the loaders fill.
	/// </summary>
	public void Load()
	{
		LoadWorld();
		LoadPlayer();
		LoadStash();
		
		GameState.LoadGame(_map, _position);
		GameState.PlaySong(_song, true);
	}
	
	public bool DoesSaveExist()
	{
		// Only "p.map" is checked, so a save counts as present even if stash or world keys were
		// never written.
		return PlayerPrefs.HasKey("p.map");
	}
	
	// Saves player-specific info: internal map, position on map, wallet, facing direction, et cetera.
	private void SavePlayer()
	{
		Player player = GameState.player;
		
		PlayerPrefs.SetString("p.map", GameState.tilemap.CurrentMapName);
		
		// Convert.ToInt32 rounds halves to even, e.g. 2.5 gives 2 and 3.5 gives 4. Position is
		// stored and restored as whole tiles.
		PlayerPrefs.SetInt("p.pos.x", Convert.ToInt32(player.CurrentPosition.x));
		PlayerPrefs.SetInt("p.pos.y", Convert.ToInt32(player.CurrentPosition.y));
		
		PlayerPrefs.SetInt("p.money", player.CurrentMoney);
		
		PlayerPrefs.SetInt("p.randSteps", player.CurrentRandomEncounterSteps);
		
		// Stored as the enum's int (North=0 to West=3) and cast back in LoadPlayer.
		PlayerPrefs.SetInt("p.direction", Convert.ToInt32(player.FacingDirection));
		
		PlayerPrefs.SetString("p.history", player.StudentHistory.GetSerializedHistory());
		
		int numItems = player.GetNumberOfItems();
		string itemStr = string.Empty;
		
		for(int i = 0; i < numItems; i++)
		{
			Item currItem; int currAmt;
			player.GetItemAndAmountAtIndex(i, out currItem, out currAmt);
			
			// Each record is "ID_amount;", e.g. two items give "12_3;5_1" once the trailing ';' is
			// removed.
			itemStr += string.Empty + currItem.ID + "_" + currAmt + ";";
		}
		
		RemoveTrailingSemicolon(ref itemStr);
		
		PlayerPrefs.SetString("p.items", itemStr);
		
		string studentStr = string.Empty;
		
		for(int i = 0; i < player.Team.Length; i++)
		{
			Student currStudent = player.Team[i];
			if( currStudent != null )
			{
				
				// SerializeStudent's result is appended only after it returns, so a failing
				// student is left out entirely, with no partial text.
				try
				{
					studentStr += SerializeStudent(currStudent);	
				}
				catch(Exception e)
				{
					Debug.LogError("Error serializing student.");
				}
				
			}
		}
		
		RemoveTrailingSemicolon(ref studentStr);
		
		PlayerPrefs.SetString("p.students", studentStr);
	}
	
	/// <summary>
	/// Record layout is ID_Level_Exp_NextExp_[current stats]_[max stats]_[ability
	/// IDs]_[type-duration-intensity,...]; and the trailing ';' lets records be concatenated.
	/// </summary>
	private string SerializeStudent(Student student)
	{
		string serialized = string.Empty;
		
		serialized += student.ID + "_" + 
			student.Level + "_" + student.Experience + "_" + 
			student.NextLevelExperience + "_" + 
			SerializeStats(student.CurrentStats) + "_" + 
			SerializeStats(student.MaxStats) + "_";
		
		string abilitiesStr = "[";
		foreach(Ability ability in student.KnownAbilities)
			abilitiesStr += ability.ID + ",";
		// The trailing comma is cut only if an ID was added, so an empty list stays "[]".
		if(abilitiesStr.Length > 1)
			abilitiesStr = abilitiesStr.Substring(0, abilitiesStr.Length - 1);
		abilitiesStr += "]";
		
		serialized += abilitiesStr + "_";
		
		string effectsStr = "[";
		foreach(StatusEffect effect in student.StatusEffects)
		{
			effectsStr += Convert.ToInt32(effect.Type) + "-" + effect.Duration + "-" + effect.Intensity + ",";
		}
		if(effectsStr.Length > 1)
			effectsStr = effectsStr.Substring(0, effectsStr.Length - 1);
		effectsStr += "]";
		
		serialized += effectsStr + ";";
		
		return serialized;
	}
	
	/// <summary>
	/// Layout is "[Attack,Defense,Health,Special,Speed]", e.g. "[10,8,30,5,7]"; commas sit inside
	/// brackets so '_' and ';' stay free as outer separators.
	/// </summary>
	private string SerializeStats(Stats in_stats)
	{
		string serialized = "[" + 
			in_stats.Attack + "," + 
			in_stats.Defense + "," + 
			in_stats.Health + "," +
			in_stats.Special + "," + 
			in_stats.Speed + "]";
		
		return serialized;
	}
	
	// Saves items and Students stored in the RA's stash.
	private void SaveStash()
	{
		int numItems = GameState.stash.GetNumberOfItems();
		string itemStr = string.Empty;
		
		for(int i = 0; i < numItems; i++)
		{
			Item currItem; int currAmt;
			GameState.stash.GetItemAndAmountAtIndex(i, out currItem, out currAmt);
			
			itemStr += string.Empty + currItem.ID + "_" + currAmt + ";";
		}
		
		RemoveTrailingSemicolon(ref itemStr);
		
		PlayerPrefs.SetString("s.items", itemStr);
		
		string studentStr = string.Empty;
		
		// Unlike the team loop, there is no try here, so a throw leaves Save before SaveWorld
		// runs.
		for(int i = 0; i < GameState.stashedRoster.Count; i++)
		{
			Student currStudent = GameState.stashedRoster[i];
			if(currStudent != null)
			{
				studentStr += SerializeStudent(currStudent);
			}
		}
		
		RemoveTrailingSemicolon(ref studentStr);
		
		PlayerPrefs.SetString("s.students", studentStr);
	}
	
	// Saves the current state of the world: past events (including checkpoint data), Shop inventories, static NPC locations, current background music, et cetera.
	private void SaveWorld()
	{
		// Save information about the most recent checkpoint.
		string checkpStr = GameState.currentCheckpoint.TilemapName + ":" + GameState.currentCheckpoint.Position.x + "," + GameState.currentCheckpoint.Position.y + ";";
		// Stored as "mapName:x,y;" and LoadWorld trims the trailing ';' off y.
		PlayerPrefs.SetString("w.checkpoint", checkpStr);
		
		// Serialize globals.
		string varStr = string.Empty;
		
		foreach(KeyValuePair<int, int> variable in GameState.GlobalVariables)
		{
			varStr += string.Empty + variable.Key + ":" + variable.Value + ";";
		}
		
		RemoveTrailingSemicolon(ref varStr);
		
		PlayerPrefs.SetString("w.variables", varStr);
		
		string eventStr = string.Empty;
		string destroyStr = string.Empty;
		string posStr = string.Empty;
		string shopStr = string.Empty;
		
		foreach(NPC npc in DAL.npcs)
		{
			if( npc.HasEvents )
			{
				// NPCs at event 1 or below are not written, so LoadWorld leaves their CurrentEvent
				// as it already is.
				if( npc.CurrentEvent > 1 )
				{
					eventStr += string.Empty + npc.ID + ":" + npc.CurrentEvent + ";";
				}
				
				foreach( NPCEvent npcEvent in npc.Events )
				{
					if( npcEvent.Type == NPCEventType.Shop )
					{
						// Record layout is "npcID_eventID:itemID_amt,itemID_amt;". An empty shop
						// gives "npcID_eventID:;", which the loader tolerates.
						shopStr += npc.ID + "_" + npcEvent.ID + ":";
						Shop shop = npcEvent as Shop;
						
						for(int i = 0; i < shop.Items.Count; i++)
						{
							shopStr += shop.Items[i].ID + "_" + shop.Amounts[i] + ",";
						}
						
						if(shop.Items.Count > 0)
							shopStr = shopStr.Substring(0, shopStr.Length - 1);
						
						shopStr += ";";
					}
				}	
			}
			
			if(npc.IsDestroyed)
				destroyStr += npc.ID + ";";
			
			// LoadWorld parses these coordinates with Convert.ToInt32, so they must print as whole
			// numbers.
			posStr += string.Empty + npc.ID + ":" + npc.StartLocation.x + "_" + npc.StartLocation.y + ";";
		}
		
		RemoveTrailingSemicolon(ref eventStr);
		RemoveTrailingSemicolon(ref destroyStr);
		RemoveTrailingSemicolon(ref posStr);
		RemoveTrailingSemicolon(ref shopStr);
		
		PlayerPrefs.SetString("w.events", eventStr);
		PlayerPrefs.SetString("w.destroys", destroyStr);
		PlayerPrefs.SetString("w.npcpos", posStr);
		PlayerPrefs.SetString("w.shops", shopStr);
		
		// Save name of current music track.
		string song = GameState.soundManager.GetCurrentSong();
		PlayerPrefs.SetString("w.song", song);
	}
	
	public void SaveSound()
	{
		// Settings use the "m." prefix and are written separately from Save.
		PlayerPrefs.SetFloat("m.sound", AudioListener.volume);
	}
	
	public void SaveGreenMode(bool enabled)
	{
		// Stored as 1 or 0; LoadMeta enables the mode only for exactly 1.
		int value = 0;
		if(enabled)
			value = 1;
		
		PlayerPrefs.SetInt("m.greenMode", value);
	}
	
	/// <summary>
	/// Each field has its own try, so one bad key does not stop the rest. A missing key reads as 0
	/// or an empty string.
	/// </summary>
	private void LoadPlayer()
	{
		Player player = GameState.player;
		
		try
		{
			_map = PlayerPrefs.GetString("p.map");	
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading map.");
		}
		
		try
		{
			_position = new Vector2(PlayerPrefs.GetInt("p.pos.x"), PlayerPrefs.GetInt("p.pos.y"));
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading player position.");
		}
		
		try
		{
			player.SetMoney(PlayerPrefs.GetInt("p.money"));	
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading player money.");
		}
		
		try
		{
			player.CurrentRandomEncounterSteps = PlayerPrefs.GetInt("p.randSteps");
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading random encounter steps.");
		}
		
		try
		{
			player.SetFacingDirection((Direction)PlayerPrefs.GetInt("p.direction"));
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading facing direction.");
		}
		
		try
		{
			player.StudentHistory.DeserializeHistory(PlayerPrefs.GetString("p.history"));	
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading student history.");
		}
		
		try
		{
			// Cleared first so loaded items replace the current inventory instead of adding to it.
			player.ClearAllItems();
			
			string itemStr = PlayerPrefs.GetString("p.items");
			
			string[] items = itemStr.Split(';');
			
			// An empty string splits into one empty entry. Checking the first entry for '_' skips
			// that case.
			if( items[0].Contains("_"))
			{
				for(int i = 0; i < items.Length; i++)
				{
					string[] itemData = items[i].Split('_');
					
					int id = Convert.ToInt32(itemData[0]);
					int amt = Convert.ToInt32(itemData[1]);
					
					player.AddItem(id, amt);
				}	
			}
			
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading player items.");
		}
		
		try
		{
			player.RemoveAllStudents();
			
			string studentStr = PlayerPrefs.GetString("p.students");
			
			string[] studentStrings = studentStr.Split(';');
			
			// An empty key still yields one empty entry here. Each entry has its own try, so a
			// failing one is logged and the rest still load.
			foreach(string str in studentStrings)
			{
				try
				{
					Student student = new Student(str);
					player.AddStudent(student, true);
				}
				catch(Exception e)
				{
					Debug.LogError("Error loading student from string: " + str);
				}
			}
			
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading player students.");
		}
	}
	
	// Loads Students and items stored in the stash.
	private void LoadStash()
	{
		try
		{
			GameState.stash.Reset();
			
			string itemStr = PlayerPrefs.GetString("s.items");
			
			string[] items = itemStr.Split(';');
			
			if( items[0].Contains("_"))
			{
				for(int i = 0; i < items.Length; i++)
				{
					string[] itemData = items[i].Split('_');
					
					int id = Convert.ToInt32(itemData[0]);
					int amt = Convert.ToInt32(itemData[1]);
					
					GameState.stash.Add(DAL.GetItemByID(id), amt);
				}	
			}
		}	
		catch(Exception e)
		{
			Debug.LogError("Error loading stash items.");
		}
		
		try
		{
			// Replaced before parsing. If parsing throws partway, the roster keeps only the
			// students added so far.
			GameState.stashedRoster = new List<Student>();
			
			string studentStr = PlayerPrefs.GetString("s.students");
			
			string[] students = studentStr.Split(';');
			
			if(students[0].Contains("_"))
			{
				foreach(string serialized in students)
				{
					Student currStudent = new Student(serialized);
					GameState.stashedRoster.Add(currStudent);
				}
			}
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading stash students.");
		}
		
		
	}
	
	// Loads information about the state of the world--past events, static NPC positions, et cetera.
	private void LoadWorld()
	{
		// Load stored checkpoint information.
		try
		{
			string checkpStr = PlayerPrefs.GetString("w.checkpoint");
		
			// The map name is everything before the first ':', so tilemap names must not contain
			// ':'.
			string[] dataChunks = checkpStr.Split(':');
			
			string tilemapName = dataChunks[0];
			string[] xyData = dataChunks[1].Split(',');
			
			float x = Convert.ToSingle(xyData[0]);
			float y = Convert.ToSingle(xyData[1].TrimEnd(';'));
			
			GameState.currentCheckpoint = new Checkpoint(tilemapName, new Vector2(x, y));
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading checkpoint.");
		}
		
		// Load globals from a serialized string.
		try
		{
			string varStr = PlayerPrefs.GetString("w.variables");
			
			// Skips the single empty entry that Split would give for a missing key.
			if(varStr.Length > 0)
			{
				string[] vars = varStr.Split(';');
				
				foreach(string variable in vars)
				{
					int id = Convert.ToInt32(variable.Split(':')[0]);
					int value = Convert.ToInt32(variable.Split(':')[1]);
					
					// Saved IDs overwrite existing values. Globals absent from the save keep their
					// current values.
					if( GameState.GlobalVariables.ContainsKey(id) )
						GameState.GlobalVariables[id] = value;
					else
						GameState.GlobalVariables.Add(id, value);
				}
			}
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading global variables.");
		}
		
		
		// Load all serialized information and push the data to all NPCs.
		
		try
		{
			string eventStr = PlayerPrefs.GetString("w.events");
			
			if(eventStr.Length > 0)
			{
				string[] events = eventStr.Split(';');
				
				// The try wraps the whole loop, so one bad record stops the remaining records of
				// this block.
				foreach(string evt in events)
				{
					int ID = Convert.ToInt32(evt.Split(':')[0]);
					int eventID = Convert.ToInt32(evt.Split(':')[1]);
					
					DAL.GetNPCByID(ID).CurrentEvent = eventID;
				}
			}
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading NPC current events.");
		}
		
		try
		{
			string destroyStr = PlayerPrefs.GetString("w.destroys");
			
			if(destroyStr.Length > 0)
			{
				string[] destroys = destroyStr.Split(';');
				
				foreach(string dstr in destroys)
				{
					int ID = Convert.ToInt32(dstr);
					
					DAL.GetNPCByID(ID).Destroy();
				}
			}
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading NPC destroys.");
		}
		
		try
		{
			string posStr = PlayerPrefs.GetString("w.npcpos");
			
			if(posStr.Length > 0)
			{
				string[] posArr = posStr.Split(';');
				
				foreach(string pstr in posArr)
				{
					string[] posInfo = pstr.Split(':');
					
					int curID = Convert.ToInt32(posInfo[0]);
					
					string[] posData = posInfo[1].Split('_');
					
					DAL.GetNPCByID(curID).SetLocation( new Vector2(Convert.ToInt32(posData[0]), Convert.ToInt32(posData[1])), true);
				}
			}
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading NPC positions.");
		}
		
		try
		{
			string shopStr = PlayerPrefs.GetString("w.shops");
			
			if(shopStr.Length > 0)
			{
				string[] shops = shopStr.Split(';');
				
				foreach(string shop in shops)
				{
					string idInfo = shop.Split(':')[0];
					string itemData = shop.Split(':')[1];
					
					int npcID = Convert.ToInt32(idInfo.Split('_')[0]);
					int eventID = Convert.ToInt32(idInfo.Split('_')[1]);
					
					NPC curr = DAL.GetNPCByID(npcID);
					Shop currShop = curr.GetEventByID(eventID) as Shop;
					// Reset first so saved amounts replace the shop's current stock.
					currShop.ResetInventory();
					
					// RemoveEmptyEntries handles shops saved with no items, whose item part is
					// empty.
					string[] itemStrings = itemData.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
					
					foreach(string itemString in itemStrings)
					{
						int itmID = Convert.ToInt32(itemString.Split('_')[0]);
						int amt = Convert.ToInt32(itemString.Split('_')[1]);
						
						currShop.AddItemToInventory(DAL.GetItemByID(itmID), amt);
					}
				}
			}
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading Shop items.");
		}
		
		try
		{
			_song = PlayerPrefs.GetString("w.song");
		}
		catch(Exception e)
		{
			Debug.LogError("Error loading current music.");
		}
	}
	
	public void LoadMeta()
	{
		// Without the key, the listener keeps its current volume.
		if( PlayerPrefs.HasKey("m.sound") )
		{
			AudioListener.volume = PlayerPrefs.GetFloat("m.sound");
		}
		
		// A missing key defaults to 0, which means off.
		int greenValue = PlayerPrefs.GetInt("m.greenMode", 0);
		
		bool greenEnabled = greenValue == 1 ? true : false;
		
		GameState.SetGreenMode(greenEnabled);
	}
	
	#endregion
	
	#region PRIVATE METHODS
	/// <summary>
	/// Drops the last character whatever it is. An empty string is left unchanged.
	/// </summary>
	private void RemoveTrailingSemicolon(ref string in_string)
	{
		if(in_string.Length > 0)
		{
			in_string = in_string.Substring(0, in_string.Length - 1);
		}
	}
	#endregion
}
