using UnityEngine;

/// <summary>
/// Initializes the game data.
/// </summary>
public class GameInitializer : MonoBehaviour
{
    public GUISkin guiSkin;             // Skin used for all GUI elements.
    public GUISkin guiSkinGreen;        // Skin used when in Green Mode.
    public Texture2D selector;          // Selector texture.
    public Texture2D selectorGreen;     // Selector texture when in green mode.
    public Color Black;                 // Black user interface color.
    public Color White;                 // White user interface color.
    public Color Grey;                  // Grey user interface color.

    public string startLevel = "start_level";               // Level to start the game on.
    public Vector2 startPosition = new Vector2(10, 10);     // Column and row on the level to start on.

    /// <summary>
    /// Performs scene initialization.
    /// </summary>
    private void Awake()
    {
        // Awake finishes before any Start runs, so game state and the checkpoint exist before
        // Start loads the map.
        DAL.Initialize();

        // An object tagged "Player" must exist in the scene, or the next line throws.
        GameObject playerObject = GameObject.FindGameObjectWithTag("Player");
        GameState.player = playerObject.GetComponent<Player>();
        GameState.player.Initialize(startPosition);
        GUIState.Initialize(guiSkin, selector, Black, White, Grey, selectorGreen, guiSkinGreen);

        GameState.Initialize(startLevel, startPosition);

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Starts the game scene.
    /// </summary>
    private void Start()
    {
        GameObject tileMap = GameObject.Find("TileMap");
        GameState.tilemap = tileMap.GetComponent<TileMap>();

        GameObject saveLoadManager = GameObject.Find("[SaveLoadManager]");
        GameState.saveLoadManager = saveLoadManager.GetComponent<SaveLoadManager>();

        GameState.saveLoadManager.LoadMeta();

        GameState.PlaySong("overworld", true);

        // GameState.tilemap is assigned above, and LoadMap dereferences it, so this must come
        // after.
        GameState.LoadMap(startLevel);

        // Fix camera position.
		float height = 0.0F;
        float dummyHeight = 2.0F;
        // The divisor grows with the screen height band. A 720-pixel screen uses 64, giving an
        // orthographic size of 720 * 5/9 / 64 = 6.25.
        if(Screen.height < 400)
        {
            dummyHeight = 32;
        }
        else if(Screen.height < 800)
        {
            dummyHeight = 64;
        }
        else if(Screen.height < 1600)
        {
            dummyHeight = 128;
        }
        else
        {
            dummyHeight = 256;
        }
        // The viewport starts one third of the way up the screen and covers 5/9 of its height.
        Camera.main.rect = new Rect(0, (2F / 6), 1, (5F / 9));
		height = (Screen.height * Camera.main.rect.height) / (dummyHeight);
        Camera.main.orthographicSize = height;

        // Only this component is removed, so setup runs once and the scene objects stay.
        Object.Destroy(this);
    }
}
