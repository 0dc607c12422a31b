/*
 * Holds the scene-wide game state: a static GM reference, the player's height and a difficulty
 * value from 0 to 100. At a fixed interval Update lowers difficulty while the player is below
 * height 150 and raises it above 300, passing difficulty / 100 to gameKiller as its speed ratio.
 * It also shows the game-over page and reloads scene 0 behind a black fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    public static GameManager GM;
    public Transform PlayerTrans;
    public Rigidbody PlayerRigid;
    public static float playerHeight;

    public static int GameDifficulty = 2;
    public float GameDifficultyDecreaseSpeed;

    public GameKiller gameKiller;
    public GameObject GameControl;

    private const int targetDieLine = 150;
    private const int finalDieLine = 300;

    private float t;

    public GameObject GameOverPage;

    public Image Curtain;

    private void Awake()
    {
        GM = this;
        // The static values survive scene reloads, so each load resets them here.
        GameDifficulty = 5;
        UnderWorldPage.GameStart = false;
        Rope.ropeState = RopeState.inBag;
    }

    private void Update()
    {
        playerHeight = PlayerTrans.position.y;
        t += Time.deltaTime;
        // Example: difficulty 5 with the player at height 120 becomes 4, giving a speed ratio of
        // 0.04; between 150 and 300 nothing changes. Changes made through AddGameDifficulty reach
        // gameKiller only on a tick outside that band.
        if (t > GameDifficultyDecreaseSpeed)
        {
            t = 0f;
            if (playerHeight < targetDieLine)
            {
                GameDifficulty--;
                GameDifficulty = Mathf.Clamp(GameDifficulty, 0, 100);
                gameKiller.AddSpeedRatio(GameDifficulty / 100f);
            }
            else if (playerHeight > finalDieLine)
            {
                GameDifficulty++;
                GameDifficulty = Mathf.Clamp(GameDifficulty, 0, 100);
                gameKiller.AddSpeedRatio(GameDifficulty / 100f);
            }
        }
    }

    public static void AddGameDifficulty(int a = 1)
    {
        GameDifficulty = Mathf.Clamp(GameDifficulty + a, 0, 100);
    }

    public static void AddGameDifficulty(float r)
    {
        // Adds a fraction of the current value, truncated toward zero: at 25 with r -0.1 the
        // change is -2, giving 23, while below 10 the change is 0.
        GameDifficulty = Mathf.Clamp(GameDifficulty + (int)(GameDifficulty * r), 0, 100);
    }

    public void ShowGameOverPage()
    {
        GameOverPage.SetActive(true);
        // Clearing GameStart halts GameKiller, and making the player kinematic freezes it in
        // place.
        GameControl.SetActive(false);
        UnderWorldPage.GameStart = false;
        PlayerRigid.isKinematic = true;
    }

    public void ReLoadWorld()
    {
        StartCoroutine(ShowCurtain());
    }

    Color c = Color.black;
    IEnumerator ShowCurtain()
    {
        Curtain.gameObject.SetActive(true);
        StartCoroutine(AsyncLoading());
        float t = 0f;
        float duration = 1f;
        float r = 0f;
        while (duration > t)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            c.a = r;
            Curtain.color = c;
        }
        async.allowSceneActivation = true;
    }

    AsyncOperation async;
    IEnumerator AsyncLoading()
    {
        async = SceneManager.LoadSceneAsync(0);
        async.allowSceneActivation = false;
        yield return async;
    }
}
