using UnityEngine;

/// <summary>
/// Represents a game state checkpoint.
/// </summary>
public class Checkpoint
{
    /// <summary>
    /// Initialize is shared with SetCheckpoint so both set the same two fields.
    /// </summary>
    public Checkpoint(string in_tilemapName, Vector2 in_position)
    {
        Initialize(in_tilemapName, in_position);
    }

    /// <summary>
    /// Tilemap name to start on for this checkpoint.
    /// </summary>
    public string TilemapName { get; protected set; }

    /// <summary>
    /// Position on the tilemap to start at for this checkpoint.
    /// </summary>
    public Vector2 Position { get; protected set; }

    /// <summary>
    /// Initializes the checkpoint.
    /// </summary>
    /// <param name="in_tilemapName">Tilemap name.</param>
    /// <param name="in_position">Tilemap position.</param>
    protected void Initialize(string in_tilemapName, Vector2 in_position)
    {
        TilemapName = in_tilemapName;
        Position = in_position;
    }

    /// <summary>
    /// Sets the checkpoint to it's defaults.
    /// </summary>
    public void SetCheckpoint(string in_tilemapName, Vector2 in_position)
    {
        // This overwrites the instance in place, so every holder of this object sees the new
        // location. The setters are protected, so only this class or a subclass can change them.
        Initialize(in_tilemapName, in_position);
    }
}
