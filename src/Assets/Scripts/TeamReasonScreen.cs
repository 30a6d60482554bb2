using UnityEngine;

/// <summary>
/// Screen for when the player selects Team from the in game menu.
/// </summary>
public class TeamReasonScreen : GameScreen
{
    private Rect _rectBackground;   // The rect where the background box will be.
    private Rect _rectSelector;     // The rect where the selector will be.
    private Rect _rectTitle;        // The rect where the title text will be.
    private Rect[] _rectsOptions;   // The rects where the options text will be.

    private string[] _menuOptions;  // All options on the menu.

    private int _currentSelection;  // Which option the player is selecting.
    private int _fontSize;          // Font size of the current GUI style.    

    /// <summary>
    /// Performs variable and object initialization.
    /// </summary>
    private void Start()
    {
        // Start runs once, so the layout is fixed from the skin and viewport at that moment.
        Type = ScreenType.TeamReason;
        _fontSize = GUIState.GuiSkin.label.fontSize;

        _menuOptions = new string[]
        {
            "Inspect",
            "Rearrange",
            "Fight History"
        };

        // Center the background on the screen.
        float width = GUIState.Width / 2;
        // The box is half the GUI width and 10.5 font sizes tall (210 at size 20), centred in the
        // viewport.
        float height = 10.5F * _fontSize;
        float x = GUIState.ViewPort.x + GUIState.ViewPort.width / 2 - width / 2;
        float y = GUIState.ViewPort.y + GUIState.ViewPort.height / 2 - height / 2;

        _rectBackground = new Rect(x, y, width, height);
        _rectTitle = new Rect(_rectBackground.x + _fontSize, _rectBackground.y + _fontSize,
            _rectBackground.width - _fontSize, _fontSize * 1.5F);

        // Create the options and background rects.
        _rectsOptions = new Rect[_menuOptions.Length];

        float optionsX = _fontSize * 3;

        for (int i = 0; i < _rectsOptions.Length; i++)
        {
            // Option i sits at fontSize + 1.5 * fontSize * (i + 1) below the box top. At size 20
            // that is 50, 80 and 110, leaving the first row for the title.
            _rectsOptions[i] = new Rect(_rectBackground.x + optionsX, _rectBackground.y + _fontSize + (_fontSize * 1.5F) * (i + 1),
                                        _rectBackground.width - optionsX, _fontSize * 1.5F);
        }

        _currentSelection = 0;

        UpdateSelectorPosition();

        // Turn off the object.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Draws GUI elements for the options screen.
    /// </summary>
    private void OnGUI()
    {
        GUI.depth = 2;
        GUI.skin = GUIState.GuiSkin;

        // Draw background.
        GUI.Box(_rectBackground, string.Empty);

        // Draw options
        for (int i = 0; i < _menuOptions.Length; i++)
        {
            GUI.Label(_rectsOptions[i], _menuOptions[i]);
        }

        // Draw Titles
        GUI.Label(_rectTitle, "Team Select");

        // Draw Cursors
        GUI.DrawTexture(_rectSelector, GUIState.Selector);
    }

    /// <summary>
    /// Updates the position of the option selector.
    /// </summary>
    private void UpdateSelectorPosition()
    {
        Rect selected = _rectsOptions[_currentSelection];
        // The selector is a square half a font size wide, one font size left of the option.
        // _fontSize is an int, so at size 18 the offset is 18 / 4 = 4.
        _rectSelector = new Rect(selected.x - _fontSize,
            selected.y + selected.height / 3 - _fontSize / 4,
            _fontSize / 2, _fontSize / 2);
    }

    /// <summary>
    /// Handles direction inputs from the player.
    /// </summary>
    /// <param name="in_direction">Direction that was input.</param>
    public override void HandleDirection(Direction in_direction)
    {
        switch (in_direction)
        {
            case Direction.North:
                // Selection stops at the ends rather than wrapping.
                if (_currentSelection > 0)
                {
                    _currentSelection--;
                }
                break;
            case Direction.South:
                if (_currentSelection < _menuOptions.Length - 1)
                {
                    _currentSelection++;
                }
                break;
        }

        UpdateSelectorPosition();
    }

    /// <summary>
    /// Handles A button inputs from the player.
    /// </summary>
    public override void HandleAButton()
    {
        // Matching uses the lowercased label text, so renaming an entry in _menuOptions requires
        // changing its case here too.
        switch (_menuOptions[_currentSelection].ToLower())
        {
            case "inspect":
                {
                    GameState.SelectFighterForInfo();
                    break;
                }

            case "rearrange":
                {
                    GameState.SelectFighterForRearrange();
                    break;
                }

            case "fight history":
                {
                    // Inspect fight history
                    GUIState.ShowScreen(ScreenType.StudentList);
                    break;
                }
        }
    }

    /// <summary>
    /// Handles B button inputs from the player.
    /// </summary>
    public override void HandleBButton()
    {
        GUIState.PreviousScreen();
    }

    /// <summary>
    /// Handles Start button inputs from the player.
    /// </summary>
    public override void HandleStartButton()
    {
        // Going back twice makes Start leave one screen further than B does.
        GUIState.PreviousScreen();
        GUIState.PreviousScreen();
    }
}
