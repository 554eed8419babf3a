// The host's part: saves the main menu's choices, loads the level, then runs its frames and presses
// its buttons from standard input, and prints what the screen would show.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

static class Program
{
    public static void Main(string[] args)
    {
        // Each argument is key=value, for example CarIndex=1, stored as an int pref before Build
        // so that GamePlay's start-up reads it. This loop is outside the try, so an argument
        // without '=' or with a value that is not an integer ends the program with an exception.
        foreach (string arg in args)
        {
            string[] pair = arg.Split('=');
            PlayerPrefs.SetInt(pair[0], int.Parse(pair[1]));
        }
        GamePlay game = Level.Build();
        Show(game);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // "wait 2" runs 16 frames. Any other line names a GamePlay method, and the words after
            // the name are converted to its parameter types, so "MoneyBagCollection 500" passes
            // the int 500. A word count that does not match the parameters throws, and the catch
            // below reports it.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            try
            {
                if (words[0] == "wait")
                {
                    Level.Run(float.Parse(words[1]));
                }
                else
                {
                    // DeclaredOnly keeps out inherited members such as StartCoroutine, so only
                    // GamePlay's own methods act as buttons.
                    MethodInfo method = typeof(GamePlay).GetMethod(words[0], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                    if (method == null)
                    {
                        Console.WriteLine("no button " + words[0]);
                        continue;
                    }
                    method.Invoke(game, words.Skip(1).Select((word, i) => Convert.ChangeType(word, method.GetParameters()[i].ParameterType)).ToArray());
                }
                Show(game);
            }
            catch (Exception e)
            {
                // Invoke wraps any exception thrown by the game method, so the inner exception
                // carries the game's own message.
                Console.WriteLine("cannot do '" + line + "': " + (e.InnerException ?? e).Message);
            }
        }
    }

    static void Show(GamePlay game)
    {
        GameObject car = game.PlayerCars[game.carIndex];
        AudioSource music = game.GetComponent<AudioSource>();
        // Only public GameObject fields of GamePlay that are active themselves are listed. Arrays
        // such as PlayerCars, and children such as sub-missions, are left out.
        Console.WriteLine("shown: " + string.Join(" ", typeof(GamePlay).GetFields().Select(f => f.GetValue(game)).OfType<GameObject>().Where(o => o.activeSelf).Select(o => o.name)));
        Console.WriteLine("timer " + game.timerTxt.text + ", collected " + game.totalNoOfCollectThings_txt.text + ", reward " + game.rewardTxt.text + ", total " + game.totalScore_txt.text);
        Console.WriteLine("volume " + game.volumeBtn.GetComponent<Image>().sprite.name + ", time scale " + Time.timeScale + ", music " + (music.isPlaying ? music.clip.name : "off") + ", minimap " + (game.miniMapCircle.GetComponentInChildren<Canvas>().enabled ? "on" : "off"));
        Console.WriteLine(car.name + " at " + car.transform.position + ", " + car.GetComponent<Rigidbody>().constraints + ", engine " + (car.GetComponent<RCC_CarControllerV3>().engineRunning ? "on" : "off") + ", behaviour " + RCC_Settings.Instance.behaviorType);
        Console.WriteLine("ads asked " + game.AdsObj.adsAsked + ", scene " + SceneManager.loadedScene + ", url " + Application.urlOpened + ", quit " + Application.quitAsked);
    }
}
