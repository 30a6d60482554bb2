/*
 * Base for GUIState's screens: subclasses handle direction and button input; AddMessage ignores
 * messages unless overridden.
 */
using UnityEngine;

public abstract class GameScreen : MonoBehaviour
{
	public ScreenType Type;

	public abstract void HandleDirection(Direction in_direction);

	public abstract void HandleAButton();
	
	public abstract void HandleBButton();

	public abstract void HandleStartButton();

	public virtual void AddMessage(Message in_message)
	{
	}
}
