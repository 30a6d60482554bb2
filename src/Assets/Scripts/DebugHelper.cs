/*
 * Developer shortcuts read every frame. Number keys 1 to 9 teleport the player to fixed maps and
 * tile positions. Left Shift boosts movement speed while held. Letter keys level up, damage or
 * fully heal the first team member, grant experience, or add an item. Each key is checked on its
 * own, so several keys pressed on the same frame all take effect.
 */
using UnityEngine;

public class DebugHelper : MonoBehaviour {

	void Start() {

	}

    void Update() {
        if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            GameState.Teleport("mudsville_ext", new Vector2(20,20));
        }
        if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            GameState.Teleport("route19", new Vector2(14, 60));
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            GameState.Teleport("south_mountain_town_ext", new Vector2(26, 54));
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            GameState.Teleport("fort_bit_tunnel_int2", new Vector2(10,1));
            // Only this shortcut also places the player directly on the tilemap, at the same
            // coordinates passed to Teleport.
            GameState.player.SetPositionOnTilemap( new Vector2(10, 1));
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            GameState.Teleport("carson_ext1", new Vector2(6, 33));
        }
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            GameState.Teleport("lowerside_club", new Vector2(28, 13));
        }
        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            GameState.Teleport("long_ext1", new Vector2(70, 32));
        }
        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            GameState.Teleport("church7", new Vector2(21, 20));
        }
        if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            GameState.Teleport("blvd_of_enemies2", new Vector2(17, 32));
        }

        // Speed is multiplied on press and divided on release, so it returns to its old value only
        // when the two come in pairs; for example 2 becomes 10 while held and 10 / 5 = 2 again on
        // release.
        if(Input.GetKeyDown(KeyCode.LeftShift))
        {
            GameState.player.movementSpeed = GameState.player.movementSpeed * 5;
        }
        else if(Input.GetKeyUp(KeyCode.LeftShift))
        {
            GameState.player.movementSpeed = GameState.player.movementSpeed / 5;
            // Halts whatever move was under way at the boosted speed when the boost ends.
            GameState.player.StopMoving();
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            // These shortcuts index the first team member, so the player's team must not be empty.
            GameState.player.Team[0].SetLevel(100,true);
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            GameState.player.GainExperience(1000);
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            GameState.player.Team[0].TakeDamage(10);
        }
        if(Input.GetKeyDown(KeyCode.K))
        {
            GameState.player.AddItem(11, 1);
        }
        if (Input.GetKeyDown(KeyCode.H))
        {
            GameState.player.Team[0].HealFull();
        }
    }
}
