/*
 * Runs one driving-mission scene: it places the chosen player car, lets the player pick one of
 * seven missions, then drives a countdown timer and a collect counter until the sub-mission is won
 * or lost. Awake reads the saved car index and handling choice, and Start applies them and parks
 * the car at the hub position. UI buttons call SelectMission and then MissionSelection, which sets
 * levelNo and calls StartSubMission. Every per-mission lookup goes through mission[levelNo - 1]
 * and its currentSubMission index, so those two values must stay in range together. Rewards are
 * added to a saved score total, and Next, Restart and RestartMainMission restore the timer from
 * resetTime before going on.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[AddComponentMenu("BoneCracker Games/Realistic Car Controller/AI/AI Controller")]
public class GamePlay : MonoBehaviour
{
    public SampleAd AdsObj;

    /// <summary>
    /// One-based mission number, so every lookup uses levelNo - 1 into mission; MissionSelection
    /// sets it from 1 to 7.
    /// </summary>
    public int levelNo = 1;
    public RCC_Camera playerCam;
    public Transform playerMainMissionPosition;
    private int typeOfMission;
    private bool isSpwan = true;

    public GameObject startingMission;

    /// <summary>
    /// Ordered like MissionType, so MissionSelection hides the hint panel of entry levelNo - 1.
    /// </summary>
    public GameObject[] missionPoints;
    public GameObject[] PlayerCars;
    public GameObject[] TotalMission;
    private AudioSource[] allAudioSources;
    public RCC_CarControllerV3 player;
    public AudioSource audioSource;
    public Button volumeBtn;
    public Sprite[] volImg;
    /// <summary>
    /// Indexed by levelNo - 1; the array the scene serializes replaces this initializer's size.
    /// </summary>
    public Missions[] mission = new Missions[2];
    /// <summary>
    /// Assigned in Awake to the most recently awakened instance.
    /// </summary>
    static GamePlay m_Instance;

    private WaypointChacker playerWaypointChacker;

    private int temp;
    /// <summary>
    /// Read from saved preferences in Awake; every car operation goes through PlayerCars[carIndex],
    /// so it must be a valid index.
    /// </summary>
    public int carIndex;
    /// <summary>
    /// Saved handling choice: 1 selects Racing and 2 selects Drift in Start, and any other value
    /// leaves the global setting as it was.
    /// </summary>
    public int carBehavior;
    /// <summary>
    /// Count for the running sub-mission; Update compares it with the target every frame to detect
    /// success.
    /// </summary>
    public int collectedPoints;

    private int score;
    private int scoreValu;

    public GameObject RCC_Canvas;
    public GameObject gameControls_pnl;
    public GameObject miniMapCircle;
    public GameObject Instruction_pnl;
    public GameObject OnPlay_pnl;
    public GameObject lvlUp_Pnl;
    public GameObject LvlFail_pnl;
    public GameObject Pause_pnl;
    public GameObject hint_pnl;
    public GameObject mission_pnl;
    public GameObject fadeInOut_pnl;
    public GameObject pause_btn;

    public Text totalScore_txt;
    public Text rewardTxt;
    public Text timerTxt;
    public Text instruction_txt;
    public Text finalTime;
    public Text yourPosition;
    public Text totalNoOfCollectThings_txt;

    /// <summary>
    /// Copy of the timer after the latest decrement, which LevelSuccess uses to size the reward.
    /// </summary>
    private float remaingTime;
    /// <summary>
    /// Starting time of the current sub-mission; myTimer is counted down in place, so this copy is
    /// what restores it.
    /// </summary>
    private float resetTime;
    private bool isComplete;

    /// <summary>
    /// Update counts down only while gameStart is set and gameEnd is clear; gameStart first becomes
    /// true in StartSubMission.
    /// </summary>
    private bool gameEnd;
    private bool gameStart;
    private bool playerWin = true;
    /// <summary>
    /// True while play runs and false while the pause panel is shown.
    /// </summary>
    private bool pause = true;
    /// <summary>
    /// Set by SelectMission and read by MissionSelection; it stays CheckPoint until a matching
    /// string is passed.
    /// </summary>
    MissionType tempMissionType;
    /// <summary>
    /// Runs after Awake, so PlayerCars[carIndex] is already active when it is moved to the hub
    /// position and handed to the camera.
    /// </summary>
    void Start()
    {
        AdsObj = FindObjectOfType(typeof(SampleAd)) as SampleAd;
        AdsObj.chartboostAdsInter();
        // Resets the sub-mission index of whichever mission levelNo names before any mission has
        // been picked.
        mission[levelNo - 1].currentSubMission = 0;

        if (carBehavior == 1)
        {
            RCC_Settings.Instance.behaviorType = RCC_Settings.BehaviorType.Racing;
        }
        else if (carBehavior == 2)
        {
            RCC_Settings.Instance.behaviorType = RCC_Settings.BehaviorType.Drift;
        }
        resetTime = mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission];
        mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission] = resetTime;
        PlayerCars[carIndex].transform.position = playerMainMissionPosition.position;
        PlayerCars[carIndex].transform.rotation = playerMainMissionPosition.rotation;
        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        playerCam.SetPlayerCar(PlayerCars[carIndex]);
        playerWin = true;
        OnPlay_pnl.SetActive(false);

        playerWaypointChacker = FindObjectOfType(typeof(WaypointChacker)) as WaypointChacker;

    }

    /// <summary>
    /// Activates the saved car before Start positions it; a saved index outside PlayerCars makes
    /// the lookup throw.
    /// </summary>
    void Awake()
    {
        m_Instance = this;
        startingMission.SetActive(true);
        carIndex = PlayerPrefs.GetInt("CarIndex");
        PlayerCars[carIndex].SetActive(true);
        carBehavior = PlayerPrefs.GetInt("BehaviorValue");
    }
    /// <summary>
    /// While a sub-mission runs, takes the frame time off the live timer and fails the level once
    /// it reaches zero. Time.deltaTime is zero while timeScale is zero, so pausing also halts the
    /// countdown.
    /// </summary>
    void Update()
    {
        if (!gameEnd && gameStart)
        {
            if (mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission] > 0)
            {
                ConvertTimer();
                mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission] -= Time.deltaTime;
                remaingTime = mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission];
            }
            else if (mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission] <= 0)
            {
                // Clamps the timer at zero, and gameEnd keeps this branch and LevelFail from
                // running again.
                mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission] = 0;
                gameEnd = true;
                LevelFail();
            }

        }
        // Checked every frame outside the gameStart guard; gameEnd, set by LevelSuccess, keeps it
        // from firing twice.
        if (collectedPoints == mission[levelNo - 1].totalNoOfCollectThings[mission[levelNo - 1].currentSubMission] && !gameEnd)
        {
            LevelSuccess();

        }

    }

    /// <summary>
    /// timeScale is restored before the sound check, so play resumes even with no clip set, but the
    /// controls and hint panels then stay as they were.
    /// </summary>
    public void Play()
    {
        Time.timeScale = 1;
        if (mission[levelNo - 1].levelSound[levelNo - 1] == null)
        {
            return;
        }

        // The clip is taken from levelSound at levelNo - 1, the same index used for the mission
        // itself.
        GetComponent<AudioSource>().clip = mission[levelNo - 1].levelSound[levelNo - 1];
        GetComponent<AudioSource>().Play();
        gameControls_pnl.SetActive(true);
        miniMapCircle.GetComponentInChildren<Canvas>().enabled = true;
        Instruction_pnl.SetActive(false);
        hint_pnl.SetActive(true);
    }

    public void PauseUnPause()
    {
        if (pause)
        {
            pause = false;
            Pause_pnl.SetActive(true);
            pause_btn.SetActive(false);
            RCC_Canvas.SetActive(false);
            PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().KillEngine();
            // A zero timeScale freezes physics, the countdown in Update and any coroutine waiting
            // on scaled time.
            Time.timeScale = 0;
        }
        else if (!pause)
        {
            pause = true;
            Pause_pnl.SetActive(false);
            pause_btn.SetActive(true);
            RCC_Canvas.SetActive(true);
            PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().StartEngine();
            // Releases any constraint the car carried into the pause.
            PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
            Time.timeScale = 1;
        }
    }

    public void ConvertTimer()
    {
        // Example: 125.7 seconds gives "02" minutes and 5.7 seconds, floored to "05", so the
        // display reads 02:05.
        string minutes = Mathf.Floor(mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission] / 60).ToString("00");
        string seconds = Mathf.Floor(mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission] % 60).ToString("00");
        timerTxt.text = minutes + ":" + seconds;
    }

    public void StopAllAudio()
    {
        allAudioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];

        foreach (AudioSource a in allAudioSources)
        {
            a.Stop();
        }

    }

    /// <summary>
    /// Freezes the car, shows the level-up panel and awards a score tier based on remaingTime.
    /// </summary>
    void LevelSuccess()
    {
        gameEnd = true;
        int scoreVal = 0;

        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        OnPlay_pnl.SetActive(false);
        lvlUp_Pnl.SetActive(true);
        pause_btn.SetActive(false);
        RCC_Canvas.SetActive(false);
        // Tiers traced: 45 seconds left gives 2000 + 500*45/100 = 2225, 15 seconds gives 1500 + 30
        // = 1530, and 5 seconds gives 1000 + 5 = 1005.
        if (remaingTime >= 20)
        {
            scoreVal = Mathf.RoundToInt(2000 + (500 * (remaingTime) / 100));
            Score(scoreVal);
        }
        else if (remaingTime > 10 && remaingTime < 20)
        {
            scoreVal = Mathf.RoundToInt(1500 + (200 * (remaingTime) / 100));
            Score(scoreVal);
        }
        else if (remaingTime > 1 && remaingTime < 10)
        {
            scoreVal = Mathf.RoundToInt(1000 + (100 * (remaingTime) / 100));
            Score(scoreVal);
        }
    }

    /// <summary>
    /// Freezes the car body and shows the fail panel; gameEnd stops Update from counting down or
    /// checking success again.
    /// </summary>
    void LevelFail()
    {
        pause_btn.SetActive(false);
        OnPlay_pnl.SetActive(false);
        LvlFail_pnl.SetActive(true);
        RCC_Canvas.SetActive(false);
        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        gameEnd = true;


    }
    public void TimeStop()
    {
        Time.timeScale = 0;
    }


    /// <summary>
    /// Toggles the global listener volume between 0 and 1; volImg[0] is shown when muted and
    /// volImg[1] when sound is on.
    /// </summary>
    public void triggerAudio()
    {
        if (AudioListener.volume > 0)
        {
            AudioListener.volume = 0;
            volumeBtn.GetComponent<Image>().sprite = volImg[0];
        }
        else
        {
            AudioListener.volume = 1;
            volumeBtn.GetComponent<Image>().sprite = volImg[1];
        }
    }

    /// <summary>
    /// Adds the award to the total saved under the key "Score" and shows both values; for example,
    /// a stored 3000 plus an award of 2225 saves and shows 5225.
    /// </summary>
    public void Score(int scoreVal)
    {
        int total = 0;
        rewardTxt.text = scoreVal.ToString();
        total = PlayerPrefs.GetInt("Score");
        total = total + scoreVal;
        PlayerPrefs.SetInt("Score", total);
        totalScore_txt.text = total.ToString();
    }

    /// <summary>
    /// Maps a button's string to a MissionType; a string that matches none leaves the previous
    /// choice in place.
    /// </summary>
    public void SelectMission(string type)
    {
        if (type == "CheckPoint")
        {
            tempMissionType = MissionType.CheckPoint;
        }
        else if (type == "MoneyBag")
        {
            tempMissionType = MissionType.MoneyBag;
        }
        else if (type == "StatteliteTower")
        {
            tempMissionType = MissionType.StatteliteTower;
        }
        else if (type == "HighTower")
        {
            tempMissionType = MissionType.HighTower;
        }
        else if (type == "OverTheBridge")
        {
            tempMissionType = MissionType.OverTheBridge;
        }
        else if (type == "AntenaTower")
        {
            tempMissionType = MissionType.AntenaTower;
        }
        else if (type == "HotelView")
        {
            tempMissionType = MissionType.HotelView;
        }
    }

    /// <summary>
    /// Each case hides that mission point's hint panel and sets levelNo one above the enum
    /// position, so MoneyBag uses missionPoints[1] and levelNo 2.
    /// </summary>
    public void MissionSelection()
    {
        fadeInOut_pnl.SetActive(true);
        // WaitForSeconds counts scaled time, so the fade panel only clears while timeScale is
        // above zero; StartSubMission sets it to 1 in this same call.
        StartCoroutine(WaitFadeInOut());
        switch (tempMissionType)
        {
            case MissionType.CheckPoint:
                missionPoints[0].GetComponent<MissionPoint>().missionHint_pnl.SetActive(false);
                levelNo = 1;
                StartSubMission();
                break;

            case MissionType.MoneyBag:
                missionPoints[1].GetComponent<MissionPoint>().missionHint_pnl.SetActive(false);
                levelNo = 2;
                StartSubMission();
                break;
            case MissionType.StatteliteTower:
                missionPoints[2].GetComponent<MissionPoint>().missionHint_pnl.SetActive(false);
                levelNo = 3;
                StartSubMission();
                break;
            case MissionType.HighTower:
                missionPoints[3].GetComponent<MissionPoint>().missionHint_pnl.SetActive(false);
                levelNo = 4;
                StartSubMission();
                break;

            case MissionType.OverTheBridge:
                missionPoints[4].GetComponent<MissionPoint>().missionHint_pnl.SetActive(false);
                levelNo = 5;
                StartSubMission();
                break;
            case MissionType.AntenaTower:
                missionPoints[5].GetComponent<MissionPoint>().missionHint_pnl.SetActive(false);
                levelNo = 6;
                StartSubMission();
                break;

            case MissionType.HotelView:
                missionPoints[6].GetComponent<MissionPoint>().missionHint_pnl.SetActive(false);
                levelNo = 7;
                StartSubMission();
                break;
        }
    }

    /// <summary>
    /// Turns on the mission and its current sub-mission, resets the collect count and label, moves
    /// the car to the sub-mission start and sets gameStart so Update begins counting down.
    /// </summary>
    public void StartSubMission()
    {
        Time.timeScale = 1;
        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        RCC_Canvas.SetActive(true);

        mission[levelNo - 1].mainMission.SetActive(true);
        mission[levelNo - 1].subMission[mission[levelNo - 1].currentSubMission].SetActive(true);
        // Callers such as Restart and Next restore the timer from resetTime first, so reading it
        // back here keeps the original starting value.
        resetTime = mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission];
        collectedPoints = 0;
        OnPlay_pnl.SetActive(true);


        mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission] = resetTime;

        gameEnd = false;

        totalNoOfCollectThings_txt.text = collectedPoints.ToString() + "/" + mission[levelNo - 1].totalNoOfCollectThings[mission[levelNo - 1].currentSubMission].ToString();

        startingMission.SetActive(false);
        gameStart = true;
        PlayerCars[carIndex].transform.position = mission[levelNo - 1].playerPosition[mission[levelNo - 1].currentSubMission].position;
        PlayerCars[carIndex].transform.rotation = mission[levelNo - 1].playerPosition[mission[levelNo - 1].currentSubMission].rotation;

        // Every child of the sub-mission is made active again at each start, including any
        // deactivated during an earlier run.
        int children = mission[levelNo - 1].subMission[mission[levelNo - 1].currentSubMission].transform.childCount;

        for (int i = 0; i < children; ++i)
        {
            mission[levelNo - 1].subMission[mission[levelNo - 1].currentSubMission].transform.GetChild(i).gameObject.SetActive(true);
        }

    }

    /// <summary>
    /// Only counts and refreshes the label; the next Update compares the count with the target and
    /// calls LevelSuccess.
    /// </summary>
    public void PointsCollection()
    {

        collectedPoints += 1;
        totalNoOfCollectThings_txt.text = collectedPoints.ToString() + "/" + mission[levelNo - 1].totalNoOfCollectThings[mission[levelNo - 1].currentSubMission].ToString();

    }

    /// <summary>
    /// Money bags add straight to the saved score total.
    /// </summary>
    public void MoneyBagCollection(int money)
    {
        Score(money);
    }

    public void QuitGame()
    {
        Application.Quit();
    }

    public void MainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }

    /// <summary>
    /// Shows an ad, puts the sub-mission timer back to its starting value, hides both result panels
    /// and starts the same sub-mission again.
    /// </summary>
    public void Restart()
    {
        AdsObj.ShowAds(AdsObj.randNum);

        Time.timeScale = 1;
        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().speed = 0;
        PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().StartEngine();
        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;

        gameEnd = false;
        mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission] = resetTime;
        pause_btn.SetActive(true);
        OnPlay_pnl.SetActive(true);
        lvlUp_Pnl.SetActive(false);
        LvlFail_pnl.SetActive(false);
        StartSubMission();
    }

    /// <summary>
    /// CheckPoint and MoneyBag missions move on to the next sub-mission and restart through
    /// MissionSelection; other types return to the hub through RestartMainMission.
    /// </summary>
    public void Next()
    {
        AdsObj.ShowAds(AdsObj.randNum);
        Time.timeScale = 1;
        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().speed = 0;
        PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().StartEngine();
        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;

        gameEnd = false;
        mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission] = resetTime;
        pause_btn.SetActive(true);
        OnPlay_pnl.SetActive(true);
        lvlUp_Pnl.SetActive(false);
        LvlFail_pnl.SetActive(false);
        // The finished sub-mission is hidden before the index changes, because afterwards the
        // index points at the next one.
        mission[levelNo - 1].subMission[mission[levelNo - 1].currentSubMission].SetActive(false);

        if (mission[levelNo - 1].missiontype == MissionType.CheckPoint || mission[levelNo - 1].missiontype == MissionType.MoneyBag)
        {
            // Wraps after the third sub-mission: 2 becomes -1 and then 0, so the order runs 0, 1,
            // 2, 0.
            if (mission[levelNo - 1].currentSubMission >= 2)
            {
                mission[levelNo - 1].currentSubMission = -1;
            }
            mission[levelNo - 1].currentSubMission += 1;
            // Depends on tempMissionType still naming this mission, so the same levelNo is chosen
            // again with the new index.
            MissionSelection();
        }
        else
        {
            RestartMainMission();
        }
    }

    /// <summary>
    /// Returns the car to the hub, restores the timer, shows the mission selector again and hides
    /// the mission's root object.
    /// </summary>
    public void RestartMainMission()
    {
        Time.timeScale = 1;
        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().speed = 0;
        PlayerCars[carIndex].GetComponent<RCC_CarControllerV3>().StartEngine();
        PlayerCars[carIndex].GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
        RCC_Canvas.SetActive(true);

        // Leaving gameEnd set means Update neither counts down nor checks success until
        // StartSubMission clears it.
        gameEnd = true;
        mission[levelNo - 1].myTimer[mission[levelNo - 1].currentSubMission] = resetTime;
        pause_btn.SetActive(true);
        fadeInOut_pnl.SetActive(true);
        StartCoroutine(WaitFadeInOut());
        OnPlay_pnl.SetActive(false);
        lvlUp_Pnl.SetActive(false);
        LvlFail_pnl.SetActive(false);
        PlayerCars[carIndex].transform.position = playerMainMissionPosition.position;
        PlayerCars[carIndex].transform.rotation = playerMainMissionPosition.rotation;
        startingMission.SetActive(true);
        mission[levelNo - 1].mainMission.SetActive(false);
    }

    /// <summary>
    /// Hides the fade panel after two seconds of scaled time.
    /// </summary>
    private IEnumerator WaitFadeInOut()
    {
        yield return new WaitForSeconds(2);
        fadeInOut_pnl.SetActive(false);
    }

    /// <summary>
    /// Opens a fixed store page through the platform.
    /// </summary>
    public void rateUrl()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.cardriver.extreme");
    }

    public void moregames()
    {
        Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
    }

    /// <summary>
    /// MissionSelection maps each value to a levelNo one above its position.
    /// </summary>
    public enum MissionType
    {
        CheckPoint, MoneyBag, StatteliteTower, HighTower, OverTheBridge, AntenaTower, HotelView
    }

    /// <summary>
    /// Per-mission settings: subMission, myTimer, playerPosition and totalNoOfCollectThings are
    /// parallel arrays indexed by currentSubMission, while levelSound is indexed by levelNo - 1.
    /// </summary>
    [System.Serializable]
    public class Missions
    {
        public MissionType missiontype;
        public GameObject mainMission;
        public GameObject[] subMission;
        public AudioClip[] levelSound;
        /// <summary>
        /// Counted down in place during play, so it holds the remaining time until it is restored
        /// from resetTime.
        /// </summary>
        public float[] myTimer;
        public Transform[] playerPosition;
        public int[] totalNoOfCollectThings;
        public GameObject missionHint_pnl;
        /// <summary>
        /// Next cycles this through 0, 1 and 2 for CheckPoint and MoneyBag missions.
        /// </summary>
        public int currentSubMission;
        public string instructions;
        public int levelLaps;
    }
}
