/*
 * Shows a modal message box centred in the GUI viewport and returns to the previous screen on A, B
 * or Start. Setup stores the text and OnGUI draws a box with a centred label over it. Start sizes
 * the box to half the GUI width and three label font heights tall, then deactivates the object
 * until something shows it.
 */
using UnityEngine;

public class AlertScreen : GameScreen {

    Rect _rectBackground, _rectText;

    string _text;

    TextAnchor _existingAnchor;

    void Start()
    {
        Type = ScreenType.Alert;
        float width = GUIState.Width / 2;
        float height = GUIState.GuiSkin.label.fontSize * 3;
        float x = GUIState.ViewPort.x + GUIState.ViewPort.width / 2 - width / 2;
        float y = GUIState.ViewPort.y + GUIState.ViewPort.height / 2 - height / 2;
        _rectBackground = new Rect(x, y, width, height);
        _rectText = _rectBackground;
        // Keeps the skin's label alignment so OnGUI can put it back after centring its own label.
        _existingAnchor = GUIState.GuiSkin.label.alignment;
        this.gameObject.SetActive(false);
    }

    void OnGUI()
    {
        GUI.depth = 1;
        GUI.skin = GUIState.GuiSkin;

        GUI.Box(_rectBackground, string.Empty);

        // Alignment belongs to the shared skin, so it is changed only around this label and then
        // restored; otherwise other screens' labels would also be centred.
        GUIState.GuiSkin.label.alignment = TextAnchor.MiddleCenter;
        GUI.Label(_rectText, _text);
        GUIState.GuiSkin.label.alignment = _existingAnchor;
    }

	public void Setup(string in_text)
    {
        _text = in_text;
    }

    public override void HandleDirection(Direction in_direction)
    {
    }

    public override void HandleAButton()
    {
        GUIState.PreviousScreen();
    }

    public override void HandleBButton()
    {
        GUIState.PreviousScreen();
    }

    public override void HandleStartButton()
    {
        GUIState.PreviousScreen();
    }
}
