/*
 * Runs three GUI transitions from Update: a camera zoom into combat, a fade to black before a
 * teleport, and a fade back after it. Each public starter only sets its flag and resets the shared
 * _timer, which otherwise keeps counting every frame. The zoom and the fade-in disable the
 * component when they finish. The fade-out hands over to GameState.Teleport_PostFade once the
 * screen is fully black.
 */
using UnityEngine;

public class ScreenTransition : MonoBehaviour {
	
	private float _timer;
	private bool _transitioningToCombat;
	private float _defaultCameraSize;
	private float _currentCameraSize;
	
	public float CombatTransitionTime = 0.5f;
	
	// Teleport Transition
	public Texture2D TeleportTransitionTexture;
	public float TeleportTransitionTime = 0.5f;
	private bool _transitioningToTeleport;
	private bool _transitioningFromTeleport;
	private Rect _rectTransitionFade;
	private float _colorVal;
	private bool _initialLoad = true;
	
	private void Start() {
		_defaultCameraSize = Camera.main.orthographicSize;
		_currentCameraSize = _defaultCameraSize;
		
		_rectTransitionFade = new Rect(GUIState.ViewPort.x, GUIState.ViewPort.y, GUIState.Width, GUIState.Height);
	}
	
	private void Update() {
		
		_timer += Time.deltaTime;
		
		if (_transitioningToCombat) {
			// Lerp clamps its factor, so the size goes from the default to 1 over
			// CombatTransitionTime; a default of 5 and 0.5 s give 3 after 0.25 s.
			_currentCameraSize = Mathf.Lerp(_defaultCameraSize, 1f, _timer / CombatTransitionTime);
			Camera.main.orthographicSize = _currentCameraSize;
			
			if (_timer >= CombatTransitionTime) {
				FinishCombatTransition();
			}
		}
		else if (_transitioningToTeleport) {
			// Begin a call to finish from the teleport screen
			if (_colorVal >= 1f) {
				_timer = 0f;
				_transitioningToTeleport = false;
				
				GameState.Teleport_PostFade();
				
			}
			else {
				_colorVal = Mathf.Lerp(0f, 1f, _timer / TeleportTransitionTime);
				// The alpha is pinned to 1 here, and the hand-off runs on the next frame.
				if (_timer >= TeleportTransitionTime) {
					_colorVal = 1f;	
				}	
			}
		}
		else if (_transitioningFromTeleport) {
			// this is a hack because it seems that there is a huge delta time the first frame
			if (Time.deltaTime > 0.1f && _initialLoad) {
				_timer = 0f;
				_initialLoad = false;
			}
			_colorVal = Mathf.Lerp(1f, 0f, _timer / TeleportTransitionTime);
			if (_timer >= TeleportTransitionTime) {
				_colorVal = 0f;
				_timer = 0f;
				_transitioningFromTeleport = false;
				this.enabled = false;
				_initialLoad = true;
			}
		}
		
	}
	
	private void OnGUI() {
		GUI.depth = 2;
		if (_transitioningToTeleport) {
			GUI.color = new Color(0f, 0f, 0f, _colorVal);
			GUI.DrawTexture(_rectTransitionFade, TeleportTransitionTexture);
		}
		else if (_transitioningFromTeleport) {
			GUI.color = new Color(0f, 0f, 0f, _colorVal);
			GUI.DrawTexture(_rectTransitionFade, TeleportTransitionTexture);
		}
	}
	
	public void TransitionToCombat() {
		_transitioningToCombat = true;	
		_timer = 0f;
	}
	
	private void FinishCombatTransition() {
		_timer = 0f;
		_transitioningToCombat = false;
		
		Camera.main.orthographicSize = _currentCameraSize = _defaultCameraSize;
		
		GUIState.SetCurrentScreen(ScreenType.Combat);
		this.enabled = false;
	}
	
	public void FadeOutTeleport() {
		_transitioningToTeleport = true;
		_timer = 0f;
	}
	
	public void FadeInTeleport() {
		_transitioningFromTeleport = true;
		_timer = 0f;
	}
	
}
