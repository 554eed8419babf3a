// Replacement for the Realistic Car Controller classes that the game calls: the camera keeps the car
// it follows, the car controller keeps its speed and whether its engine runs, and the settings keep
// the car behaviour.
using UnityEngine;

public class RCC_Camera : MonoBehaviour
{
    public GameObject playerCar;

    public void SetPlayerCar(GameObject car)
    {
        playerCar = car;
    }
}

public class RCC_CarControllerV3 : MonoBehaviour
{
    public float speed;
    public bool engineRunning = true;

    public void StartEngine()
    {
        engineRunning = true;
    }

    public void KillEngine()
    {
        engineRunning = false;
    }
}

public class RCC_Settings
{
    static RCC_Settings instance;
    public static RCC_Settings Instance { get { return instance ?? (instance = new RCC_Settings()); } }

    public BehaviorType behaviorType;

    public enum BehaviorType { Default, Racing, Drift }
}
