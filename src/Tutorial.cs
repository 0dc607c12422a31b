/*
 * Runs the opening tutorial as a chain of coroutines, each started by the one before. Two clicks
 * play the intro animations, then the player is released to physics with a rope, and later steps
 * wait on scene state before swapping cameras. tIndex is advanced at each step and picks the
 * Animator state name to play from animName, so the array order must match the steps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour
{
    public Animator TutorialAnim;
    private string[] animName = new string[] { "ShowScene", "ShowSceneStart", "StretchTutorial", "DragBackTutorial", "beforeDrag" };
    int tIndex;
    public Transform PlayerTrans;
    public Rigidbody PlayerRigid;
    public PlayerControl PC;
    public GameObject normalRope;
    public GameObject GameControl;
    public Transform rightWall;
    public Transform leftWall;

    public CameraFollow CF;
    public GameObject oldCamera;
    public GameObject newCamera;

    public GameObject RopePage;
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(FirstTouch());
    }

    IEnumerator FirstTouch()
    {
        tIndex = 0;
        float t = 0;
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
                break;
            yield return null;
            t += Time.deltaTime;
            // After five seconds without a click the ClickText hint shows; it is hidden once the
            // click comes.
            if (t > 5.0f)
            {
                ClickText.SetActive(true);
            }
        }
        ClickText.SetActive(false);
        TutorialAnim.Play(Animator.StringToHash(animName[tIndex]));
        StartCoroutine(SecondTouch());
    }

    IEnumerator SecondTouch()
    {
        // Presses during this one-second wait are ignored.
        yield return new WaitForSeconds(1.0f);
        tIndex = 1;
        while (true)
        {
            if (Input.GetMouseButtonDown(0))
                break;
            yield return null;
        }
        TutorialAnim.Play(Animator.StringToHash(animName[tIndex]));
        StartCoroutine(StretchTutorial());
        //游戏开始
    }

    public Text ShootText;
    public Text DragText;
    public Text CutText;
    public GameObject ClickText;
    IEnumerator StretchTutorial()
    {
        yield return new WaitForSeconds(8.0f);
        // Detaching the player from its parent and clearing isKinematic hand it over to physics.
        PlayerTrans.parent = null;
        PlayerRigid.isKinematic = false;
        PC.EquipRope(normalRope);

        GameControl.SetActive(true);
        RopePage.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        tIndex = 2;
        TutorialAnim.Play(Animator.StringToHash(animName[tIndex]));
        StartCoroutine(ShowText(ShootText));
        // Waits until any object is parented under rightWall.
        while (rightWall.childCount == 0)
        { 
            yield return null;
        }
        StartCoroutine(DragTutorial());
    }



    //step2
    IEnumerator DragTutorial()
    {
        tIndex = 3;
        TutorialAnim.Play(Animator.StringToHash(animName[tIndex]));
        StartCoroutine(ShowText(DragText));
        // Waits for an upward velocity of at least 0.1.
        while (PlayerRigid.velocity.y < 0.1f)
            yield return null;
        newCamera.SetActive(true);
        oldCamera.SetActive(false);
        CF.enabled = true;
        yield return new WaitForSeconds(1.0f);
        tIndex = 4;
        TutorialAnim.Play(Animator.StringToHash(animName[tIndex]));
        while (PlayerTrans.position.y < 1.0f)
        {
            yield return null;
            // Holds DragText fully opaque each frame while the player is below y = 1, then clears
            // it.
            DragText.color = new Color(DragText.color.r,DragText.color.g,DragText.color.b,1f);
        }
        DragText.color = Color.clear;

    }


    /// <summary>
    /// After one second, fades the text's alpha in over 0.5 s, holds it for one second, then fades
    /// it out over 0.5 s; each fade takes about 30 steps at 60 frames per second.
    /// </summary>
    IEnumerator ShowText(Text text)
    {
        yield return new WaitForSeconds(1.0f);
        Color color = text.color;
        float t = 0, duration = 0.5f;
        float r;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            color.a = r;
            text.color = color;
        }
        yield return new WaitForSeconds(1.0f);
        t = 0;
        r = 1.0f;
        while(t < duration)
        {
            t += Time.deltaTime;
            r = 1.0f - t / duration;
            yield return null;
            color.a = r;
            text.color = color;
        }
        
        // The last fade-out step can push alpha below zero, so it is pinned to 0.
        color.a = 0;
        text.color = color;
    }
}
