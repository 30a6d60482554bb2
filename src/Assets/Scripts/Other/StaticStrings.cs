/*
 * Shared text constants: the resource path for NPC data and the messages shown when a status
 * effect wears off.
 */
using UnityEngine;

public static class StaticStrings
{
	public static string NPC_FILENAME = "Data/npcs";
	
	/// <summary>
	/// One phrase without a subject for each StatusTypes value except None.
	/// </summary>
	public static class StatusEffect
	{
		public static string WearsOff_Stun = "is no longer stunned!";
		public static string WearsOff_Wound = "is no longer bleeding!";
		public static string WearsOff_Disorient = "is no longer disoriented!";
		public static string WearsOff_Blind = "is no longer blinded!";
		public static string WearsOff_Cripple = "is no longer crippled!";
	}
}
