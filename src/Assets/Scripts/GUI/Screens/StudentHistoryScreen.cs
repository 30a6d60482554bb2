/*
 * Shows a read-only card for one student with sprite, name, type, fight count and description.
 * SetStudent must run before the screen is drawn, since OnGUI reads _student on every call.
 * Pressing A, B or Start unloads that student's sprites and returns to the previous screen.
 */
using UnityEngine;

public class StudentHistoryScreen : GameScreen
{
	private Rect _rectBackground;
	private Rect _rectSprite;
	private Rect _rectName;
	private Rect _rectInfo;
	private Rect _rectDescription;
	
	private Student _student;
	private string _info;
	
	private float _fontSize;

	private void Start()
	{
		Type = ScreenType.StudentHistory;
		
		_fontSize = GUIState.GuiSkin.label.fontSize;
		float padding = _fontSize;
		_rectBackground = GUIState.CloneViewPort();
		// The sprite is a square on the right half, with a side of half the background height less
		// three paddings.
		_rectSprite = new Rect(_rectBackground.x + _rectBackground.width / 2 + padding, _rectBackground.y + padding, _rectBackground.height / 2 - padding * 3, _rectBackground.height / 2 - padding * 3);
		_rectName = new Rect(_rectBackground.x + padding, _rectBackground.y + padding, _rectBackground.width / 2 - padding, _fontSize * 2);
		_rectInfo = new Rect(_rectName.x + padding, _rectName.y + _rectName.height, _rectName.width, _rectSprite.height - _rectName.height);
		_rectDescription = new Rect(_rectBackground.x + padding, _rectSprite.y + _rectSprite.height + padding / 2, _rectBackground.width - padding * 2, _fontSize * 4.5f);
		gameObject.SetActive(false);
	}
	
	private void OnGUI()
	{
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		GUI.Box(_rectBackground, string.Empty);
		
		GUI.DrawTexture(_rectSprite, _student.FrontFacingSprite.texture);
		GUI.Box(_rectSprite, string.Empty, "Border");
		GUI.Box(_rectName, _student.Name);
		// Label alignment lives on the shared skin, so it is set for the info label and put back
		// to UpperLeft straight after.
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.Label(_rectInfo, _info);
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		GUI.Label(_rectDescription, _student.Description);
	}
	
	public void SetStudent(Student student, int numOfFights)
	{
		_student = student;
		// The info text is built once here rather than every frame.
		_info = "TYPE:  " + _student.Type + "\n# OF FIGHTS: " + numOfFights;
	}
	
	public override void HandleDirection(Direction direction)
	{
		//Do nothing
	}
	
	public override void HandleAButton()
	{
		GoBack();
	}
	
	public override void HandleBButton()
	{
		GoBack();
	}
	
	public override void HandleStartButton()
	{
		GoBack();
	}
	
	private void GoBack()
	{
		_student.UnloadSprites(true);
		GUIState.PreviousScreen();
	}
}
