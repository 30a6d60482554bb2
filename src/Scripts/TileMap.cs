/*
 * Loads a map from XML text, builds one sprite GameObject per non-empty tile and places NPC
 * objects. It then answers movement, NPC and random-encounter queries for that map. LoadTilemap
 * must run before any query: it fills tilemap, which InstantiateTilemap and LoadRandomEncounters
 * both read, and those two allocate npcsOnTilemap and the encounter table. Tile data is indexed
 * [y][x], while npcsOnTilemap is indexed [x][y]. Start loads the blocking tile values and
 * registers this instance as GameState.tilemap.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class TileMap : MonoBehaviour 
{
	/// <summary>
	/// Pixel size of one tile. It is also passed as pixels per unit, so each tile spans one world
	/// unit and tile positions step by 1.
	/// </summary>
	public static int TILE_DIMENSIONS = 16;
	
	public Material tileMaterial;
	public Sprite[] tileset;
	
	/// <summary>
	/// Rows of tile values indexed [y][x]; each value is a 1-based tileset index, and 0 means no
	/// tile.
	/// </summary>
	public int[][] tilemap;
	
	public string CurrentMapName = string.Empty;
	
	public int[] collisionValues;
	
	/// <summary>
	/// Holds an NPC ID per cell, indexed [x][y]; 0 means the cell is empty.
	/// </summary>
	public int[][] npcsOnTilemap;
	
	#region Member Variables
	
	private int _width;
	public int Width
	{
		get
		{
			return _width;
		}
	}
	
	private int _height;
	public int Height
	{
		get
		{
			return _height;
		}
	}
	
	private List<Encounter> _encounters;
	/// <summary>
	/// Has the same shape as tilemap; a cell is true where any encounter rectangle covers that
	/// tile.
	/// </summary>
	private bool[][] _encountersOnMap;
	
	#endregion
	
	#region Unity Methods
	
	void Start()
	{
		collisionValues = LoadCollisionsFromFile("core/collisions");
		
		GameState.tilemap = this;
	}
	
	#endregion
	
	#region Public Methods
	
	public void LoadTilemap(string in_mapName)
	{
		try
		{		
			// The lowercased name is kept, and it is what encounter tilemap names and the NPC map
			// lookup are matched against.
			CurrentMapName = in_mapName.ToLower();
			string filename = "maps/" + CurrentMapName;
			string xmlContents = DAL.LoadTextFile(filename);
			
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xmlContents);
			XmlNode mapNode = doc.GetElementsByTagName("map").Item(0);
			
			_width = int.Parse(mapNode.Attributes["width"].Value);
			_height = int.Parse(mapNode.Attributes["height"].Value);
			
			XmlNode dataNode = doc.GetElementsByTagName("data").Item(0);
			// Values are comma-separated in row order; with width 20, tile (x 3, y 2) is entry
			// 2*20+3 = 43.
			string[] indexData = dataNode.InnerText.Split(',');
			
			tilemap = new int[_height][];
			for (int yIndex = 0; yIndex < _height; ++yIndex)
			{
				tilemap[yIndex] = new int[_width];
				for (int xIndex = 0; xIndex < _width; ++xIndex)
				{
					tilemap[yIndex][xIndex] = int.Parse(indexData[yIndex * _width + xIndex]);
				}
			}
			
			XmlNode textureNode = doc.GetElementsByTagName("image").Item(0);
			string textureName = textureNode.Attributes["source"].Value;
			// Only the file name, without folder or extension, is used, and the texture is loaded
			// from maps/.
			textureName = DAL.GetFilenameWithoutPath(textureName).Split('.')[0];
			Texture2D sheetTexture = DAL.LoadTextureFile("maps/" + textureName);
			tileset = CreateTilesetFromTexture(sheetTexture);
			
			InstantiateTilemap(CurrentMapName);
			
			LoadRandomEncounters(CurrentMapName);
		}
		catch (System.Exception e)
		{
			AnalyticsManager.TrackError(e.Message);
			// Leave an empty map, not a half-loaded one that the player could walk on.
			UnloadCurrentTilemap();
			_width = 0;
			_height = 0;
		}
	}
	
	public void UnloadCurrentTilemap()
	{
		// Removes every tile and NPC object created under this transform.
		foreach (Transform child in transform)
		{
			Object.Destroy(child.gameObject);
		}
		Resources.UnloadUnusedAssets();
	}
	
	public bool CanWalk(int in_x, int in_y, out NPC npcInWay)
	{
		bool result = true;
		npcInWay = null;
		
		if (in_y >= tilemap.Length || in_x >= tilemap[in_y].Length)
		{
			result = false;
		}
		else if (npcsOnTilemap[in_x][in_y] > 0)
		{
			npcInWay = DAL.GetNPCByID(npcsOnTilemap[in_x][in_y]);
			result = false;
		}
		else
		{
			// Otherwise the tile blocks when its value appears in collisionValues.
			int tileIndex = tilemap[in_y][in_x];
			for (int i = 0; i < collisionValues.Length; ++i)
			{
				if (tileIndex == collisionValues[i])
				{
					result = false;
					break;
				}
			}
		}
		
		return result;
	}
	
	public bool HasRandomEncounter(int in_x, int in_y)
	{
		return _encountersOnMap[in_y][in_x];
	}
	
	public Student GetStudentForRandomEncounter(int in_x, int in_y)
	{
		// Encounter rectangles include both corners, and every encounter covering the tile is
		// pooled.
		List<Encounter> encounters = new List<Encounter>();
		foreach (Encounter encounter in _encounters)
		{
			if (in_x >= encounter.StartPoint.x)
			{
				if (in_x <= encounter.EndPoint.x)
				{
					if (in_y >= encounter.StartPoint.y)
					{
						if (in_y <= encounter.EndPoint.y)
						{
							encounters.Add(encounter);
						}
					}
				}
			}
		}
		
		List<EncounterGroupStudent> students = new List<EncounterGroupStudent>();
		foreach (Encounter encounter in encounters)
		{
			students.AddRange(encounter.EncounterGroup.Students);
		}
		
		int totalFrequency = 0;
		foreach (EncounterGroupStudent student in students)
		{
			totalFrequency += student.Frequency;
		}
		
		// Weighted pick: with frequencies 3 and 1, the total is 4 and the roll is 1 to 4. Rolls 1
		// to 3 reach 0 or below at the first student, and roll 4 reaches the second. If nothing is
		// picked, the result stays null.
		int roll = Random.Range(1, totalFrequency + 1);
		
		Student studentResult = null;
		foreach(EncounterGroupStudent student in students)
		{
			roll -= student.Frequency;
			if (roll <= 0)
			{
				// The picked entry is cloned, then given a level from MinLevel to MaxLevel
				// inclusive; Random.Range excludes its int maximum, hence the +1.
				studentResult = student.Student.Clone(false);
				int level = Random.Range(student.MinLevel, student.MaxLevel + 1);
				studentResult.SetLevel(level, true);
				break;
			}
		}
		
		return studentResult;
	}
	
	public void Interact(int in_x, int in_y)
	{
		int triggerID = npcsOnTilemap[in_x][in_y];
		if (triggerID > 0)
		{
			GameState.ActivateNPC(triggerID);
		}
	}
	
	public void RemoveNPCFromTilemap(int in_npcID)
	{
		// Clears only the first cell that holds this ID, then stops.
		for (int widthIndex = 0; widthIndex < npcsOnTilemap.Length; ++widthIndex)
		{
			for (int heightIndex = 0; heightIndex < npcsOnTilemap[widthIndex].Length; ++heightIndex)
			{
				if (npcsOnTilemap[widthIndex][heightIndex] == in_npcID)
				{
					npcsOnTilemap[widthIndex][heightIndex] = 0;
					return;
				}
			}
		}
	}
	
	public void SetNPCLocation(int in_npcID, int in_x, int in_y)
	{
		// Removal must come first; if the NPC were placed first, the search could clear the new
		// cell instead of the old one.
		RemoveNPCFromTilemap(in_npcID);
		npcsOnTilemap[in_x][in_y] = in_npcID;
	}
	
	public NPC GetNPCAtLocation(int in_x, int in_y)
	{
		// Both bounds are checked on each axis, so coordinates outside the map return null.
		if (in_x < npcsOnTilemap.Length && in_x >= 0 && in_y < npcsOnTilemap[in_x].Length && in_y >= 0 && npcsOnTilemap[in_x][in_y] != 0)
		{
			return DAL.GetNPCByID(npcsOnTilemap[in_x][in_y]);
		}
		return null;
	}
	#endregion
	
	#region Private Methods
	
	// Breaks up a texture into sprites based on tile dimensions
	// with 1px padding around each tile in the texture
	private Sprite[] CreateTilesetFromTexture(Texture2D in_texture)
	{
		// 1px border of transparency between tiles accounted for (+2)
		int columns = in_texture.width / (TILE_DIMENSIONS + 2);
		// Each cell is 18px: 16 for the tile plus a 1px border on each side. A 180x90 texture
		// gives 10 columns, 5 rows and 50 sprites.
		int rows = in_texture.height / (TILE_DIMENSIONS + 2);
		
		int numTiles = columns * rows;
		Sprite[] sprites = new Sprite[numTiles];
		
		for (int y = 0; y < rows; ++y)
		{
			for (int x = 0; x < columns; ++x)
			{
				int xStart = 1 + x * (TILE_DIMENSIONS + 2);
				// GetPixels counts y from the bottom, so row 0 is taken from the top; for a
				// 90px-high texture, yStart = 90-16-1 = 73.
				int yStart = in_texture.height - TILE_DIMENSIONS - 1 - y * (TILE_DIMENSIONS + 2);
			
				// Get the tile pixels from the input texture
				Texture2D tileTexture = new Texture2D(TILE_DIMENSIONS, TILE_DIMENSIONS);
				tileTexture.SetPixels(in_texture.GetPixels(xStart, yStart, TILE_DIMENSIONS, TILE_DIMENSIONS));
				tileTexture.filterMode = FilterMode.Point;
				tileTexture.wrapMode = TextureWrapMode.Clamp;
				tileTexture.Apply();
				
				// Sprites are numbered left to right, then top to bottom, matching tilemap values
				// minus one.
				sprites[x + y * columns] = Sprite.Create(tileTexture, new Rect(0, 0, TILE_DIMENSIONS, TILE_DIMENSIONS), new Vector2(0.5f, 0.5f), TILE_DIMENSIONS);
			}
		}
		
		return sprites;
	}
	
	// Overrides the current tilemap and instantiates the game objects
	private void InstantiateTilemap(string in_mapName)
	{
		GameObject map = this.gameObject;
		
		// Instantiate the tileset game objects
		for (int yIndex = 0; yIndex < _height; ++yIndex)
		{
			for (int xIndex = 0; xIndex < _width; ++xIndex)
			{
				if (tilemap[yIndex][xIndex] > 0)
				{
					GameObject tile = new GameObject();
					tile.AddComponent<SpriteRenderer>();
					// Tile value v uses sprite v-1, since 0 is reserved for an empty cell.
					tile.GetComponent<SpriteRenderer>().sprite = tileset[tilemap[yIndex][xIndex] - 1];
					tile.transform.parent = map.transform;
					
					float xPosition = xIndex;
					float yPosition = -yIndex; // Flip Y axis
					
					tile.transform.localPosition = new Vector3(xPosition, yPosition, 0f);
					tile.name = "Tile" + (yIndex * _width + xIndex);
				}
			}
		}
		
		// Instantiate NPC game objects
		List<NPC> npcList = DAL.GetNPCsByMap(in_mapName);
		// Allocated [width][height], so lookups are [x][y], unlike tilemap.
		npcsOnTilemap = new int[_width][];
		for (int widthIndex = 0; widthIndex < _width; ++widthIndex)
		{
			npcsOnTilemap[widthIndex] = new int[_height];
		}
		foreach (NPC npc in npcList)
		{
			// Destroyed NPCs get neither a cell entry nor a GameObject.
			if (!npc.IsDestroyed)
			{
				Vector2 startLocation = npc.StartLocation;
				npcsOnTilemap[(int)startLocation.x][(int)startLocation.y] = npc.ID;
				npc.SetLocation(startLocation, false);
				
				GameObject npcObject = new GameObject();
				npcObject.AddComponent<NPCGameObject>();
				npcObject.GetComponent<NPCGameObject>().SetupGameObject(map.transform, npc.ID);
			}
		}
	}
	
	private int[] LoadCollisionsFromFile(string in_filename)
	{
		List<int> list = new List<int>();
		string file = DAL.LoadTextFile(in_filename);
		if (!string.IsNullOrEmpty(file))
		{
			try
			{
				string[] stringValues = file.Split(',');
				foreach (string stringValue in stringValues)
				{
					// A bad value stops parsing; values read before it are kept, and the error is
					// only logged.
					list.Add(int.Parse(stringValue));
				}
			}
			catch (System.Exception exception)
			{
				Debug.Log(exception);
			}
		}
		// An empty or missing file gives an empty array, so no tile blocks.
		return list.ToArray();
	}
	
	private void LoadRandomEncounters(string in_mapName)
	{
		// Filter down list of encounters
		_encounters = new List<Encounter>();
		foreach (Encounter encounter in DAL.encounters)
		{
			// This is an exact, case-sensitive match against the lowercased map name.
			if (encounter.Tilemap.Equals(in_mapName))
			{
				_encounters.Add(encounter);
			}
		}
		
		// Set up boolean table for our encounters
		_encountersOnMap = new bool[tilemap.Length][];
		for (int row = 0; row < tilemap.Length; ++row)
		{
			_encountersOnMap[row] = new bool[tilemap[row].Length];
		}
		
		// Set the tiles in encountersOnMap to be true if it is an encounter tile
		if (_encounters.Count > 0)
		{
			foreach (Encounter encounter in _encounters)
			{
				for (int row = (int)encounter.StartPoint.y; row <= (int)encounter.EndPoint.y; ++row)
				{
					for (int col = (int)encounter.StartPoint.x; col <= (int)encounter.EndPoint.x; ++col)
					{
						// Rectangle bounds are inclusive and cast to int, and the table is indexed
						// [row][col] like tilemap.
						_encountersOnMap[row][col] = true;
					}
				}
			}
		}
	}
	
	#endregion
}
