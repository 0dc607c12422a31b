/*
 * Runs the scene's opening. Start hides the gameplay objects, sets up sword and rope equipment
 * through SwordPage and RopePage, sets the light to its underworld angle, plays an intro camera
 * descent and opens the tutorial if player data says it has not been played. StartGame then
 * shrinks the start button away, releases the player's Rigidbody with an upward force and, as the
 * player rises toward playHeight, turns the camera and light to their gameplay angles. Reaching
 * playHeight activates GameControl and Ground and sets the static GameStart flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UnderWorldPage : MonoBehaviour
{
    public GameObject GameControl;

    public SwordPage SP;
    public RopePage RP;
    public GameObject Ground;

    public GameObject StartBtnObj;
    public RectTransform StartBtn;
    public Image StartImg;
    public GameObject UnderWallCanvas;

    public Transform LightTrans;
    public Transform CameraTrans;
    public Vector3 cameraPosUW, cameraAngleUW, cameraAngleGP;
    public Vector3 lightAngleUW, lightAngleGP;
    public Transform PlayerTrans;
    public float playHeight;
    public Rigidbody PlayerRigid;

    private Vector2 startBtnSize;

    /// <summary>
    /// Set true only at the end of TranslateCameraLight and never reset here.
    /// </summary>
    public static bool GameStart;

    public GameObject TutorialPage;

    public Transform NameTrans;
    public SpriteRenderer NameSprite;
    public AnimationCurve downCurve;

    public float FlyForce;
    public CameraFollow CF;
    public GameObject Canvas_Game;

    // Start is called before the first frame update
    void Start()
    {
        GameControl.SetActive(false);
        Ground.SetActive(false);

        SP.InitSwordEquip();
        RP.InitRopeEquip();

        startBtnSize = StartBtn.sizeDelta;
        StartCoroutine(ShowUnderWorld());
        LightTrans.eulerAngles = lightAngleUW;
        if (!DataManager.DM.PD.HaveTutorial)
        {
            TutorialPage.SetActive(true);
        }
    }

    /// <summary>
    /// 展示UnderWorld
    /// </summary>
    IEnumerator ShowUnderWorld()
    {
        float t = 0, duration = 2f;
        float r = 0;
        // The camera offset is 2 units scaled by downCurve and the name's offset is 3 units scaled
        // by its complement: a curve value of 0.5 puts the camera 1 unit up and the name 1.5 units
        // up.
        CameraTrans.position = cameraPosUW + new Vector3(0, 2, 0);
        CameraTrans.eulerAngles = cameraAngleUW;

        Vector3 namePos = NameTrans.localPosition;

        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;

            float curveValue = downCurve.Evaluate(r);
            CameraTrans.position = cameraPosUW + new Vector3(0, 2 * curveValue, 0);
            NameTrans.localPosition = namePos + new Vector3(0, 3 * (1-curveValue), 0);
        }

        yield return null;

        CameraTrans.position = cameraPosUW;
        CameraTrans.eulerAngles = cameraAngleUW;

        StartBtnObj.SetActive(true);

        Color c = NameSprite.color;
        // The name fades out over half the descent time, 1 s.
        t = 0; duration /= 2f;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;

            c.a = 1 - r;
            NameSprite.color = c;
        }
        NameSprite.color = Color.clear;
    }

    bool startPressed;
    public void StartGame()
    {
        // Ignores repeat presses, so the launch runs only once.
        if (startPressed) return;
        startPressed = true;
        StartCoroutine(StartBtnAnim());
    }
    IEnumerator StartBtnAnim()
    {
        Vector3 size = startBtnSize;
        Color c = Vector4.one;

        bool Fly = false;

        float t = 0, duration = 0.3f;
        float r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;

            size.x = Mathf.Lerp(startBtnSize.x, 550, r);
            size.y = Mathf.Lerp(startBtnSize.y, 0, r);

            StartBtn.sizeDelta = size;
            StartBtn.localPosition -= new Vector3(0, Time.deltaTime * 2000f, 0);

            c.a = 1 - r;
            StartImg.color = c;

            // After about 0.18 s (r > 0.6) the rise starts once: forces on a kinematic body are
            // ignored, so isKinematic is cleared before AddForce, one frame apart.
            if(r > 0.6f & !Fly)
            {
                StartCoroutine(TranslateCameraLight());

                PlayerRigid.isKinematic = false;
                yield return null;
                PlayerRigid.AddForce(Vector3.up * FlyForce);

                Fly = true;
            }
            
        }

        UnderWallCanvas.SetActive(false);
    }

    IEnumerator TranslateCameraLight()
    {
        Canvas_Game.SetActive(true);
        CF.enabled = true;

        float r = 0;
        // r is the fraction of the climb: starting at y 0 with playHeight 10, y 4 gives 1 - 6/10 =
        // 0.4. If the player starts at or above playHeight, the loop is skipped and gameplay
        // starts at once.
        float totalHeight = playHeight - PlayerTrans.localPosition.y;
        while(PlayerTrans.localPosition.y < playHeight)
        {
            r = 1 - (playHeight - PlayerTrans.localPosition.y) / totalHeight;
            yield return null;

            CameraTrans.eulerAngles = Vector3.Lerp(cameraAngleUW, cameraAngleGP, r);

            LightTrans.eulerAngles = Vector3.Lerp(lightAngleUW, lightAngleGP, r);
            // Caps the rise at 10000 frames; running out exits before the gameplay objects are
            // enabled, so GameStart stays false.
            riseFramesLeft--;
            if (riseFramesLeft < 0) yield break;
        }

        CameraTrans.eulerAngles = cameraAngleGP;
        LightTrans.eulerAngles = lightAngleGP;

        GameControl.SetActive(true);
        Ground.SetActive(true);
        Debug.Log("GAME START");
        GameStart = true;

    }

    int riseFramesLeft = 10000;
}
