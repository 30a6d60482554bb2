/*
 * Rank-up animation for one team member. NewEvolution picks the student by party index and loads
 * the ranked-up form through DAL. Update then alternates the two sprites at a shrinking interval
 * until five seconds pass, and pressing B during that phase cancels. Either outcome sets a closing
 * message. Two seconds later Update returns to the previous screen, calls RankUp on the team
 * member unless cancelled, and unloads both students' sprites. The single _timer serves both
 * phases and is reset to zero at each change.
 */
using UnityEngine;

public class EvolveScreen : GameScreen {
	private float _timer;
	private float _evolveTime;
	private float _flashTimer;
	private float _flashTime;
	/// <summary>
	/// Seconds the final message stays up before the screen closes.
	/// </summary>
	private float _messageTime = 2f;
	
	private int _fontSize;
	
	private Rect _rectBackground;
	private Rect _rectMessageBackground;
	private Rect _rectMessageLabel;
	private Rect _rectStudent;
	
	private string _message;
	
	private bool _isShowingCurrentStudent = true;
	
	private int _studentIndex;
	private Student _currentStudent;
	private Student _evolvedStudent;
	
	private Texture2D _studentTexture;
	
	private bool _isDoneEvolving;
	private bool _didCancel;
	
	void Start () {
		Type = ScreenType.Evolve;
	
		_fontSize = GUIState.GuiSkin.label.fontSize;
		_evolveTime = 5f;
		_flashTime = 0.5f;
		
		_rectBackground = new Rect(GUIState.ViewPort.x, 
		                           GUIState.ViewPort.y, 
		                           GUIState.Width, 
		                           GUIState.Height);
		
		_rectMessageBackground = new Rect(GUIState.ViewPort.x,
		                                  GUIState.ViewPort.y + (GUIState.Height * 2 / 3),
		                                  GUIState.Width,
		                                  GUIState.Height / 3);
		
		_rectMessageLabel = new Rect(_rectMessageBackground.x + _fontSize,
		                             _rectMessageBackground.y + _fontSize,
		                             _rectMessageBackground.width - (_fontSize * 2),
		                             _rectMessageBackground.height - (_fontSize * 2));
		
		// The sprite is centered horizontally, with its center a third of the way down, above the
		// message box that fills the bottom third.
		_rectStudent = new Rect(GUIState.ViewPort.x + (GUIState.Width / 2) - GUIState.CombatSpriteDimensions.x / 2,
		                        GUIState.ViewPort.y + (GUIState.Height / 3) - GUIState.CombatSpriteDimensions.y / 2,
		                        GUIState.CombatSpriteDimensions.x,
		                        GUIState.CombatSpriteDimensions.y);
		
		
		_message = "Press the 'B' button to cancel the rank up!";
		// Placeholder students taken from the first two team slots. NewEvolution replaces both
		// before a real rank-up is shown.
		_currentStudent = GameState.player.Team[0];
		_evolvedStudent = GameState.player.Team[1];
		_studentTexture = _currentStudent.FrontFacingSprite.texture;
		
		gameObject.SetActive(false);
	}
	
	void Update() {
		_timer += Time.deltaTime;
		
		// Checks to see if the dialogue is done evolving.
		if (_isDoneEvolving) {
			if (_timer >= _messageTime) {
				GUIState.PreviousScreen();
				
				// If we don't cancel it, then we actually need to set up the rank up!
				if (!_didCancel) {
					GameState.player.Team[_studentIndex].RankUp();
				}
				
				// Unload the sprites once we're done.
				_currentStudent.UnloadSprites(true);
				_evolvedStudent.UnloadSprites(true);
			}
			return; // Don't do anything else.
		}
		
		// If it reaches enough time, it will evolve the student.
		if (_timer >= _evolveTime) {
			_timer = 0f;
			EvolveStudent();
		}
		
		// Increase flash timer.
		_flashTimer += Time.deltaTime;
		if (_flashTimer >= _flashTime) {
			_flashTimer = 0f;
			// Each flip shortens the next interval by 10%: 0.5, 0.45, 0.405 seconds and so on, so
			// the flashing speeds up over time.
			_flashTime *= 0.9f;
			if (_isShowingCurrentStudent) {
				_studentTexture = _evolvedStudent.FrontFacingSprite.texture;
			} else {
				_studentTexture = _currentStudent.FrontFacingSprite.texture;
			}
			_isShowingCurrentStudent = !_isShowingCurrentStudent;
		}
	}
	
	void OnGUI() {
		GUI.depth = 2;
		GUI.skin = GUIState.GuiSkin;
		
		GUI.Box(_rectBackground, string.Empty);
		
		GUI.Box(_rectMessageBackground, string.Empty);
		GUI.Label(_rectMessageLabel, _message);
		
		GUI.DrawTexture(_rectStudent, _studentTexture);
	}
	
	private void EvolveStudent() {
		_isDoneEvolving = true;
		_didCancel = false;
		
		_message = _currentStudent.Name + " has ranked up to " + _evolvedStudent.Name + "!";
		// Shows the new form regardless of which sprite the flashing left on screen.
		_studentTexture = _evolvedStudent.FrontFacingSprite.texture;
		_timer = 0f;
	}
	
	private void CancelEvolve() {
		_isDoneEvolving = true;
		_didCancel = true;
		
		_message = _currentStudent.Name + "'s ranking up cancelled!";
		_studentTexture = _currentStudent.FrontFacingSprite.texture;
		
		// Cancelling resumes the student's level-up right away. A completed rank-up only applies
		// RankUp after the message delay in Update.
		GameState.player.Team[_studentIndex].ContinueLevelUpPostRankUp();
		
		_timer = 0f;
	}
	
	public void NewEvolution(int in_studentIndexInParty) {
		_studentIndex = in_studentIndexInParty;
		_currentStudent = GameState.player.Team[in_studentIndexInParty];
		// _evolvedStudent is a separate object from DAL, used only for its name and sprite. The
		// change itself is applied to the team entry at _studentIndex.
		_evolvedStudent = DAL.GetStudentByID(_currentStudent.RankUpStudentID);
		
		_message = _currentStudent.Name + " is ranking up!\nPress the 'B' button to cancel the rank up!";
		_isDoneEvolving = false;
		_didCancel = false;
		_timer = 0f;
		_flashTimer = 0f;
		// Every phase value is reset here, so a screen reused for another student starts from the
		// beginning.
		_flashTime = 0.5f;
		_studentTexture = _currentStudent.FrontFacingSprite.texture;
		_isShowingCurrentStudent = true;
	}
	
	public override void HandleDirection (Direction in_direction) {
		// Do nothing.
	}

	public override void HandleAButton () {
		// Do nothing.
	}

	public override void HandleBButton () {
		// Ignored once the rank-up has finished or been cancelled, so B cannot cancel twice or
		// undo a completed rank-up.
		if (!_isDoneEvolving) 
			CancelEvolve();
	}

	public override void HandleStartButton () {
		// Do nothing.
	}
}
