/*
 * Lists every student in DAL.students six rows at a time. Students the player has fought show
 * their sprite and name, marked with "* " when captured, and the rest show a placeholder.
 * _currentStudent is an absolute index into DAL.students and _studentStartIndex the first visible
 * one; scrolling unloads the sprites of the student leaving the window. A opens the history screen
 * for a fought student, while B or Start unload every student's sprites and reset the cursor.
 */
using UnityEngine;

public class StudentListScreen : GameScreen
{
	public Texture2D UnknownStudentTexture;
	public Texture2D UnknownStudentTextureGreen;
	
	private Rect _rectBackground;
	private Rect _rectSelector;
	private Rect[] _rectsStudentSprites;
	private Rect[] _rectsStudentInfo;
	
	private int _maxStudentsToDisplay = 6;
	private int _currentStudent;
	private int _studentStartIndex;
	private int _fontSize;
	
	private StudentHistory _history;

	private void Start()
	{
		Type = ScreenType.StudentList;
		_fontSize = GUIState.GuiSkin.label.fontSize;
		// The player's history is fetched once at Start and reused on every frame.
		_history = GameState.player.StudentHistory;
		
		float padding = _fontSize;
		float spriteSize = _fontSize * 3;
		_rectBackground = GUIState.CloneViewPort();
		_rectsStudentSprites = new Rect[_maxStudentsToDisplay];
		_rectsStudentInfo = new Rect[_maxStudentsToDisplay];
		for (int i = 0; i < _maxStudentsToDisplay; i++)
		{
			_rectsStudentSprites[i] = new Rect(_rectBackground.x + padding * 2, _rectBackground.y + padding + spriteSize * i, spriteSize, spriteSize);
			_rectsStudentInfo[i] = new Rect(_rectsStudentSprites[i].x + _rectsStudentSprites[i].width + padding, _rectsStudentSprites[i].y, _rectBackground.width - padding * 4, spriteSize);
		}
		// Both indices are still 0 here, so the selector starts at the first row.
		UpdateSelectorPosition();
		gameObject.SetActive(false);
	}
	
	private void OnGUI()
	{
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		GUI.Box(_rectBackground, string.Empty);
		
		// Each frame reads six entries starting at _studentStartIndex, so DAL.students needs at
		// least six students.
		for (int i = 0; i < _maxStudentsToDisplay; i++)
		{
			int studentIndex = i + _studentStartIndex;
			GUI.skin.label.alignment = TextAnchor.MiddleLeft;
			if (_history.HasFought(DAL.students[studentIndex].ID))
			{
				GUI.DrawTexture(_rectsStudentSprites[i], DAL.students[studentIndex].FrontFacingSprite.texture);
				string strCaptured = string.Empty;
				if (_history.HasCaptured(DAL.students[studentIndex].ID))
				{
					strCaptured = "* ";
				}
				GUI.Label(_rectsStudentInfo[i], strCaptured + DAL.students[studentIndex].Name);
			}
			else
			{
				// The placeholder texture follows the green mode setting.
				if (GameState.IsGreenMode)
				{
					GUI.DrawTexture(_rectsStudentSprites[i], UnknownStudentTextureGreen);
				}
				else
				{
					GUI.DrawTexture(_rectsStudentSprites[i], UnknownStudentTexture);
				}
				GUI.Label(_rectsStudentInfo[i], "???");
			}
			GUI.skin.label.alignment = TextAnchor.UpperLeft;
		}
		GUI.DrawTexture(_rectSelector, GUIState.Selector);
	}
	
	private void UpdateSelectorPosition()
	{
		Rect rect = _rectsStudentSprites[_currentStudent - _studentStartIndex];
		float size = _fontSize;
		float arrowSize = _fontSize / 2;
		_rectSelector = new Rect(rect.x - size, rect.y + (rect.height / 2) - (arrowSize / 2), arrowSize, arrowSize);
	}
	
	public override void HandleDirection(Direction direction)
	{
		switch (direction)
		{
		case Direction.North:
			if (_currentStudent > 0)
			{
				_currentStudent--;
				if (_currentStudent < _studentStartIndex)
				{
					_studentStartIndex--;
					// After scrolling up, the entry at start + 6 is the one that dropped off the
					// bottom: a start of 3 becoming 2 unloads index 8, leaving rows 2 to 7.
					DAL.students[_studentStartIndex + _maxStudentsToDisplay].UnloadSprites(true);
				}
			}
			break;
		case Direction.South:
			if (_currentStudent < DAL.students.Count - 1)
			{
				_currentStudent++;
				if (_currentStudent >= _studentStartIndex + _maxStudentsToDisplay)
				{
					_studentStartIndex++;
					// After scrolling down, the entry at start - 1 dropped off the top: a start of
					// 2 becoming 3 unloads index 2.
					DAL.students[_studentStartIndex - 1].UnloadSprites(true);
				}
			}
			break;
		}
		UpdateSelectorPosition();
	}
	
	public override void HandleAButton()
	{
		// Unfought students cannot be opened, so A does nothing on a "???" row.
		if (_history.HasFought(DAL.students[_currentStudent].ID))
		{
			Student student = DAL.students[_currentStudent];
			GUIState.StudentHistoryScreen.SetStudent(student, _history.GetNumberOfTimesFought(student.ID));
			GUIState.ShowScreen(ScreenType.StudentHistory);
		}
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
		foreach (Student student in DAL.students)
		{
			student.UnloadSprites(false);
		}
		// After every student's sprites are released, Unity is asked to free the assets no longer
		// referenced.
		Resources.UnloadUnusedAssets();
		// The cursor and window reset, so the list reopens at the top.
		_currentStudent = 0;
		_studentStartIndex = 0;
		UpdateSelectorPosition();
		GUIState.PreviousScreen();
	}
}
