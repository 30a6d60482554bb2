/// <summary>
/// Holds the fixed description of one encounter: its ID, a tilemap string, start and end points,
/// and the EncounterGroup it draws from, all set once and read-only afterwards. Both constructors
/// end in Initialize, and the integer one first builds the two Vector2 points from x/y pairs, so an
/// encounter looks the same whichever way it was made.
/// </summary>
public class Encounter
{
	public int ID { get; private set; }
	
	public string Tilemap { get; private set; }
	public UnityEngine.Vector2 StartPoint { get; private set; }
	public UnityEngine.Vector2 EndPoint { get; private set; }
	
	public EncounterGroup EncounterGroup { get; private set; }
	
	public Encounter(int in_id, string in_tilemap, UnityEngine.Vector2 in_startPoint, UnityEngine.Vector2 in_endPoint, EncounterGroup in_group)
	{
		Initialize(in_id, in_tilemap, in_startPoint, in_endPoint, in_group);
	}
	
	public Encounter(int in_id, string in_tilemap, int in_startX, int in_startY, int in_endX, int in_endY, EncounterGroup in_group)
	{
		UnityEngine.Vector2 startPoint = new UnityEngine.Vector2(in_startX, in_startY);
		UnityEngine.Vector2 endPoint = new UnityEngine.Vector2(in_endX, in_endY);
		Initialize(in_id, in_tilemap, startPoint, endPoint, in_group);
	}
	
	void Initialize(int in_id, string in_tilemap, UnityEngine.Vector2 in_startPoint, UnityEngine.Vector2 in_endPoint, EncounterGroup in_group)
	{
		ID = in_id;
		Tilemap = in_tilemap;
		StartPoint = in_startPoint;
		EndPoint = in_endPoint;
		EncounterGroup = in_group;
	}
}
