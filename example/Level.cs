// The level as a Unity scene would hold it: GamePlay and every object that its fields name.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Level
{
    /// <summary>
    /// Every frame advances 0.125 s of game time at a time scale of 1, so one second of Run is 8
    /// frames.
    /// </summary>
    public const float FrameLength = 0.125f;

    /// <summary>Loads the level: builds its objects and runs its first frame, where Awake and Start run.</summary>
    public static GamePlay Build()
    {
        // This comes before anything is created because it empties the engine's object list.
        // Objects left from an earlier Build, such as an earlier test's level, are then no longer
        // found or updated.
        SceneManager.LoadScene("Level");
        GameObject root = new GameObject("GamePlay");
        // The music source sits on the same object as GamePlay, which is where Program.Show and
        // the tests read it with GetComponent.
        root.AddComponent<AudioSource>();
        GamePlay game = root.AddComponent<GamePlay>();
        string[] shownAtStart = { "Instruction_pnl", "pause_btn", "RCC_Canvas", "miniMapCircle" };
        // Each public GameObject field of GamePlay gets a fresh object named after the field. It
        // starts inactive unless its name is in shownAtStart. Each Text field gets a Text whose
        // text is empty. Fields of any other type are left for the steps below.
        foreach (FieldInfo field in typeof(GamePlay).GetFields())
        {
            if (field.FieldType == typeof(GameObject))
            {
                GameObject panel = new GameObject(field.Name);
                panel.SetActive(shownAtStart.Contains(field.Name));
                field.SetValue(game, panel);
            }
            else if (field.FieldType == typeof(Text))
            {
                field.SetValue(game, new GameObject(field.Name).AddComponent<Text>());
            }
        }
        // Show and the tests judge the minimap by the first Canvas under miniMapCircle.
        // miniMapCircle is active from the start, so this child's disabled Canvas is found and
        // reads as off until Play enables it.
        GameObject miniMapCanvas = new GameObject("miniMapCanvas");
        miniMapCanvas.transform.parent = game.miniMapCircle.transform;
        miniMapCanvas.AddComponent<Canvas>().enabled = false;

        // Both cars start inactive, so the frame at the end of Build does not run their
        // controllers. The tests expect GamePlay's start-up to show only the car chosen by the
        // CarIndex pref.
        game.PlayerCars = new GameObject[2];
        for (int i = 0; i < game.PlayerCars.Length; i++)
        {
            game.PlayerCars[i] = new GameObject("Car" + i);
            game.PlayerCars[i].AddComponent<Rigidbody>();
            game.PlayerCars[i].AddComponent<RCC_CarControllerV3>();
            game.PlayerCars[i].SetActive(false);
        }
        game.playerCam = new GameObject("Camera").AddComponent<RCC_Camera>();
        // The hub spawn point is at (1, 0, 1).
        game.playerMainMissionPosition = Point("Hub", 1, 1);

        // One mission is built for each of the MissionType values 0 to 6. Each has three
        // sub-missions, each with a 60 s timer, and sub-mission s holds 3, 4 or 5 collectible
        // children.
        game.mission = new GamePlay.Missions[7];
        game.missionPoints = new GameObject[7];
        for (int m = 0; m < game.mission.Length; m++)
        {
            GamePlay.Missions mission = new GamePlay.Missions();
            mission.missiontype = (GamePlay.MissionType)m;
            mission.mainMission = new GameObject(mission.missiontype.ToString());
            mission.mainMission.SetActive(false);
            // The clip's name is the mission type plus "Music", for example CheckPointMusic, and
            // Show prints it while it plays.
            mission.levelSound = new AudioClip[] { new AudioClip { name = mission.missiontype + "Music" } };
            mission.myTimer = new float[] { 60, 60, 60 };
            mission.totalNoOfCollectThings = new int[] { 3, 4, 5 };
            mission.subMission = new GameObject[3];
            mission.playerPosition = new Transform[3];
            for (int s = 0; s < mission.subMission.Length; s++)
            {
                mission.subMission[s] = new GameObject(mission.missiontype + "Sub" + s);
                mission.subMission[s].transform.parent = mission.mainMission.transform;
                mission.subMission[s].SetActive(false);
                for (int c = 0; c < mission.totalNoOfCollectThings[s]; c++)
                {
                    new GameObject("Collectible" + c).transform.parent = mission.subMission[s].transform;
                }
                // The start point of sub-mission s in mission m is at (100(m+1), 0, 10(s+1)). For
                // example, HighTower, mission 3, starts its first sub-mission at (400, 0, 10).
                mission.playerPosition[s] = Point(mission.subMission[s].name + "Start", 100 * (m + 1), 10 * (s + 1));
            }
            game.mission[m] = mission;
            game.missionPoints[m] = new GameObject(mission.missiontype + "Point");
            // The hint panel is active from the start, since new objects are. The tests expect it
            // hidden once its mission is chosen.
            game.missionPoints[m].AddComponent<MissionPoint>().missionHint_pnl = new GameObject(mission.missiontype + "Hint");
        }

        game.volumeBtn = new GameObject("volumeBtn").AddComponent<Button>();
        // Index 0 is the muted sprite and index 1 the sound-on sprite, so the volume button starts
        // by showing sound-on.
        game.volImg = new Sprite[] { new Sprite { name = "muted" }, new Sprite { name = "sound-on" } };
        game.volumeBtn.gameObject.AddComponent<Image>().sprite = game.volImg[1];
        // Nothing here keeps a reference to these two objects, so GamePlay can reach them only by
        // searching the scene.
        new GameObject("Ads").AddComponent<SampleAd>();
        new GameObject("Waypoints").AddComponent<WaypointChacker>();
        Engine.Frame(FrameLength);
        return game;
    }

    /// <summary>Runs frames of FrameLength for that many seconds.</summary>
    public static void Run(float seconds)
    {
        // The frame count is truncated: 1.75 s gives 14 frames, while 0.1 s gives 0 frames and so
        // runs nothing.
        for (int frame = (int)(seconds / FrameLength); frame > 0; frame--)
        {
            Engine.Frame(FrameLength);
        }
    }

    /// <summary>
    /// The result is a bare marker object at ground height, used only for its position.
    /// </summary>
    static Transform Point(string name, float x, float z)
    {
        Transform point = new GameObject(name).transform;
        point.position = new Vector3(x, 0, z);
        return point;
    }
}
