/*
 * Drives a tutorial stage's hints: while CaseCubeTrans exists and still has children, Update shows
 * a speed-up hint, and once PC.playerVelocity passes 5.6 it opens airWall2 and shows a release
 * hint followed by the end hint. Each hint is a coroutine that fades a Text's alpha in, holds, and
 * fades it out. The inSpeedUp and inRelease flags keep Update from starting a second copy of a
 * coroutine that is still running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CaseCubeTutorial : MonoBehaviour
{
    public GameObject airWall2;

    public Text speedUpText;

    public Transform speedUpTrans;

    public Text releaseText;

    public Transform releaseTrans;

    public PlayerControl PC;

    public Transform CaseCubeTrans;

    private bool inSpeedUp;

    bool inRelease;

    public Text EndText;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        // Hints run only while the case cube exists and has children; a null reference or zero
        // children stops any new hint from starting.
        if (CaseCubeTrans != null)
        {
            if(CaseCubeTrans.childCount == 0)
            {
                return;
            }
        }
        else
        {
            return;
        }
        
        // ShowSpeedUpText clears the flag at its end, so this hint repeats about every 4 seconds
        // (0.5 s in, 3 s hold, 0.5 s out) for as long as the check above passes.
        if (!inSpeedUp)
        {
            StartCoroutine(ShowSpeedUpText());
            inSpeedUp = true;
        }

        
        if (PC.playerVelocity > 5.6f & !inRelease)
        {
            StartCoroutine(ShowReleaseText());
            inRelease = true;
        }
    }

    IEnumerator ShowSpeedUpText()
    {
        float t = 0f;
        float duration = 0.5f;
        Color c = speedUpText.color;
        float r = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            c.a = r;
            speedUpText.color = c;
        }
        yield return new WaitForSeconds(3f);
        t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = 1f - t / duration;
            yield return null;
            c.a = r;
            speedUpText.color = c;
        }
        c.a = 0f;
        speedUpText.color = c;
        inSpeedUp = false;
    }

    IEnumerator ShowReleaseText()
    {
        airWall2.SetActive(false);
        float t = 0f;
        float duration = 0.4f;
        Color c = releaseText.color;
        float r = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            c.a = r;
            releaseText.color = c;
        }
        yield return new WaitForSeconds(1f);
        t = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = 1f - t / duration;
            yield return null;
            c.a = r;
            releaseText.color = c;
        }
        c.a = 0f;
        releaseText.color = c;
        // Clearing the flag lets Update replay this sequence, and start another end-hint fade,
        // whenever the speed is above 5.6 again.
        inRelease = false;
        StartCoroutine(ShowEndTargetText());
    }

    IEnumerator ShowEndTargetText()
    {
        float t = 0f;
        float duration = 0.4f;
        Color c = EndText.color;
        while (t < duration)
        {
            t += Time.deltaTime;
            float r = t / duration;
            yield return null;
            c.a = r;
            EndText.color = c;
        }
    }
}
