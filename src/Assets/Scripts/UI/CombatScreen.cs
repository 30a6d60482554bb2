/*
 * Runs a turn-based fight between the player's team of students and an enemy team, drawn with
 * Unity's immediate-mode GUI. Update advances one timed state per frame in a fixed priority: intro
 * slide, queued messages, attack animation, capture-flyer animation, fighters switching, new-turn
 * announcement, then end of combat. OnGUI draws whichever of those states is active; when none is,
 * it shows the player's menus or runs the enemy's move. Attacks, item use and voluntary switches
 * all end in NewTurn, which ticks status effects, checks for a faint and flips the turn, while
 * damage and messages raised during an attack animation wait for ProcessPostAnimation. Start
 * builds the layout once, and StartNewCombat must then set the teams and reset the flags for each
 * fight.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Owns all fight state; the boolean flags below act together as one state machine whose precedence
/// is set by the else-if chains in Update and OnGUI.
/// </summary>
public class CombatScreen : GameScreen
{
    /// <summary>
    /// Paired White/Green assets; UpdateForGreenMode copies one of each pair into the protected
    /// fields below, and only those are drawn.
    /// </summary>
    public Texture2D backgroundScreenWhite;
    public Texture2D backgroundScreenGreen;
    public Texture2D infoBackgroundEnemyWhite;
    public Texture2D infoBackgroundEnemyGreen;
    public Texture2D infoBackgroundPlayerWhite;
    public Texture2D infoBackgroundPlayerGreen;
    public Sprite playerSpriteWhite;
    public Sprite playerSpriteGreen;

    protected Texture2D backgroundScreen; //background screen is full screen sprite
    protected Texture2D infoBackgroundEnemy; //infoBackground is for info box for enemy and player
    protected Texture2D infoBackgroundPlayer;
    protected Sprite playerSprite;
    /// <summary>
    /// One-based index of the highlighted attack; UpdateCursorPositions subtracts one to reach
    /// _attackRects.
    /// </summary>
    private int _currentAttack = 1;
    private Student _currentPlayerStudent;
    private Student _currentEnemyStudent;
    private List<Student> _enemyTeam;
    /// <summary>
    /// Team indices of the player students who have fought and not fainted; CheckForLoss removes
    /// fainted ones, and the list divides the XP and is passed to GameState.ExitCombat.
    /// </summary>
    private List<int> _playerParticipantIndices;

    private CombatMenuItem _currentMenuItem;
    private bool _isUsingAttack;
    private bool _isUsingItem;
    private bool _isDisplayingMessage;
    /// <summary>
    /// True when the player acts next; NewTurn flips it after each action.
    /// </summary>
    private bool _isPlayerTurn = true;
    /// <summary>
    /// Set by NewTurn and StartNewCombat; Update consumes it once messages, animations and switches
    /// are done, to announce whose turn it is.
    /// </summary>
    private bool _isNewTurn;
    private bool _isIntro = true;
    /// <summary>
    /// Intro length in seconds: the fighters slide in during the first quarter and out during the
    /// last quarter, see DrawIntro.
    /// </summary>
    private float _introLength = 4;
    private bool _slidingIn = true;
    /// <summary>
    /// Enemy team index chosen by NextEnemyStudent and applied by DrawEnemySwitchingStudents at the
    /// midpoint of the switch.
    /// </summary>
    private int _nextFighter;
    private bool _isPlayerStudentDead;
    private bool _isRandomEncounter;
    private bool _didCaptureStudent;
    private bool _didPlayerRun;

    /// <summary>
    /// Damage stored by QueueDamage and applied in ProcessPostAnimation when the attack animation
    /// ends; _playerTakesQueuedDamage picks the target.
    /// </summary>
    private int _queuedDamage;
    private bool _playerTakesQueuedDamage;
    private List<StatusEffect> _queuedStatusEffects;
    private bool _queuedIsWeaponAttack;
    private bool _hasPlayedSound;

    //Supposed to just be animation stuff, so we don't need to necessarily save anything into here.

    private Rect _startEnemyRect;
    private Rect _endEnemyRect;
    private Rect _startPlayerRect;
    private Rect _endPlayerRect;
    private float _introTimer;
    private bool _slidingOut;

    //Combat Menu: contains both buttons for Attacking, Using Item, Students, and Running.
    private Rect _menuRect;
    private Rect _attackRect;
    private Rect _itemRect;
    private Rect _studentRect;
    private Rect _runRect;
    private Rect _currentSelectionRect;

    //Attacks Menu
    private Rect _attacksMenuRect;
    private Rect[] _attackRects;
    private Rect _currentAttackRect;

    //Items Menu
    private Rect _itemsMenuRect;
    private Rect[] _itemRects;
    private Rect[] _itemAmountRects;
    private Rect _currentItemRect;
    /// <summary>
    /// One-based index of the selected item across the whole inventory, while _itemStartIndex is
    /// the zero-based inventory index shown in the first of the four visible slots.
    /// </summary>
    private int _currentItem = 1;
    private int _itemStartIndex = 0;

    //Enemy Fighter Info
    private Rect _enemyFighterRect;
    private Rect _enemyInfoRect;
    private Rect _enemyNameRect;
    private Rect _enemyLevelRect;
    private Rect _enemyHPRect;
    private Sprite _enemySprite;

    //Your Fighter Info
    private Rect _playerFighterRect;
    private Rect _playerInfoRect;
    private Rect _playerNameRect;
    private Rect _playerLevelRect;
    private Rect _playerHPRect;

    //Message Screen
    private Rect _messageRect;
    private Rect _messageLabelRect;
    /// <summary>
    /// The front message stays on screen until its Duration passes; _postAnimationMessages holds
    /// messages raised during an attack animation until that animation finishes.
    /// </summary>
    private Queue<Message> _messages;
    private Queue<Message> _postAnimationMessages;
    private float _defaultMessageTime = 4f;
    private float _messageTimer = 0;

    //Attack Animation
    private Rect _rectAttackAnimation;
    private bool _isAttackAnimationPlaying;
    private Texture2D _textureAttackAnimation;
    private Texture2D _textureCurrentAttackFrame;
    private int _attackAnimationFrame = 0;
    /// <summary>
    /// Seconds per frame for every nine-frame sheet (attack, smoke, flyer shake); at 0.2 one sheet
    /// lasts 1.8 seconds.
    /// </summary>
    public float TimeBetweenAnimationFrames = 0.2f;
    private float _animationTimer = 0f;
    //Fighters coming in and out
    private Rect _rectStudentAnim;
    private Rect _rectStudentAnimGoal;
    private bool _isEnemySwitchingStudents;
    private bool _isPlayerSwitchingStudents;
    private Student _nextPlayerStudent;
    private float _switchingTimer = 0f;
    /// <summary>
    /// Total seconds of a fighter switch: the first half slides the old fighter out, the second
    /// half slides the new one in.
    /// </summary>
    private float _switchingDuration = 2f;
    private bool _isEnemyStudentDead;
    private bool _isShowingEnemyFighter = true;

    //Flyer
    public Texture2D FlyerWhite;
    public Texture2D FlyerSmokeWhite;
    public Texture2D FlyerAnimationWhite;
    public Texture2D FlyerGreen;
    public Texture2D FlyerSmokeGreen;
    public Texture2D FlyerAnimationGreen;
    protected Texture2D Flyer;
    protected Texture2D FlyerSmoke;
    protected Texture2D FlyerAnimation;
    /// <summary>
    /// A flyer throw lasts 1 / FlyerSpeed seconds; FlyerSize is rescaled in Start as a share of the
    /// GUI width.
    /// </summary>
    public float FlyerSpeed;
    public float FlyerSize;
    private bool _isThrowingFlyer;
    private bool _isShowingSmoke;
    private bool _isCaptureInProcess;
    private int _flyerCaptureAnimationNumber;
    private Rect _rectThrowingFlyer;
    /// <summary>
    /// Set by TryCaptureStudent and used as the divisor in the capture formula of
    /// FlyerAnimationComplete.
    /// </summary>
    private int _flyerStrength;
    private Vector2 _flyerStart;
    private Vector2 _flyerEnd;
    private Vector2 _flyerMid;
    private Texture2D _capturedTexture;
    private bool _isFinalEnemyStudent;
    private bool _isCombatOver;
    private bool _didPlayerWin;

    /// <summary>
    /// Totals for the whole fight, reset in StartNewCombat and added to by each defeated enemy.
    /// </summary>
    private int xpGain;
    private int moneyGain;

    private int _fontSize;

    // Use this for initialization
    private void Start()
    {
        // The label font size drives every text offset below, so the layout scales with the skin.
        Type = ScreenType.Combat;
        _fontSize = GUIState.GuiSkin.label.fontSize;

        float fs = _fontSize;
        // Must run before the flyer section, which reads the FlyerAnimation sheet chosen here.
        UpdateForGreenMode(GameState.IsGreenMode);
        // TEXT POSITIONING!
        //set up combat menu here- menu buttons for attacking, using items, switching students, and running
        _menuRect = new Rect(GUIState.ViewPort.x + GUIState.Width / 2,
            GUIState.ViewPort.y + GUIState.Height * 2 / 3,
            GUIState.Width / 2,
            GUIState.Height / 3);
        // The menu box fills the right half of the bottom third of the view; its four entries form
        // a 2x2 grid, Attack over Item on the left and Students over Run on the right, at 1.5 and
        // 4 font sizes down.
        _attackRect = new Rect(_menuRect.x + _fontSize * 1.5f,
            _menuRect.y + _fontSize * 1.5f,
            _menuRect.width / 2,
            fs * 1.5f);
        _itemRect = new Rect(_menuRect.x + _fontSize * 1.5f,
            _menuRect.y + _fontSize * 4,
            _menuRect.width / 2,
            fs * 1.5f);
        _studentRect = new Rect(_menuRect.x + _menuRect.width / 2 + _fontSize,
            _menuRect.y + _fontSize * 1.5f,
            _menuRect.width / 2,
            fs * 1.5f);
        _runRect = new Rect(_menuRect.x + _menuRect.width / 2 + _fontSize,
            _menuRect.y + _fontSize * 4,
            _menuRect.width / 2,
            fs * 1.5f);

        // setting up attack menu and current attack position
        _attacksMenuRect = new Rect(
            GUIState.ViewPort.x,
            _menuRect.y,
            _menuRect.width,
            _menuRect.height);
        // Four attack rows spaced 1.2 font sizes apart in a bottom-left box the size of the main
        // menu; with a font size of 20 their tops sit 20, 44, 68 and 92 pixels below the box.
        _attackRects = new Rect[4];
        float attackWidth = _attacksMenuRect.width - fs;
        _attackRects[0] = new Rect(_attacksMenuRect.x + fs,
           _attacksMenuRect.y + _fontSize,
           attackWidth,
           fs * 1.5f);
        _attackRects[1] = new Rect(_attacksMenuRect.x + fs,
            _attacksMenuRect.y + _fontSize * 2.2f,
            attackWidth,
            fs * 1.5f);
        _attackRects[2] = new Rect(_attacksMenuRect.x + fs,
            _attacksMenuRect.y + _fontSize * 3.4f,
            attackWidth,
            fs * 1.5f);
        _attackRects[3] = new Rect(_attacksMenuRect.x + fs,
            _attacksMenuRect.y + _fontSize * 4.6f,
            attackWidth,
            fs * 1.5f);
        _currentAttack = 1; //index of current attack that is highlighted in attacks menu
        _currentAttackRect = _attackRects[0];

        // setting up item menu and current item position
        _itemsMenuRect = new Rect(
            GUIState.ViewPort.x,
            GUIState.ViewPort.y + GUIState.ViewPort.height / 2,
            _menuRect.width,
            _menuRect.height * 2);
        // The item box starts halfway down the view and is twice the menu height, fitting four
        // rows two font sizes apart; each count label sits one font size below its name, four font
        // sizes in from the box's right edge.
        _itemRects = new Rect[4];
        _itemRects[0] = new Rect(_itemsMenuRect.x + fs,
            _itemsMenuRect.y + _fontSize,
            attackWidth,
            fs * 1.5f);
        _itemRects[1] = new Rect(_itemsMenuRect.x + fs,
            _itemsMenuRect.y + _fontSize * 3,
            attackWidth,
            fs * 1.5f);
        _itemRects[2] = new Rect(_itemsMenuRect.x + fs,
            _itemsMenuRect.y + _fontSize * 5,
            attackWidth,
            fs * 1.5f);
        _itemRects[3] = new Rect(_itemsMenuRect.x + fs,
            _itemsMenuRect.y + _fontSize * 7,
            attackWidth,
            fs * 1.5f);
        _currentItemRect = _itemRects[0];

        _itemAmountRects = new Rect[4];
        _itemAmountRects[0] = new Rect(_itemsMenuRect.x + _itemsMenuRect.width - _fontSize * 4,
            _itemsMenuRect.y + _fontSize * 2,
            300,
            fs * 1.5f);
        _itemAmountRects[1] = new Rect(_itemsMenuRect.x + _itemsMenuRect.width - _fontSize * 4,
            _itemsMenuRect.y + _fontSize * 4,
            300,
            fs * 1.5f);
        _itemAmountRects[2] = new Rect(_itemsMenuRect.x + _itemsMenuRect.width - _fontSize * 4,
            _itemsMenuRect.y + _fontSize * 6,
            300,
            fs * 1.5f);
        _itemAmountRects[3] = new Rect(_itemsMenuRect.x + _itemsMenuRect.width - _fontSize * 4,
            _itemsMenuRect.y + _fontSize * 8,
            300,
            fs * 1.5f);

        // setting up enemy fighter and info positions
        _enemyFighterRect = new Rect(GUIState.ViewPort.x + GUIState.Width * 3 / 4 - GUIState.CombatSpriteDimensions.x / 2,
            GUIState.ViewPort.y + GUIState.Height / 3 - GUIState.CombatSpriteDimensions.y,
            GUIState.CombatSpriteDimensions.x,
            GUIState.CombatSpriteDimensions.y);

        // The enemy sprite above is centred at three quarters of the width with its bottom one
        // third down; the player sprite is centred at one quarter with its bottom two thirds down.
        // Name, level and HP lines step one font size down inside each info box.
        _enemyInfoRect = new Rect(GUIState.ViewPort.x,
            GUIState.ViewPort.y,
            _attacksMenuRect.width,
            _attacksMenuRect.height);

        _enemyNameRect = new Rect(_enemyInfoRect.x + _fontSize * 1.5f,
            _enemyInfoRect.y + (_fontSize * 2),
            _enemyInfoRect.width, fs * 1.5f);
        _enemyLevelRect = new Rect(_enemyNameRect.x + _fontSize,
            _enemyNameRect.y + _fontSize,
            _enemyInfoRect.width, fs * 1.5f);
        _enemyHPRect = new Rect(_enemyNameRect.x,
            _enemyLevelRect.y + _fontSize,
            _enemyInfoRect.width,
            fs * 1.5f);

        //setting up player fighter and info positions
        _playerFighterRect = new Rect(GUIState.ViewPort.x + GUIState.Width / 4 - GUIState.CombatSpriteDimensions.x / 2,
            GUIState.ViewPort.y + GUIState.Height * 2 / 3 - GUIState.CombatSpriteDimensions.y,
            GUIState.CombatSpriteDimensions.x,
            GUIState.CombatSpriteDimensions.y);

        _playerInfoRect = new Rect(_menuRect.x,
            GUIState.ViewPort.y + GUIState.Height / 3,
            _menuRect.width,
            _menuRect.height);

        _playerNameRect = new Rect(_playerInfoRect.x + _fontSize * 1.5f,
            _playerInfoRect.y + (_fontSize * 2),
            _playerInfoRect.width, fs * 1.5f);
        _playerLevelRect = new Rect(_playerNameRect.x + _fontSize,
            _playerNameRect.y + _fontSize,
            _playerInfoRect.width, fs * 1.5f);
        _playerHPRect = new Rect(_playerNameRect.x,
            _playerLevelRect.y + _fontSize,
            _playerInfoRect.width,
            fs * 1.5f);

        //set up messages- position will cover rest of screen after black bars
        _messageRect = new Rect(_attacksMenuRect.x,
            _attacksMenuRect.y,
            GUIState.Width,
            _attacksMenuRect.height);
        // The label is inset one font size on every side of the message box, which spans the full
        // width across the bottom third.
        _messageLabelRect = new Rect(_messageRect.x + _fontSize, _messageRect.y + _fontSize, _messageRect.width - _fontSize*2, _messageRect.height - _fontSize*2);

        // SET INFO FOR INTRO SLIDE
        _startEnemyRect = new Rect(GUIState.ViewPort.x + GUIState.ViewPort.width,
            _enemyFighterRect.y,
            _enemyFighterRect.width,
            _enemyFighterRect.height);
        // Intro start positions lie just off-screen, the enemy past the right edge of the view and
        // the player one sprite width left of it; the end positions are the normal fighter spots.
        // The switching animations reuse these as their off-screen points.
        _endEnemyRect = new Rect(_enemyFighterRect.x,
            _enemyFighterRect.y,
            _enemyFighterRect.width,
            _enemyFighterRect.height);

        _startPlayerRect = new Rect(GUIState.ViewPort.x + -1 * _playerFighterRect.width,
            _playerFighterRect.y,
            _playerFighterRect.width,
            _playerFighterRect.height);
        _endPlayerRect = new Rect(_playerFighterRect.x,
            _playerFighterRect.y,
            _playerFighterRect.width,
            _playerFighterRect.height);

        //FLYER
        FlyerSize *= GUIState.Width / 100;
        // The flyer flies from the centre of the player sprite to the centre of the enemy sprite.
        _flyerStart = new Vector2(_playerFighterRect.x + _playerFighterRect.width / 2 - FlyerSize / 2,
            _playerFighterRect.y + _playerFighterRect.height / 2 - FlyerSize / 2);
        _flyerEnd = new Vector2(_enemyFighterRect.x + _enemyFighterRect.width / 2 - FlyerSize / 2,
            _enemyFighterRect.y + _enemyFighterRect.height / 2 - FlyerSize / 2);
        // Control point of the quadratic Bezier at the top middle of the view, which bends the
        // throw into an arc.
        _flyerMid = new Vector2(GUIState.Width / 2, GUIState.ViewPort.y);
        // The flyer sheet is a 3x3 grid and this copies its bottom-right cell, the one
        // DrawAttackAnimation shows as the last frame, 8; it is drawn on the enemy's spot after a
        // capture. It is built once here, so later UpdateForGreenMode calls do not change it.
        _capturedTexture = new Texture2D(FlyerAnimation.width / 3, FlyerAnimation.height / 3);
        _capturedTexture.SetPixels(FlyerAnimation.GetPixels(FlyerAnimation.width / 3 * 2, 0, FlyerAnimation.width / 3, FlyerAnimation.height / 3));
        _capturedTexture.Apply();

        //initialize attack animation texture
        _textureCurrentAttackFrame = new Texture2D(DAL.attackAnimations[1].width / 3, DAL.attackAnimations[1].height / 3);

        //set currents to defaults
        _currentMenuItem = CombatMenuItem.Attack;
        _currentSelectionRect = _attackRect;
        _messageTimer = 0f;
        //start off with empty queue of messages
        _messages = new Queue<Message>();
        _postAnimationMessages = new Queue<Message>();
        _playerParticipantIndices = new List<int>();
        // The object stays inactive, so neither Update nor OnGUI runs, until it is activated.
        gameObject.SetActive(false);
    }

    public Student CurrentPlayerStudent
    {
        get { return _currentPlayerStudent; }
    }

    /// <summary>
    /// Quadratic Bezier by repeated linear interpolation: at t = 0.5 the result is 0.25a + 0.5b +
    /// 0.25c. Vector2.Lerp clamps t to 0..1, so the point stops at c.
    /// </summary>
    private Vector2 Bezier(Vector2 a, Vector2 b, Vector2 c, float t)
    {
        var ab = Vector2.Lerp(a, b, t);           // point between a and b
        var bc = Vector2.Lerp(b, c, t);           // point between b and c

        return Vector2.Lerp(ab, bc, t);               // point between ab and bc
    }

    /// <summary>
    /// Advances one timed state per frame; the else-if order is the priority, so a queued message
    /// delays an animation, and end-of-combat work runs only when nothing else is pending.
    /// </summary>
    private void Update()
    {
        if (_isIntro)
        {
            _introTimer += Time.deltaTime;
            if (_introTimer > _introLength)
            {
                _isIntro = false;
                _introTimer = 0;
            }
            return;
        }
        else if (_isDisplayingMessage)
        {
            _messageTimer += Time.deltaTime;
            // Only reached with _isDisplayingMessage set, which ShowMessage sets while enqueueing
            // and which is cleared when the queue empties, so Peek has a message.
            if (_messageTimer >= _messages.Peek().Duration)
            {
                _messageTimer = 0;
                _messages.Dequeue();
                if (_messages.Count == 0)
                {
                    _isDisplayingMessage = false;
                }
            }
        }
        else if (_isAttackAnimationPlaying)
        {
            _animationTimer += Time.deltaTime;
            if (_animationTimer >= TimeBetweenAnimationFrames)
            {
                _animationTimer = 0f;
                _attackAnimationFrame++;
                // Nine frames fill the 3x3 sheet; after the last one the held messages and damage
                // are released.
                if (_attackAnimationFrame >= 9)
                {
                    _isAttackAnimationPlaying = false;
                    _attackAnimationFrame = 0;
                    ProcessPostAnimation();
                }
                else if (_attackAnimationFrame == 2 && !_hasPlayedSound)
                {
                    _hasPlayedSound = true;
                    GameState.soundManager.PlayAttackSound(_queuedStatusEffects, _queuedIsWeaponAttack);
                }
            }
        }
        else if (_isCaptureInProcess)
        {
            _animationTimer += Time.deltaTime;
            if (_isThrowingFlyer)
            {
                // The throw lasts 1 / FlyerSpeed seconds, so _animationTimer * FlyerSpeed runs
                // from 0 to 1 along the curve; with FlyerSpeed 2 the flyer lands after 0.5 s.
                if (_animationTimer >= 1f / FlyerSpeed)
                { 
                    FlyerAnimationStepTwo();
                }
                else
                {
                    Vector2 newPosition = Bezier(_flyerStart, _flyerMid, _flyerEnd, _animationTimer * FlyerSpeed);
                    _rectThrowingFlyer = new Rect(newPosition.x, newPosition.y, FlyerSize, FlyerSize);
                }
            }
            else if (_isShowingSmoke)
            {
                // Smoke plays the nine-frame FlyerSmoke sheet once over the enemy, then the shake
                // starts.
                if (_animationTimer >= TimeBetweenAnimationFrames)
                {
                    _animationTimer = 0f;
                    _attackAnimationFrame++;
                    if (_attackAnimationFrame >= 9)
                    {
                        _isShowingSmoke = false;
                        _attackAnimationFrame = 0;
                        FlyerAnimationStepThree();
                    }
                }

            }
            else // just play flyer shaking
            {
                // The shake plays the flyer sheet three times, 27 frames or 5.4 s at 0.2 s a
                // frame, before the capture roll.
                if (_animationTimer >= TimeBetweenAnimationFrames)
                {
                    _animationTimer = 0f;
                    _attackAnimationFrame++;
                    if (_attackAnimationFrame >= 9)
                    {
                        _attackAnimationFrame = 0;
                        _flyerCaptureAnimationNumber++;
                        if (_flyerCaptureAnimationNumber >= 3)
                        {
                            _flyerCaptureAnimationNumber = 0;
                            FlyerAnimationComplete();
                        }
                    }
                }
            }
        }
        else if (_isEnemySwitchingStudents || _isPlayerSwitchingStudents)
        {
            // Caps each step at 0.02 s so a slow frame cannot jump past the midpoint where the
            // fighter is swapped; on frames longer than that the switch takes more real time.
            if (Time.deltaTime <= 0.02f)
            {
                _switchingTimer += Time.deltaTime;
            }
            else
            {
                _switchingTimer += 0.02f;
            }


            // At the midpoint (1 s with the default 2 s) the slide-out ends; the draw methods then
            // see both _slidingOut and _slidingIn false and swap in the next fighter.
            if (_switchingTimer > _switchingDuration / 2 && _slidingOut)
            {
                _slidingOut = false;
                //determine if game is over and we should go back to previously fighting enemies
                if (_isCombatOver && !_didPlayerWin)
                {
                    _isPlayerSwitchingStudents = false;
                    _slidingIn = false;
                    _switchingTimer = 0;
                    //place player fighter as far back as it could go and we don't show any transition animations
                    _playerFighterRect.position = new Vector2(_endPlayerRect.x, _endPlayerRect.y);

                }
                else if(_isPlayerStudentDead)
                {
                    // Hands the choice of a replacement to GameState.ChangeFighterInCombat, or
                    // ends the fight as a loss when no student is available.
                    NextPlayerStudent();
                }
            }
            else if (_switchingTimer > _switchingDuration)
            {
                _slidingIn = false;
                _slidingOut = true;
                _switchingTimer = 0;
                _isEnemySwitchingStudents = false;
                _isPlayerSwitchingStudents = false;
                _playerFighterRect.position = _endPlayerRect.position;
            }

        }
        else if (_isNewTurn) //Not displaying a message + not animating + no students switching = start new turn
        {
            _isNewTurn = false;
            if (!_isCombatOver)
            {
                if (_isPlayerTurn)
                {
                    ShowMessage("YOUR TURN", _defaultMessageTime);
                    // CheckForLoss here catches a player student that is already dead before the
                    // menu is offered.
                    _currentPlayerStudent.UpdateBoosts();
                    CheckForLoss();
                }
                else
                {
                    ShowMessage("OPPONENT'S TURN", _defaultMessageTime);
                }
            }
        }
        else if (_isCombatOver)
        {
            // On a capture the student is added and _didCaptureStudent cleared on one frame, so
            // EndCombat runs on a later frame; the recruit message queued earlier takes priority
            // and shows first.
            if (_didCaptureStudent)
                CaptureStudent();
            else
                EndCombat();
        }
    }

    /// <summary>
    /// Draws the background, then either the intro or both info panels plus the active state's
    /// overlay, mirroring Update's priority. When nothing is pending it shows the player's menus,
    /// or on the enemy's turn calls PerformEnemyTurn, so the enemy acts from the draw pass.
    /// </summary>
    private void OnGUI()
    {
        GUI.depth = 2;
        GUI.skin = GUIState.GuiSkin;
        DrawBackground();
        if (_isIntro)
        {
            DrawIntro();
            return;
        }
        DrawEnemyInfo();
        DrawPlayerInfo();
        if (_isDisplayingMessage)
        {
            DrawMessage();
        }
        else if (_isAttackAnimationPlaying)
        {
            DrawAttackAnimation();
        }
        else if (_isCaptureInProcess)
        {
            if (_isThrowingFlyer)
            {
                DrawThrowingFlyer();
            }
            else if (_isShowingSmoke)
            {
                DrawAttackAnimation();
            }
            else //just playing flyer shake
            {
                DrawAttackAnimation();
            }
        }
        else if (_isEnemySwitchingStudents || _isPlayerSwitchingStudents)
        {
            if (_isEnemySwitchingStudents)
                DrawEnemySwitchingStudents();
            if (_isPlayerSwitchingStudents)
            {
                DrawPlayerSwitchingStudents();
                // Covers the attack-menu area with the background while the player's fighter
                // changes.
                DrawBlankWhiteMenu();
            }
        }
        else if (_isNewTurn)
        {
            DrawMessage();
        }
        else if (_isCombatOver || _isPlayerStudentDead)
        {

        }
         //current is player turn
        else if (_isPlayerTurn)
        {
            DrawCombatMenu();
            if (_isUsingAttack)
            {
                DrawAttacksMenu();
            }
            else if (_isUsingItem)
            {
                DrawItemsMenu();
            }
        }
        else
        {
            PerformEnemyTurn();
        }
    }

    /// <summary>
    /// Turns the three cursor indices into rects. Example: with _currentItem 6 and _itemStartIndex
    /// 2 the cursor goes to _itemRects[3], the fourth visible slot; the scrolling in
    /// HandleDirection keeps this index within 0..3.
    /// </summary>
    private void UpdateCursorPositions()
    {
        switch (_currentMenuItem)
        {
            case CombatMenuItem.Attack:
                _currentSelectionRect = _attackRect;
                break;
            case CombatMenuItem.Item:
                _currentSelectionRect = _itemRect;
                break;
            case CombatMenuItem.Students:
                _currentSelectionRect = _studentRect;
                break;
            case CombatMenuItem.Run:
                _currentSelectionRect = _runRect;
                break;
        }
        _currentAttackRect = _attackRects[_currentAttack - 1]; //we are one-indexing _currentAttack; adjust to zero indexed arrays
        _currentItemRect = _itemRects[(_currentItem - 1)-_itemStartIndex]; //we are one-indexing _currentItem; adjust to zero indexed arrays
    }

    /// <summary>
    /// Splits _introTimer, advanced by Update, into three phases. With _introLength 4: from 0 to 1
    /// s both fighters slide in (t = _introTimer / 1), from 1 to 3 s they stand still, and from 3 s
    /// they slide out with t = (_introTimer - 3) / 1. The slide-out is entered only from the hold
    /// branch once the timer reaches three quarters.
    /// </summary>
    private void DrawIntro()
    {
        DrawMessage();
        if (_slidingIn)
        {
            float t = _introTimer / (_introLength / 4);
            Vector2 newPlayerPos = Vector2.Lerp(new Vector2(_startPlayerRect.x, _startPlayerRect.y), new Vector2(_endPlayerRect.x, _endPlayerRect.y), t);
            Vector2 newEnemyPos = Vector2.Lerp(new Vector2(_startEnemyRect.x, _startEnemyRect.y), new Vector2(_endEnemyRect.x, _endEnemyRect.y), t);
            GUI.DrawTexture(new Rect(newPlayerPos.x, newPlayerPos.y, _startPlayerRect.width, _startPlayerRect.height), playerSprite.texture);
            // The enemy intro sprite is _enemySprite, taken from the last team member in
            // StartNewCombat, not necessarily the first fighter.
            GUI.DrawTexture(new Rect(newEnemyPos.x, newEnemyPos.y, _startEnemyRect.width, _startEnemyRect.height), _enemySprite.texture);
            if (t >= 1)
            {
                _slidingIn = false;
            }
        }
        else if (_slidingOut)
        {
            float t = (_introTimer - (_introLength * 3) / 4) / (_introLength / 4);
            Vector2 newPlayerPos = Vector2.Lerp(new Vector2(_endPlayerRect.x, _endPlayerRect.y), new Vector2(_startPlayerRect.x, _startPlayerRect.y), t);
            Vector2 newEnemyPos = Vector2.Lerp(new Vector2(_endEnemyRect.x, _endEnemyRect.y), new Vector2(_startEnemyRect.x, _startEnemyRect.y), t);
            GUI.DrawTexture(new Rect(newPlayerPos.x, newPlayerPos.y, _startPlayerRect.width, _startPlayerRect.height), playerSprite.texture);
            GUI.DrawTexture(new Rect(newEnemyPos.x, newEnemyPos.y, _startEnemyRect.width, _startEnemyRect.height), _enemySprite.texture);
        }
        else
        {
            _slidingOut = _introTimer >= (_introLength * 3) / 4;
            GUI.DrawTexture(_endPlayerRect, playerSprite.texture);
            GUI.DrawTexture(_endEnemyRect, _enemySprite.texture);
        }
    }

    /// <summary>
    /// The box is drawn even when the queue is empty; only the front message is shown.
    /// </summary>
    private void DrawMessage()
    {
        GUI.Box(_messageRect, string.Empty);
        if (_messages.Count > 0)
        {
            GUI.Label(_messageLabelRect, _messages.Peek().Text);
        }
    }

    private void DrawBackground()
    {
        GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), backgroundScreen);
    }

    private void DrawCombatMenu()
    {
        GUI.Box(_menuRect, string.Empty);
        GUI.Label(_attackRect, "Attack");
        GUI.Label(_itemRect, "Item");
        GUI.Label(_studentRect, "Students");
        GUI.Label(_runRect, "Run");
        DrawCursor(_currentSelectionRect);
    }

    private void DrawAttacksMenu()
    {
        GUI.Box(_attacksMenuRect, string.Empty);
        for (int i = 0; i < _currentPlayerStudent.Abilities.Count; i++)
        {
            GUI.Label(_attackRects[i], _currentPlayerStudent.Abilities[i].Name);
        }
        DrawCursor(_currentAttackRect);
    }

    /// <summary>
    /// Draws four inventory slots starting at _itemStartIndex; an empty result or an item named
    /// "None" leaves the slot blank, while the cursor is still drawn.
    /// </summary>
    private void DrawItemsMenu()
    {
        GUI.Box(_itemsMenuRect, string.Empty);
        for (int i = 0; i < 4; i++)
        {
            Item item;
            int amount;
            GameState.player.GetItemAndAmountAtIndex(i+_itemStartIndex, out item, out amount);
            if (item != null)
            {
                if (!item.Name.Equals("None"))
                {
                    GUI.Label(_itemRects[i], item.Name);
                    GUI.Label(_itemAmountRects[i], "x"+amount);
                }
            }

          
        }
        DrawCursor(_currentItemRect);
    }

    private void DrawBlankWhiteMenu()
    {
        GUI.DrawTexture(_attacksMenuRect, backgroundScreen);
    }

    private void ScrollItemsDown()
    {
        _itemStartIndex++;
    }

    private void ScrollItemsUp()
    {
        _itemStartIndex--;
    }

    /// <summary>
    /// The selector sits two thirds of a font size left of the entry and a quarter down, half a
    /// font size square; with font size 24 that is 16 px left, 6 px down and 12 px wide.
    /// </summary>
    private void DrawCursor(Rect in_currentRect)
    {
        GUI.DrawTexture(new Rect(
            in_currentRect.x - (_fontSize*2 / 3),
            in_currentRect.y + _fontSize / 4,
            _fontSize / 2,
            _fontSize / 2),
            GUIState.Selector);
    }

    /// <summary>
    /// From frame 2 of an attack animation on the player's turn, the back sprite is drawn at the
    /// eased shake position from GetAnimRect instead of its normal rect.
    /// </summary>
    private void DrawPlayerInfo()
    {
        if (_isAttackAnimationPlaying && _isPlayerTurn && _attackAnimationFrame>=2)
        {
            Rect animRect = GetAnimRect(_playerFighterRect);
            GUI.DrawTexture(animRect, _currentPlayerStudent.BackFacingSprite.texture);
        }
        else
        {
            GUI.DrawTexture(_playerFighterRect, _currentPlayerStudent.BackFacingSprite.texture);
        }
        GUI.DrawTexture(_playerInfoRect, infoBackgroundPlayer);
        
        GUI.Label(_playerNameRect, _currentPlayerStudent.Name);
        GUI.Label(_playerLevelRect, "LVL: " + _currentPlayerStudent.Level);
        GUI.Label(_playerHPRect, "HP : " + _currentPlayerStudent.CurrentHealth + " / " + _currentPlayerStudent.MaxHealth);
    }

    /// <summary>
    /// The enemy sprite is hidden during the flyer shake and after a capture, when the last flyer
    /// frame is drawn in its place; the current enemy's name and stats are drawn in every case.
    /// </summary>
    private void DrawEnemyInfo()
    {
        if (_isShowingEnemyFighter)
        {
            if (_isAttackAnimationPlaying && !_isPlayerTurn && _attackAnimationFrame >= 2)
            {
                Rect animRect = GetAnimRect(_enemyFighterRect);
                GUI.DrawTexture(animRect, _currentEnemyStudent.FrontFacingSprite.texture);
            }
            else
            {
                GUI.DrawTexture(_enemyFighterRect, _currentEnemyStudent.FrontFacingSprite.texture);
            }
        }
        else if (_didCaptureStudent)
        {
            GUI.DrawTexture(_enemyFighterRect, _capturedTexture);
        }
        GUI.DrawTexture(_enemyInfoRect, infoBackgroundEnemy);
        GUI.Label(_enemyNameRect, _currentEnemyStudent.Name);
        GUI.Label(_enemyLevelRect, "LVL: " + _currentEnemyStudent.Level);
        GUI.Label(_enemyHPRect, "HP : " + _currentEnemyStudent.CurrentHealth + " / " + _currentEnemyStudent.MaxHealth);
    }

    /// <summary>
    /// Copies one cell of the 3x3 sheet into the reusable frame texture on each draw. frame % 3 is
    /// the column and frame / 3 the row counted down from the top, because texture pixel rows start
    /// at the bottom; frame 0 reads the top-left cell. Every sheet is read with the cell size taken
    /// from attack animation 1 in Start.
    /// </summary>
    private void DrawAttackAnimation()
    {
        _textureCurrentAttackFrame.SetPixels(_textureAttackAnimation.GetPixels((_attackAnimationFrame % 3) * _textureCurrentAttackFrame.width, _textureCurrentAttackFrame.height * 2-(_attackAnimationFrame / 3) * _textureCurrentAttackFrame.width, _textureCurrentAttackFrame.width, _textureCurrentAttackFrame.height));
        _textureCurrentAttackFrame.Apply();
        GUI.DrawTexture(_rectAttackAnimation, _textureCurrentAttackFrame);
    }

    private void DrawThrowingFlyer()
    {
        GUI.DrawTexture(_rectThrowingFlyer, Flyer);
    }

    /// <summary>
    /// Moves _rectStudentAnim a Time.deltaTime share of the way toward the normal rect on each
    /// call, so the random offset from ShowAttackAnimation decays; at 50 fps each call closes 2% of
    /// the gap.
    /// </summary>
    private Rect GetAnimRect(Rect in_originalRect)
    {
        Vector2 newPos = Vector2.Lerp(_rectStudentAnim.position, in_originalRect.position, Time.deltaTime);
        _rectStudentAnim = new Rect
        (
            newPos.x,
            newPos.y,
            in_originalRect.width,
            in_originalRect.height
        );
        return _rectStudentAnim;
    }

    /// <summary>
    /// Three phases driven by Update's timer and flags: slide-out, a one-time swap to _nextFighter
    /// with an announcement once Update clears _slidingOut, then slide-in from off-screen. A
    /// fainted fighter sinks one sprite height to _rectStudentAnimGoal, a live one leaves past the
    /// right edge. Lerp clamps t, so the slide-out ends at 1 s, and the slide-in uses the timer
    /// minus half the duration.
    /// </summary>
    private void DrawEnemySwitchingStudents()
    {

        if (_slidingOut)
        {
            Vector2 newPosition;
            if (_isEnemyStudentDead)
            {
                //Move current enemy fighter to goal position
                newPosition = Vector2.Lerp(_endEnemyRect.position, _rectStudentAnimGoal.position, _switchingTimer);
            }
            else
            {
                //Move current enemy fighter to default place
                newPosition = Vector2.Lerp(_endEnemyRect.position, _startEnemyRect.position, _switchingTimer);
            }
            _enemyFighterRect.position = newPosition;
        }
        else if (!_slidingIn)
        {
            SetCurrentEnemyStudent(_nextFighter);
            _slidingIn = true;
            // _isFinalEnemyStudent is set when the next fighter is the last team member, who then
            // speaks as the opponent.
            if (!_isFinalEnemyStudent)
                AddMessage(_currentEnemyStudent.Name + ", it's your turn!");
            else
                AddMessage("Alright, now it's my turn!");
        }
        else
        {
            Vector2 newPosition = Vector2.Lerp(_startEnemyRect.position, _endEnemyRect.position, _switchingTimer - (_switchingDuration / 2));
            _enemyFighterRect.position = newPosition;
        }
    }

    /// <summary>
    /// Same three phases as the enemy switch: a live student slides off past the left edge, a
    /// fainted one sinks below its spot, then _nextPlayerStudent is set and slides in.
    /// </summary>
    private void DrawPlayerSwitchingStudents()
    {
        if (_slidingOut)
        {
            if (!_isPlayerStudentDead)
            {
                //Move current player fighter to default place
                _playerFighterRect.position = Vector2.Lerp(_endPlayerRect.position, _startPlayerRect.position, _switchingTimer);
            }
            else
            {
                //Move current player fighter to goal rect
                _playerFighterRect.position = Vector2.Lerp(_endPlayerRect.position, _rectStudentAnimGoal.position, _switchingTimer);
            }
        }
        else if (!_slidingIn)
        {
            SetCurrentPlayerStudent(_nextPlayerStudent);
            AddMessage(_currentPlayerStudent.Name + ", it's your turn!");
            _slidingIn = true;
        }
        else
        {
            Vector2 newPosition = Vector2.Lerp(_startPlayerRect.position, _endPlayerRect.position, _switchingTimer - (_switchingDuration / 2));
            _playerFighterRect.position = newPosition;
        }
    }

    /// <summary>
    /// Picks the green or white version of each drawn asset; Start calls it first, and later calls
    /// take effect on the next draw, except for _capturedTexture.
    /// </summary>
    public void UpdateForGreenMode(bool in_isGreenMode)
    {
        if (in_isGreenMode)
        {
            backgroundScreen = backgroundScreenGreen;
            infoBackgroundEnemy = infoBackgroundEnemyGreen;
            infoBackgroundPlayer = infoBackgroundPlayerGreen;
            playerSprite = playerSpriteGreen;
            Flyer = FlyerGreen;
            FlyerSmoke = FlyerSmokeGreen;
            FlyerAnimation = FlyerAnimationGreen;
        }
        else
        {
            backgroundScreen = backgroundScreenWhite;
            infoBackgroundEnemy = infoBackgroundEnemyWhite;
            infoBackgroundPlayer = infoBackgroundPlayerWhite;
            playerSprite = playerSpriteWhite;
            Flyer = FlyerWhite;
            FlyerSmoke = FlyerSmokeWhite;
            FlyerAnimation = FlyerAnimationWhite;
        }
    }

    /// <summary>
    /// During an attack animation messages wait in _postAnimationMessages so they appear after the
    /// hit lands; otherwise they go straight to the display queue.
    /// </summary>
    public override void AddMessage(Message in_message)
    {
        if (!_isAttackAnimationPlaying)
        {
            ShowMessage(in_message.Text, in_message.Duration);
        }
        else
        {
            AddPostAnimationMessage(in_message);
        }
    }

    /// <summary>
    /// Wraps the text with the default duration of 4 seconds.
    /// </summary>
    public void AddMessage(string in_message)
    {
        Message newMessage = new Message(in_message, _defaultMessageTime);
        AddMessage(newMessage);
    }

    /// <summary>
    /// Every enqueue turns message display on, which holds back Update's later states until the
    /// queue drains.
    /// </summary>
    private void ShowMessage(string in_message, float in_duration)
    {
        Message newMessage = new Message(in_message, in_duration);
        _isDisplayingMessage = true;
        _messages.Enqueue(newMessage);
    }

    /// <summary>
    /// Setting the timer to the front message's duration makes the next Update dequeue it; the
    /// callers run this only while a message is displayed, so the queue is not empty.
    /// </summary>
    private void SkipCurrentMessage()
    {
        _messageTimer = _messages.Peek().Duration;
    }

    private void AddPostAnimationMessage(Message in_message)
    {
        _postAnimationMessages.Enqueue(in_message);
    }

    /// <summary>
    /// The enemy's AI acts on the player's student by reference, then the turn ends at once; any
    /// animation it starts plays afterwards.
    /// </summary>
    private void PerformEnemyTurn()
    {
        _currentEnemyStudent.CombatAI(ref _currentPlayerStudent);
        NewTurn();
    }

    /// <summary>
    /// If the player's student has fainted, it loses its share of XP, a sink-down switch starts,
    /// and the fight is lost when GetFirstAvailableStudent finds no one.
    /// </summary>
    private void CheckForLoss()
    {
        if (_currentPlayerStudent.IsDead)
        {
            int index = GameState.player.GetIndexOfStudent(_currentPlayerStudent);
            if (_playerParticipantIndices.Contains(index))
            {
                _playerParticipantIndices.Remove(index);
            }
            _rectStudentAnimGoal = new Rect(_playerFighterRect.x,
                _playerFighterRect.y + _playerFighterRect.height,
                _playerFighterRect.width,
                _playerFighterRect.height);
            _isPlayerSwitchingStudents = true;
            _isPlayerStudentDead = true;
            bool wasSuccessful = (GameState.player.GetFirstAvailableStudent() != null);
            if (!wasSuccessful)
            {
                _isCombatOver = true;
                _didPlayerWin = false;
            }
        }
    }

    /// <summary>
    /// Ability indices are zero-based, so the one-based menu position is decremented; the turn ends
    /// right after the call, and damage queued during it lands when the animation finishes.
    /// </summary>
    private void PerformAttack(int in_attackIndex)
    {
        _currentPlayerStudent.PerformAttack(in_attackIndex - 1, ref _currentEnemyStudent);
        _isUsingAttack = false;
        _currentAttack = 1; //start at the top of the next menu we look at
        _currentAttackRect = _attackRects[0]; //aka "style 1" is the top rect

        NewTurn();
    }

    /// <summary>
    /// Banks the fainted enemy's money and XP, sets its sink-down goal one sprite height below its
    /// spot, and moves on to the next enemy or to the win.
    /// </summary>
    private void CheckForWin()
    {
        if (_currentEnemyStudent.IsDead)
        {
            moneyGain += _currentEnemyStudent.GetMoneyGain();
            xpGain += _currentEnemyStudent.GetXPGain();
            //display animation for enemy fighter being defeated
            _rectStudentAnimGoal = new Rect(_enemyFighterRect.x,
                _enemyFighterRect.y + _enemyFighterRect.height,
                _enemyFighterRect.width,
                _enemyFighterRect.height);
            _isEnemyStudentDead = true;
            NextEnemyStudent();
        }
    }

    /// <summary>
    /// Plays over the target, the enemy on the player's turn and the player otherwise. The shaken
    /// sprite starts up to 30 px left or right and 10 px up or down of the target's rect (integer
    /// Random.Range excludes its top value, so -30..29 and -10..9), and GetAnimRect eases it back.
    /// </summary>
    public void ShowAttackAnimation(int in_animation)
    {
        if (_isPlayerTurn)
        {
            _rectAttackAnimation = _enemyFighterRect;
        }
        else
        {
            _rectAttackAnimation = _playerFighterRect;
        }
        _isAttackAnimationPlaying = true;
        _attackAnimationFrame = 0;
        _textureAttackAnimation = DAL.attackAnimations[in_animation];
        int rand_x = (int)_rectAttackAnimation.x + UnityEngine.Random.Range(-30,30);
        int rand_y = (int)_rectAttackAnimation.y + UnityEngine.Random.Range(-10, 10);
        _rectStudentAnim = new Rect(rand_x, rand_y, _rectAttackAnimation.width, _rectAttackAnimation.height);

    }

    /// <summary>
    /// Releases held messages into the display queue in order, then applies the queued damage to
    /// the side QueueDamage chose and checks that side for a faint; a new queue replaces the held
    /// one, since the loop only reads it.
    /// </summary>
    private void ProcessPostAnimation()
    {
        foreach (Message message in _postAnimationMessages)
        {
            ShowMessage(message.Text, message.Duration);
        }
        _postAnimationMessages = new Queue<Message>();
        //do damage
        //if player taking damage
        if (_playerTakesQueuedDamage) 
        {
            _currentPlayerStudent.TakeDamage(_queuedDamage);
            CheckForLoss();
        }
        else
        {
            _currentEnemyStudent.TakeDamage(_queuedDamage);
            CheckForWin();
        }
    }

    /// <summary>
    /// The target follows the turn at the time of the call: on the player's turn the enemy takes
    /// the damage. A later call overwrites an earlier amount.
    /// </summary>
    public void QueueDamage(int in_amount)
    {
        _queuedDamage = in_amount;
        _playerTakesQueuedDamage = !_isPlayerTurn;
    }

    /// <summary>
    /// Stores the effects and weapon flag for PlayAttackSound at frame 2 and re-arms the once-only
    /// flag.
    /// </summary>
    public void QueueAttackSound(List<StatusEffect> in_effects, bool in_isWeaponAttack)
    {
        _queuedStatusEffects = in_effects;
        _queuedIsWeaponAttack = in_isWeaponAttack;
        _hasPlayedSound = false;
    }

    /// <summary>
    /// Only random encounters can be fled; a successful run ends the fight without a win, and
    /// EndCombat reports _didPlayerRun.
    /// </summary>
    private void RunAway()
    {
        if (_isRandomEncounter) //can only run from random encounters
        {
            _isCombatOver = true;
            _didPlayerWin = false;
            _didPlayerRun = true;
            ShowMessage("You run away!", _defaultMessageTime);
        }
        else
        {
            ShowMessage("You can't run from this fight!", _defaultMessageTime);
        }
    }


    /// <summary>
    /// Resets every per-fight flag and total and picks both lead fighters. Turn order goes by speed
    /// with ties to the player, so speeds 10 against 10 give the player the first move. The opening
    /// line is queued before _isNewTurn takes effect, so it shows first, then the turn
    /// announcement.
    /// </summary>
    public void StartNewCombat(List<Student> in_enemyTeam, string in_openDialogue, string in_loseDialogue, bool in_isRandomEncounter)
    {
        _enemyTeam = in_enemyTeam;
        // Must run after _enemyTeam is set, since it reads the team.
        DetermineFirstEnemyStudent();
        _currentPlayerStudent = GameState.player.GetFirstAvailableStudent();
        _playerParticipantIndices.Clear();
        _playerParticipantIndices.Add(GameState.player.GetIndexOfStudent(_currentPlayerStudent));
        _currentMenuItem = CombatMenuItem.Attack;
        _currentSelectionRect = _attackRect;
        _enemySprite = _enemyTeam[_enemyTeam.Count-1].FrontFacingSprite;
        _isFinalEnemyStudent = false;
        _isCombatOver = false;
        _didPlayerWin = false;
        _didPlayerRun = false;
        _isEnemyStudentDead = false;
        _isPlayerStudentDead = false;
        _isRandomEncounter = in_isRandomEncounter;
        _didCaptureStudent = false;
        xpGain = 0;
        moneyGain = 0;
        _isPlayerTurn = _currentPlayerStudent.CurrentStats.Speed >= _currentEnemyStudent.CurrentStats.Speed;
        ShowMessage(in_openDialogue, _defaultMessageTime);
        _isNewTurn = true;
        _isIntro = true;
        _slidingIn = true;
        _slidingOut = false;
        _isShowingEnemyFighter = true;
        // Secondary stats are recalculated for each non-null team member before the fight.
        for(int i = 0; i < GameState.player.Team.Length; i++)
        {
            if (GameState.player.Team[i] != null)
                GameState.player.Team[i].CalculateSecondaryStats();
        }
    }

    private void SetCurrentEnemyStudent(int in_index)
    {
        _currentEnemyStudent = _enemyTeam[in_index];
    }

    /// <summary>
    /// Picks the first non-null member with health above zero; members before it at zero or below
    /// add their money and XP to the totals, and null entries are skipped. If none qualifies,
    /// _currentEnemyStudent keeps its previous value.
    /// </summary>
    private void DetermineFirstEnemyStudent()
    {
        for (int i = 0; i < _enemyTeam.Count; i++)
        {
            if (_enemyTeam[i] != null && _enemyTeam[i].CurrentHealth > 0)
            {
                _currentEnemyStudent = _enemyTeam[i];
                break;
            }
            else if(_enemyTeam[i] != null && _enemyTeam[i].CurrentHealth <= 0)
            {
                moneyGain += _enemyTeam[i].GetMoneyGain();
                xpGain += _enemyTeam[i].GetXPGain();
            }
        }
    }

    /// <summary>
    /// Scans from the start for the first member not dead, records the fainted one as fought, then
    /// starts the enemy switch or ends the fight as a win.
    /// </summary>
    private void NextEnemyStudent()
    {
        int indexOfFirstAlive = -1;
        for (int i = 0; i < _enemyTeam.Count; i++)
        {
            if (!_enemyTeam[i].IsDead)
            {
                indexOfFirstAlive = i;
                break;
            }
        }
        GameState.player.StudentHistory.AddStudentFought(_currentEnemyStudent.ID);
        if (indexOfFirstAlive >= 0)
        {
            _isEnemySwitchingStudents = true;
            _slidingOut = true;
            _slidingIn = false;
            _nextFighter = indexOfFirstAlive;
            // Being the last index means the opponent's final student comes next.
            if (indexOfFirstAlive == _enemyTeam.Count - 1)
            {
                _isFinalEnemyStudent = true;
            }
            AddMessage(string.Format("{0} has fainted!", _currentEnemyStudent.Name));
        }
        else
        {
            _isCombatOver = true;
            _didPlayerWin = true;
            // The win pays at least 1 XP per participant: xpGain 1 with 3 participants becomes 3,
            // one each; xpGain 7 with 2 participants shows 3 each, by integer division. Money is
            // added here, XP goes to GameState.ExitCombat.
            if (xpGain < _playerParticipantIndices.Count)
                xpGain = _playerParticipantIndices.Count;

            ShowMessage("You won the challenge match! Each participating student earned " + (xpGain / _playerParticipantIndices.Count) + " experience points and $" + moneyGain + "!", _defaultMessageTime * 2);
            GameState.player.AddMoney(moneyGain);
        }
    }

    /// <summary>
    /// Hands the replacement choice to GameState.ChangeFighterInCombat, or ends the fight as a loss
    /// when no student is available.
    /// </summary>
    private void NextPlayerStudent()
    {
        bool wasSuccessful = (GameState.player.GetFirstAvailableStudent() != null);
        if (wasSuccessful)
        {
            GameState.ChangeFighterInCombat(_currentPlayerStudent);
        }
        else
        {
            _isCombatOver = true;
            _didPlayerWin = false;
        }
    }

    /// <summary>
    /// Starts the player switch to in_newStudent. A voluntary switch costs the turn; a replacement
    /// after a faint does not and clears the faint flag instead. The new student's team index joins
    /// the participants without duplicates.
    /// </summary>
    public void ChangeStudent(Student in_newStudent)
    {
        _nextPlayerStudent = in_newStudent;
        _isPlayerSwitchingStudents = true;
        _slidingOut = true;
        _slidingIn = false;
        if (!_isPlayerStudentDead)
        {
            NewTurn();
        }else
        {
            _isPlayerStudentDead = false;
        }

        int index = GameState.player.GetIndexOfStudent(in_newStudent);
        if (!_playerParticipantIndices.Contains(index))
            _playerParticipantIndices.Add(index);

    }

    private void SetCurrentPlayerStudent(Student in_student)
    {
        //set current player to the one we're switching to- eventually animations
        _currentPlayerStudent = in_student;
    }

    /// <summary>
    /// Ends the turn of the side that just acted: its student's status effects tick and a faint is
    /// checked, and after the enemy's turn the main menu cursor returns to Attack. Then the turn
    /// flips and the announcement waits for Update.
    /// </summary>
    private void NewTurn()
    {
        if (_isPlayerTurn) //end player turn
        {
            _currentPlayerStudent.UpdateStatusEffects();
            CheckForLoss();
        }
        else //end enemy turn
        {
            _currentEnemyStudent.UpdateStatusEffects();
            CheckForWin();
            _currentMenuItem = CombatMenuItem.Attack; //first option of main combat menu
            UpdateCursorPositions();
        }
        _isPlayerTurn = !_isPlayerTurn;
        _isNewTurn = true;
    }

    /// <summary>
    /// Clears boosts and status effects on the player's team, unloads sprites for both teams, frees
    /// unused assets and reports the result; Update calls it whenever the fight is over and nothing
    /// else is pending.
    /// </summary>
    private void EndCombat()
    {
        foreach (Student student in GameState.player.Team)
        {
            if (student != null)
            {
                student.EndAllBoosts();
                student.RemoveAllStatusEffects();
                student.UnloadSprites(false);
            }
        }
        foreach (Student student in _enemyTeam)
        {
            if (student != null)
            {
                student.UnloadSprites(false);
            }
        }
        Resources.UnloadUnusedAssets();
        GameState.ExitCombat(_didPlayerWin, _didPlayerRun, xpGain, _playerParticipantIndices.ToArray());
    }

    /// <summary>
    /// Starts the capture sequence: throw, smoke burst over the enemy, three shakes, then the roll
    /// in FlyerAnimationComplete.
    /// </summary>
    public void TryCaptureStudent(int in_flyerStrength)
    {
        _flyerStrength = in_flyerStrength;
        FlyerAnimationStepOne();

    }

    private void FlyerAnimationStepOne()
    {
        _animationTimer = 0f;
        _isThrowingFlyer = true;
        _isCaptureInProcess = true;

    }

    /// <summary>
    /// Reuses the attack-animation drawing for the smoke at the enemy's spot.
    /// </summary>
    private void FlyerAnimationStepTwo()
    {
        _animationTimer = 0f;
        _isThrowingFlyer = false;
        _isShowingSmoke = true;
        _textureAttackAnimation = FlyerSmoke;
        _rectAttackAnimation = _enemyFighterRect;
    }

    /// <summary>
    /// Hides the enemy sprite and switches the sheet to the flyer shake.
    /// </summary>
    private void FlyerAnimationStepThree()
    {
        _animationTimer = 0f;
        _isShowingEnemyFighter = false;
        _textureAttackAnimation = FlyerAnimation;
    }

    private void FlyerAnimationComplete()
    {
        _animationTimer = 0f;        
        _isCaptureInProcess = false;
        // Capture chance is 1 - level / (2 * strength) in percent: level 5 against strength 10
        // gives 0.75, so 75, and a roll of 0..74 recruits; level 20 against strength 10 gives 0
        // and never recruits.
        float captureChanceDec = 1f - (float)_currentEnemyStudent.Level / (2*(float)_flyerStrength);
        int captureChance = (int)(captureChanceDec * 100f);
        int rand = UnityEngine.Random.Range(0, 100);

        if (rand < captureChance)
        {
            AddMessage(_currentEnemyStudent.Name + " was recruited!");
            _isCombatOver = true;
            _didPlayerWin = true;
            _didCaptureStudent = true;

        }
        else
        {
            AddMessage("Failed to recruit " + _currentEnemyStudent.Name + "!");
            _isShowingEnemyFighter = true;
        }
    }

    /// <summary>
    /// Adds the enemy to the player's students and clears the flag, so Update reaches EndCombat on
    /// a later frame.
    /// </summary>
    private void CaptureStudent()
    {
        GameState.player.AddStudent(_currentEnemyStudent, false);
        _didCaptureStudent = false;
    }

    #region Input

    /// <summary>
    /// Ignored while a message shows. In the submenus North and South move the one-based cursor
    /// within bounds, and the item list scrolls its four-row window: with items 1 to 4 visible
    /// (start 0), South from item 4 gives 5, which passes start + 4, so the window moves to 2 to 5.
    /// </summary>
    public override void HandleDirection(Direction in_direction)
    {
        //we're not accepting input
        if (_isDisplayingMessage)
        {
            return;
        }
        //using an attack?
        else if (_isUsingAttack)
        {
            switch (in_direction)
            {
                
                //indexing down in the attack menu
                case Direction.North:
                    if (_currentAttack > 1)
                    {
                        _currentAttack--;
                    }
                    break;
                //indexing up in the attack menu
                case Direction.South:
                    if (_currentAttack < _currentPlayerStudent.Abilities.Count)
                    {
                        _currentAttack++;
                    }
                    break;
            }
        }
        else if (_isUsingItem)
        {
            switch(in_direction)
            {
                
                case Direction.North:
                    if (_currentItem > 1) // if we are not at the top of the list
                    {
                        _currentItem--; //move up the list
                        if (_currentItem < _itemStartIndex+1)
                        {
                            ScrollItemsUp(); //aka moving up the rects if we are at the first one
                        }
                    }
                    break;
                case Direction.South:
                    if (_currentItem < GameState.player.GetNumberOfItems())
                    {
                        _currentItem++; //move down the list
                        if (_currentItem > _itemStartIndex + 4)
                        {
                            ScrollItemsDown(); //increment which items we are looking at
                        }
                    }
                    break;

            }
        }
        else
        {
            // The main menu is a 2x2 grid: even values move up by one, odd values down by one, and
            // West/East step two across between the columns; entries already at an edge stay put.
            switch (in_direction)
            {
                case Direction.North:
                    if ((int)_currentMenuItem%2 == 0) //Only interact north/south with left-hand cursor indeces
                    {
                        _currentMenuItem--;
                    }
                    break;
                case Direction.South:
                    if ((int)_currentMenuItem%2 == 1) //Only interact north/south with right-hand cursor indeces
                    {
                        _currentMenuItem++;
                    }
                    break;
                case Direction.West:
                    if ((int)_currentMenuItem >= 3)
                    {
                        _currentMenuItem-=2;
                        GameState.soundManager.PlaySound("menu_down");
                    }
                    break;
                case Direction.East:
                    if ((int)_currentMenuItem <= 2)
                    {
                        _currentMenuItem+=2;
                        GameState.soundManager.PlaySound("menu_up");
                    }
                    break;
            }
        }
        // Cursor rects are refreshed after every direction, including ignored ones.
        UpdateCursorPositions();
    }

    /// <summary>
    /// A skips a message, confirms an attack or item, or opens the highlighted menu action. UseItem
    /// takes a zero-based index; a failed use keeps the item menu open and the turn unspent.
    /// </summary>
    public override void HandleAButton()
    {
        //we're not accepting input
        if (!CanProcessInput())
        {
            return;
        }
        else if (_isDisplayingMessage)
        {
            SkipCurrentMessage();
        }
        else if (_isUsingAttack)//attack selected
        {
            PerformAttack(_currentAttack);
        }
        else if (_isUsingItem)
        {
            bool wasUsed = GameState.player.UseItem(_currentItem-1, _currentPlayerStudent, _currentEnemyStudent);
            if (wasUsed)
            {
                _isUsingItem = false;
                _currentItem = 1; //start at the top of the next menu we look at
                _itemStartIndex = 0;
                _currentItemRect = _itemRects[0]; //aka "style 1" is the top rect
                NewTurn();
            }
        }
        else //We are in simple combat menu and we want to select action
        {
            switch (_currentMenuItem)
            {
                case CombatMenuItem.Attack: //view attacks
                    _isUsingAttack = true;
                    break;
                case CombatMenuItem.Item:
                    _isUsingItem = true;
                    break;
                case CombatMenuItem.Students:
                    GameState.ChangeFighterInCombat(_currentPlayerStudent);
                    break;
                case CombatMenuItem.Run: //try to flee
                    RunAway();
                    break;
            }
        }
    }

    /// <summary>
    /// A message can always be skipped, so message display takes precedence; otherwise animations,
    /// switches and captures block the A button.
    /// </summary>
    private bool CanProcessInput()
    {
        bool canProcess = true;
        if (_isDisplayingMessage)
        {
            canProcess = true;
        }
        else if (_isAttackAnimationPlaying || _isEnemySwitchingStudents || _isPlayerSwitchingStudents || _isCaptureInProcess)
        {
            canProcess = false;
        }

        return canProcess;
    }

    /// <summary>
    /// Closes both submenus and skips the current message, without the CanProcessInput check.
    /// </summary>
    public override void HandleBButton()
    {
        _isUsingAttack = false;
        _isUsingItem = false;
        if (_isDisplayingMessage)
        {
            SkipCurrentMessage();
        }
    }

    public override void HandleStartButton()
    {
    }

    #endregion

}
