/*
 * Plays music and sound effects through the single AudioSource on this object, and registers
 * itself in GameState.soundManager when it wakes. Songs load from the "Music/" resources, and
 * sound effects load from "Sound/". The two menu sounds are preloaded into a static cache. Each
 * non-combat song that actually starts is remembered in a static field, so PlayOverworldSong can
 * return to it after a combat track. Awake must run before PlaySound, because the cache is created
 * there.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(AudioSource))]
public class SoundManager : MonoBehaviour
{
	
	/// <summary>
	/// Substrings matched against map names in DetermineAmbientMusic; a map name containing any
	/// entry gets the indoor song.
	/// </summary>
	public string[] IndoorMaps;
	
	#region CONSTANTS
	/// <summary>
	/// PlaySong overwrites this whenever a non-combat song starts, so it holds the last ambient
	/// song loaded.
	/// </summary>
	private static string _overworldSong = "overworld";
	private static string _indoorSong = "indoor";
	private static string _outdoorSong = "overworld";
	#endregion
	
	#region PUBLIC FIELDS
	/// <summary>
	/// Combat tracks are expected to be named combat_1 through combat_N.
	/// </summary>
	public int NumberOfCombatSongs = 1;
	#endregion
	
	#region PRIVATE FIELDS
	private static Dictionary<string, AudioClip> _cachedSounds;
	#endregion
	
	#region PUBLIC METHODS
	void Awake()
	{
		GameState.soundManager = this;
		_cachedSounds = new Dictionary<string, AudioClip>();
		_cachedSounds.Add("menu_up", Resources.Load<AudioClip>("Sound/menu_up"));
		_cachedSounds.Add("menu_down", Resources.Load<AudioClip>("Sound/menu_down"));
	}
	
	public void PlaySong(string in_songName, bool in_loop = true, bool in_isCombatSong = false)
	{
		
		// Compares by clip name, so a song already assigned is not restarted, even if it has
		// stopped playing.
		if(GetComponent<AudioSource>().clip != null && GetComponent<AudioSource>().clip.name.Equals(in_songName))
		{
			return;
		}
		
        AudioClip songClip = Resources.Load<AudioClip>("Music/" + in_songName);
		
		// A missing asset leaves the current clip untouched and does not update _overworldSong.
		if(songClip == null)
		{
			return;
		}
		
		GetComponent<AudioSource>().clip = songClip;
		GetComponent<AudioSource>().loop = in_loop;
		GetComponent<AudioSource>().Play();

		// Combat songs are not recorded, so PlayOverworldSong goes back to the song from before
		// the fight.
		if(!in_isCombatSong)
		{
			_overworldSong = in_songName;
		}
	}
	
	public void PlaySound(string in_soundName)
	{
		AudioClip clip;
		// Only the two menu sounds come from the cache; other sounds are loaded on every call and
		// never added to it.
		if(_cachedSounds.ContainsKey(in_soundName))
			clip = _cachedSounds[in_soundName];
		else
			clip = Resources.Load<AudioClip>("Sound/" + in_soundName);
		
		GetComponent<AudioSource>().PlayOneShot(clip);
	}

	public void PlayRandomCombatSong()
	{
		// The integer Random.Range excludes its maximum, so with NumberOfCombatSongs = 3 it gives
		// 0–2, and adding 1 gives combat_1 to combat_3.
		int trackNo = UnityEngine.Random.Range(0, NumberOfCombatSongs) + 1;
		string trackName = "combat_" + trackNo;
		
		PlaySong(trackName, true, true);
	}

	public void PlayOverworldSong()
	{
		PlaySong(_overworldSong, true, false);
	}

	public void DetermineAmbientMusic(string in_mapName)
	{
		bool isIndoors = false;
		// The first entry that is a substring of the map name wins, and the search stops there.
		foreach(string roomStr in IndoorMaps)
		{
			if(in_mapName.Contains(roomStr))
			{
				PlaySong(_indoorSong, true, false);
				isIndoors = true;
				break;
			}
		}
		if(!isIndoors)
		{
			PlaySong(_outdoorSong, true, false);
		}
	}

	public string GetCurrentSong()
	{
		// Requires a clip to have been assigned by an earlier PlaySong.
		return GetComponent<AudioSource>().clip.name;
	}

	public void PlayAttackSound(StatusTypes in_type)
	{
		// For example, StatusTypes.Wound gives the sound name "attack_wound".
		string soundName = "attack_" + in_type.ToString().ToLower();
		this.PlaySound(soundName);
	}
	
	public void PlayAttackSound(bool in_isWeapon)
	{
		string soundName = "attack_";
        if (in_isWeapon)
            soundName += "weapon";
        else
            soundName += "regular";

		this.PlaySound(soundName);
	}
	
	public void PlayAttackSound(List<StatusEffect> in_effects, bool in_isWeapon)
	{
		// Only the first effect picks the sound; an empty list or Disorient falls back to the
		// weapon or regular sound.
		if(in_effects.Count > 0 && in_effects[0].Type != StatusTypes.Disorient)
		{
			PlayAttackSound(in_effects[0].Type);
		}
		else
		{
			PlayAttackSound(in_isWeapon);
		}
	}
	#endregion
}
