using UnityEngine;

/// <summary>
/// Marks the route's end point; the van reaching it ends the game.
/// </summary>
public class Destination : MonoBehaviour {
}
