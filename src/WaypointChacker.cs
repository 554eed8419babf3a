using UnityEngine;

/// <summary>
/// The player's waypoint checker in the level; GamePlay finds it at Start.
/// </summary>
public class WaypointChacker : MonoBehaviour
{
}
