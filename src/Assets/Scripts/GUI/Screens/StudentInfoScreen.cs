/*
 * Shows a full detail page for one student: sprite, name, health, type, level and experience,
 * description, four stats and known abilities. SetStudent builds all text once and must run before
 * the screen is drawn, since OnGUI reads _student and the cached strings on every call. Pressing
 * A, B or Start unloads the student's sprites and returns to the previous screen.
 */
using UnityEngine;

///<summary>
///Screen showing information about a student (Student)
///</summary>
public class StudentInfoScreen : GameScreen
{
	private Rect _rectBackground;
	private Rect _rectSprite;
	private Rect _rectName;
	private Rect _rectInfo;
	private Rect _rectDescription;
	private Rect _rectLblStats;
	private Rect _rectStatsBorder;
	private Rect _rectStatsLabels;
	private Rect _rectStatsValues;
	private Rect _rectLblAbilities;
	private Rect _rectAbilities;
	
	private Student _student;
	private int _fontSize;
	
	private string _info;
	private string _statsLabels;
	private string _statsValues;
	private string _abilities;

	private void Start()
	{
		Type = ScreenType.StudentInfo;
		
		_fontSize = GUIState.GuiSkin.label.fontSize;
		float padding = _fontSize;
		_rectBackground = GUIState.CloneViewPort();
		_rectSprite = new Rect(_rectBackground.x + _rectBackground.width / 2 + padding, _rectBackground.y + padding, _rectBackground.height / 2 - padding * 3, _rectBackground.height / 2 - padding * 3);
		_rectName = new Rect(_rectBackground.x + padding, _rectBackground.y + padding, _rectBackground.width / 2 - padding, _fontSize * 2);
		_rectInfo = new Rect(_rectName.x + padding, _rectName.y + _rectName.height, _rectName.width, _rectSprite.height - _rectName.height);
		_rectDescription = new Rect(_rectBackground.x + padding, _rectSprite.y + _rectSprite.height + padding / 2, _rectBackground.width - padding * 2, _fontSize * 4.5f);
		// The stats header takes the left half under the description, and the abilities header
		// sits beside it in the right half.
		_rectLblStats = new Rect(_rectBackground.x + padding, _rectDescription.y + _rectDescription.height + padding / 2, _rectBackground.width / 2 - padding, _fontSize * 1.5f);
		_rectStatsBorder = new Rect(_rectLblStats.x, _rectLblStats.y + _rectLblStats.height, _rectLblStats.width, (_fontSize * 5));
		// The labels and values split the stats box: labels are right-aligned and values
		// left-aligned after a half-padding gap, so the two columns meet near the middle.
		_rectStatsLabels = new Rect(_rectStatsBorder.x, _rectStatsBorder.y, _rectStatsBorder.width / 2 + padding / 2, _rectStatsBorder.height);
		_rectStatsValues = new Rect(_rectStatsLabels.x + _rectStatsLabels.width + (padding / 2), _rectStatsLabels.y, _rectStatsLabels.width, _rectStatsLabels.height);
		// The label order must match the value order built in SetStudent: attack, defense,
		// special, speed.
		_statsLabels = "Attack:\nDefense:\nSpecial:\nSpeed:";
		_rectLblAbilities = new Rect(_rectLblStats.x + _rectLblStats.width, _rectLblStats.y, _rectLblStats.width, _rectLblStats.height);
		_rectAbilities = new Rect(_rectStatsBorder.x + _rectStatsBorder.width, _rectStatsBorder.y, _rectStatsBorder.width, _rectStatsBorder.height);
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
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.Label(_rectInfo, _info);
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		GUI.Label(_rectDescription, _student.Description);
		
		//Stats
		GUI.Box(_rectLblStats, "STATS");
		GUI.Box(_rectStatsBorder, string.Empty);
		// Every alignment change to the shared skin is undone before OnGUI returns, so later label
		// and box draws start from the defaults.
		GUI.skin.label.alignment = TextAnchor.MiddleRight;
		GUI.Label(_rectStatsLabels, _statsLabels);
		GUI.skin.label.alignment = TextAnchor.MiddleLeft;
		GUI.Label(_rectStatsValues, _statsValues);
		
		//Abilities
		GUI.Box(_rectLblAbilities, "ABILITIES");
		// Ability names are anchored to the top of the box, so a longer list grows downward.
		GUI.skin.box.alignment = TextAnchor.UpperCenter;
		GUI.Box(_rectAbilities, _abilities);
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		GUI.skin.box.alignment = TextAnchor.MiddleCenter;
	}
	
	public void SetStudent(Student student)
	{
		_student = student;
		_info = "HP:     " + _student.CurrentHealth + "/" + _student.MaxHealth + "\nTYPE:  " + _student.Type + "\nLVL:    " + _student.Level + "\nXP:     " + _student.Experience + "/" + _student.NextLevelExperience;
		_statsValues = string.Empty + _student.CurrentStats.Attack + "\n" + _student.CurrentStats.Defense + "\n" + _student.CurrentStats.Special + "\n" + _student.CurrentStats.Speed;
		_abilities = string.Empty;
		// Names are joined one per line.
		foreach (Ability ability in _student.KnownAbilities)
		{
			_abilities += ability.Name + "\n";
		}
		// Assumes at least one known ability; for abilities named A and B, the text "A\nB\n"
		// becomes "A\nB", while an empty list would pass a length of -1 to Substring, which
		// throws.
		_abilities = _abilities.Substring(0, _abilities.Length - 1); //Remove trailing new line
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
