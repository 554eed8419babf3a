/*
 * Tests drive GamePlay's public methods the way its buttons would, on the level that Level.Build
 * makes. Each test starts from a fresh level with the static prefs, time scale and volume reset.
 * After a call, a test steps Engine.Frame or Level.Run so that GamePlay's Update and coroutines
 * can act, then checks panels, texts, the car and PlayerPrefs. Missions are chosen by their
 * MissionType name. CheckPoint, MoneyBag, HighTower, OverTheBridge and AntenaTower sit at mission
 * indexes 0, 1, 3, 4 and 5, and levelNo is one more than the index.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Drives the real GamePlay in the example's level, one frame at a time, as the example does.
/// </summary>
public class GamePlayTests
{
    GamePlay game;

    /// <summary>
    /// xUnit makes a new instance for each test, so every test begins with car 0, behaviour 0 and a
    /// score of 0.
    /// </summary>
    public GamePlayTests()
    {
        Load(0, 0);
    }

    /// <summary>
    /// Time, AudioListener and PlayerPrefs are static and outlive a test, so they are reset before
    /// each Build, which itself clears the earlier level's objects.
    /// </summary>
    void Load(int carIndex, int behavior)
    {
        Time.timeScale = 1;
        AudioListener.volume = 1;
        PlayerPrefs.SetInt("Score", 0);
        PlayerPrefs.SetInt("CarIndex", carIndex);
        PlayerPrefs.SetInt("BehaviorValue", behavior);
        game = Level.Build();
    }

    void Choose(string mission)
    {
        game.SelectMission(mission);
        game.MissionSelection();
    }

    void CollectAll()
    {
        // levelNo is one-based, hence the minus one. This makes exactly as many calls as the
        // current sub-mission has collectibles, then runs one frame so that GamePlay can react to
        // the full count.
        for (int i = game.mission[game.levelNo - 1].totalNoOfCollectThings[game.mission[game.levelNo - 1].currentSubMission]; i > 0; i--)
        {
            game.PointsCollection();
        }
        Engine.Frame(Level.FrameLength);
    }

    GameObject Car { get { return game.PlayerCars[game.carIndex]; } }
    bool EngineRuns { get { return Car.GetComponent<RCC_CarControllerV3>().engineRunning; } }

    [Fact]
    public void LevelStartShowsTheSavedCarAtTheHub()
    {
        Load(1, 1);
        Assert.True(Car.activeSelf);
        Assert.False(game.PlayerCars[0].activeSelf);
        Assert.Equal(game.playerMainMissionPosition.position, Car.transform.position);
        Assert.Same(Car, game.playerCam.playerCar);
        Assert.Equal(RCC_Settings.BehaviorType.Racing, RCC_Settings.Instance.behaviorType);
        Assert.Equal(1, game.AdsObj.adsAsked);
        Assert.False(game.OnPlay_pnl.activeSelf);
        Assert.True(game.startingMission.activeSelf);
    }

    [Fact]
    public void BehaviorTwoDriftsAndAnyOtherLeavesTheCarAsItWas()
    {
        // RCC_Settings.Instance is a single shared object, so loading with behaviour 3 after 2
        // checks that the Drift set earlier is left in place.
        Load(0, 2);
        Assert.Equal(RCC_Settings.BehaviorType.Drift, RCC_Settings.Instance.behaviorType);
        Load(0, 3);
        Assert.Equal(RCC_Settings.BehaviorType.Drift, RCC_Settings.Instance.behaviorType);
    }

    [Fact]
    public void PlayResumesTimeStartsTheMusicAndShowsTheControls()
    {
        game.TimeStop();
        Assert.Equal(0, Time.timeScale);
        game.Play();
        Assert.Equal(1, Time.timeScale);
        Assert.True(game.GetComponent<AudioSource>().isPlaying);
        Assert.Same(game.mission[0].levelSound[0], game.GetComponent<AudioSource>().clip);
        Assert.True(game.gameControls_pnl.activeSelf);
        Assert.True(game.miniMapCircle.GetComponentInChildren<Canvas>().enabled);
        Assert.False(game.Instruction_pnl.activeSelf);
        Assert.True(game.hint_pnl.activeSelf);
    }

    [Fact]
    public void PlayWithNoClipOnlyResumesTime()
    {
        // With no clip to play, the test expects only the time scale to come back, with the
        // controls and instructions unchanged.
        game.mission[0].levelSound[0] = null;
        game.TimeStop();
        game.Play();
        Assert.Equal(1, Time.timeScale);
        Assert.False(game.gameControls_pnl.activeSelf);
        Assert.True(game.Instruction_pnl.activeSelf);
    }

    [Fact]
    public void ChoosingAMissionFadesAndStartsItsFirstSubMission()
    {
        GamePlay.Missions tower = game.mission[3];
        // Its second collectible is hidden first, to show that starting the sub-mission makes its
        // collectibles active again.
        tower.subMission[0].transform.GetChild(1).gameObject.SetActive(false);
        Choose("HighTower");
        Assert.True(game.fadeInOut_pnl.activeSelf);
        Assert.False(game.missionPoints[3].GetComponent<MissionPoint>().missionHint_pnl.activeSelf);
        Assert.Equal(4, game.levelNo);
        Assert.Equal(tower.playerPosition[0].position, Car.transform.position);
        Assert.True(tower.subMission[0].transform.GetChild(1).gameObject.activeSelf);
        Assert.Equal("0/3", game.totalNoOfCollectThings_txt.text);
        Assert.True(game.OnPlay_pnl.activeSelf);
        // 1.75 s is 14 frames and the fade is still showing. Two more frames make 2 s, and it is
        // gone.
        Level.Run(1.75f);
        Assert.True(game.fadeInOut_pnl.activeSelf);
        Level.Run(0.25f);
        Assert.False(game.fadeInOut_pnl.activeSelf);
    }

    [Fact]
    public void AnUnknownMissionNameKeepsTheEarlierChoice()
    {
        game.SelectMission("HighTower");
        Choose("Nowhere");
        Assert.Equal(4, game.levelNo);
    }

    [Fact]
    public void TheTimerCountsDownAsMinutesAndSecondsAndFailsAtZero()
    {
        // One frame takes 125.75 to 125.625, shown as 02:05. Run(125.5) is 1004 frames, leaving
        // 0.125 s, so nothing has failed yet. Two more frames take the timer below zero.
        game.mission[0].myTimer[0] = 125.75f;
        Choose("CheckPoint");
        Engine.Frame(Level.FrameLength);
        Assert.Equal("02:05", game.timerTxt.text);
        Level.Run(125.5f);
        Assert.False(game.LvlFail_pnl.activeSelf);
        Level.Run(0.25f);
        Assert.True(game.LvlFail_pnl.activeSelf);
        Assert.False(game.OnPlay_pnl.activeSelf);
        Assert.Equal(RigidbodyConstraints.FreezeAll, Car.GetComponent<Rigidbody>().constraints);
        Assert.False(game.pause_btn.activeSelf);
        Assert.False(game.RCC_Canvas.activeSelf);
    }

    [Fact]
    public void CollectingEveryPointCompletesTheLevelAndAddsTheReward()
    {
        PlayerPrefs.SetInt("Score", 100);
        Choose("CheckPoint");
        game.PointsCollection();
        game.PointsCollection();
        // The two frames take the timer from 60 to 59.75 before the third collection completes the
        // level, and the reward shown is the one for that time.
        Engine.Frame(Level.FrameLength);
        Assert.Equal("2/3", game.totalNoOfCollectThings_txt.text);
        Assert.False(game.lvlUp_Pnl.activeSelf);
        game.PointsCollection();
        Engine.Frame(Level.FrameLength);
        Assert.True(game.lvlUp_Pnl.activeSelf);
        Assert.Equal(RigidbodyConstraints.FreezeAll, Car.GetComponent<Rigidbody>().constraints);
        Assert.Equal("2299", game.rewardTxt.text);
        Assert.Equal(2399, PlayerPrefs.GetInt("Score"));
        Assert.Equal("2399", game.totalScore_txt.text);
    }

    [Theory]
    [InlineData(20, 2100)]
    [InlineData(15, 1530)]
    [InlineData(5, 1005)]
    [InlineData(10, 0)]
    public void TheRewardFollowsTheBandOfTheTimeLeft(float timeLeft, int reward)
    {
        Choose("CheckPoint");
        // CollectAll's frame takes one FrameLength off the timer, so GamePlay sees exactly
        // timeLeft. For example, 20.125 becomes 20. The score starts at 0, so it equals the
        // reward.
        game.mission[0].myTimer[0] = timeLeft + Level.FrameLength;
        CollectAll();
        Assert.True(game.lvlUp_Pnl.activeSelf);
        Assert.Equal(reward, PlayerPrefs.GetInt("Score"));
    }

    [Fact]
    public void AMoneyBagAddsItsMoneyToTheTotal()
    {
        PlayerPrefs.SetInt("Score", 100);
        // The money is added and shown at once, without any frame.
        game.MoneyBagCollection(500);
        Assert.Equal(600, PlayerPrefs.GetInt("Score"));
        Assert.Equal("600", game.totalScore_txt.text);
    }

    [Fact]
    public void PauseHoldsTheCountdownAndTheFadeUntilResumed()
    {
        Choose("CheckPoint");
        game.PauseUnPause();
        Assert.True(game.Pause_pnl.activeSelf);
        Assert.False(game.pause_btn.activeSelf);
        Assert.False(game.RCC_Canvas.activeSelf);
        Assert.False(EngineRuns);
        // The test expects the timer to hold at 60 over these 40 paused frames. The fade's wait
        // also makes no progress, since each frame's deltaTime is the frame length times
        // Time.timeScale.
        Level.Run(5);
        Assert.Equal(60, game.mission[0].myTimer[0]);
        Assert.True(game.fadeInOut_pnl.activeSelf);
        game.PauseUnPause();
        Assert.False(game.Pause_pnl.activeSelf);
        Assert.True(game.pause_btn.activeSelf);
        Assert.True(game.RCC_Canvas.activeSelf);
        Assert.True(EngineRuns);
        // The 16 frames after resuming take the timer from 60 to 58, and the rest of the fade's
        // wait runs out.
        Level.Run(2);
        Assert.Equal(58, game.mission[0].myTimer[0]);
        Assert.False(game.fadeInOut_pnl.activeSelf);
    }

    [Fact]
    public void SoundTogglesTheVolumeAndItsSpriteAndStopsEverySource()
    {
        Image volume = game.volumeBtn.GetComponent<Image>();
        game.triggerAudio();
        Assert.Equal(0, AudioListener.volume);
        Assert.Same(game.volImg[0], volume.sprite);
        game.triggerAudio();
        Assert.Equal(1, AudioListener.volume);
        Assert.Same(game.volImg[1], volume.sprite);
        game.Play();
        game.StopAllAudio();
        Assert.False(game.GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void RestartRefillsTheTimerAndPlaysTheSubMissionAgain()
    {
        Choose("CheckPoint");
        game.PauseUnPause();
        game.Restart();
        Assert.True(EngineRuns);
        // 488 frames exhaust the 60 s timer, which fails the sub-mission before the second
        // Restart. The count of 3 ads is one from start-up plus one for each Restart.
        Level.Run(61);
        game.Restart();
        Assert.Equal(3, game.AdsObj.adsAsked);
        Assert.Equal(60, game.mission[0].myTimer[0]);
        Assert.False(game.LvlFail_pnl.activeSelf);
        Assert.True(game.OnPlay_pnl.activeSelf);
        Level.Run(1);
        Assert.Equal(59, game.mission[0].myTimer[0]);
    }

    [Fact]
    public void NextGoesOnToTheFollowingSubMissionAndBackToTheFirstAfterTheThird()
    {
        // MoneyBag's first sub-mission has 3 collectibles and its second has 4, hence 0/4. The
        // count of 2 ads is one from start-up plus one from Next.
        Choose("MoneyBag");
        GamePlay.Missions bags = game.mission[1];
        CollectAll();
        game.Next();
        Assert.Equal(2, game.AdsObj.adsAsked);
        Assert.Equal(1, bags.currentSubMission);
        Assert.False(bags.subMission[0].activeSelf);
        Assert.True(bags.subMission[1].activeSelf);
        Assert.Equal("0/4", game.totalNoOfCollectThings_txt.text);
        Assert.False(game.lvlUp_Pnl.activeSelf);
        // The mission jumps straight to its third sub-mission, so the next Next must wrap around
        // to the first one.
        bags.currentSubMission = 2;
        game.Next();
        Assert.Equal(0, bags.currentSubMission);
        Assert.Equal(bags.playerPosition[0].position, Car.transform.position);
    }

    [Fact]
    public void NextAfterAnyOtherMissionGoesBackToTheHub()
    {
        Choose("AntenaTower");
        CollectAll();
        game.Next();
        Assert.Equal(game.playerMainMissionPosition.position, Car.transform.position);
        Assert.False(game.mission[5].mainMission.activeSelf);
    }

    [Fact]
    public void BackToTheHubStopsTheTimerAndHidesTheMission()
    {
        Choose("OverTheBridge");
        game.RestartMainMission();
        Assert.Equal(game.playerMainMissionPosition.position, Car.transform.position);
        Assert.True(game.startingMission.activeSelf);
        Assert.False(game.mission[4].mainMission.activeSelf);
        Assert.False(game.OnPlay_pnl.activeSelf);
        // Back at the hub nothing counts the timer down, so 40 frames leave it at 60.
        Level.Run(5);
        Assert.Equal(60, game.mission[4].myTimer[0]);
    }

    [Fact]
    public void MenuButtonsLoadTheMainMenuQuitAndOpenTheStorePages()
    {
        // The stub Application only records the address, so these checks look only at its path.
        game.rateUrl();
        Assert.Contains("details?id=", Application.urlOpened);
        game.moregames();
        Assert.Contains("developer?id=", Application.urlOpened);
        game.QuitGame();
        Assert.True(Application.quitAsked);
        game.MainMenu();
        Assert.Equal("MainMenu", SceneManager.loadedScene);
    }
}
