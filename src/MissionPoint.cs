using UnityEngine;

/// <summary>
/// A mission's entry point at the hub; GamePlay hides its hint panel when the mission starts.
/// </summary>
public class MissionPoint : MonoBehaviour
{
    public GameObject missionHint_pnl;
}
