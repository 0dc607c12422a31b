/*
 * Saves the height score as the record when it beats the stored one, reading the old record first
 * so the slider can still show it, then runs three coroutines at once: a one-second count-up of
 * the score, a slider filling toward the score relative to the old record, and a three-second
 * camera tilt and rise once camera following is off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class GameOverPage : MonoBehaviour
{
    public Image Curtain;
    public Text HeightScoreText;
    public Slider HeightRecordSlider;
    public Image HeightRecordSliderFill;
    public Color normalColor;
    public Color recordColor;
    public RectTransform RecordTrans;
    public Text RecordText;
    private int heightScore;
    private int heightScore_inHistory;
    public Transform CameraTrans;

    void Start()
    {
        Curtain.color = Vector4.zero;

        heightScore = ScoreRecord.instance.GetHeightScore();

        // GET HISTORY RECORD
        heightScore_inHistory = DataManager.DM.PD.HeightRecord;
        if (heightScore > heightScore_inHistory)
        {
            // RENEW RECORD
            DataManager.DM.PD.HeightRecord = heightScore;
            DataManager.DM.SavaPlayerData();
        }

        StartCoroutine(NumTurnToScore());
        StartCoroutine(HeightRecordSliderTurnToScore());

        // 停止相机跟踪并且向上移动补偿
        CameraTrans.GetComponent<CameraFollow>().enabled = false;
        StartCoroutine(TranslateCamera());
    }

    IEnumerator TranslateCamera()
    {
        float t = 0f;
        float duration = 3f;
        float r = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            // Pitch moves from -5 to 5 degrees while the rise speed falls from 1 unit per second
            // to 0.
            CameraTrans.eulerAngles = new Vector3(10 * r - 5, 0, 0);
            CameraTrans.position += Vector3.up * Time.deltaTime * (1 - r);
        }
    }

    IEnumerator NumTurnToScore()
    {
        float t = 0f;
        float duration = 1f;
        float r = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            HeightScoreText.text = ((int)Mathf.Lerp(0, heightScore, r)).ToString();
        }
        HeightScoreText.text = heightScore.ToString();
    }

    IEnumerator HeightRecordSliderTurnToScore()
    {
        HeightRecordSliderFill.color = normalColor;
        float breakRatio = Mathf.Clamp((float)heightScore_inHistory / heightScore, 0, 1);
        // targetR is the score over the old record, e.g. 60 of 100 gives 0.6 and a 0.9-second
        // fill; a new record fixes it at 1.1.
        float targetR = (float)heightScore / heightScore_inHistory;
        if (heightScore_inHistory < heightScore)
        {
            targetR = 1.1f;
        }
        // Maps breakRatio 0..1 to x -350..350, e.g. record 80 and score 100 put the marker at 210.
        RecordTrans.anchoredPosition = new Vector2(-350f + 700f * breakRatio, -50f);
        RecordText.text = heightScore_inHistory.ToString();
        float t = 0f;
        float duration = 1.5f * targetR;
        float r = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            // On a new record, once the fill passes the old mark, the marker and label follow it
            // and the colour shifts toward recordColor.
            if (r > breakRatio & targetR > 1)
            {
                RecordTrans.anchoredPosition = new Vector2(-350f + 700f * r, -50f);
                HeightRecordSliderFill.color = Color.Lerp(normalColor, recordColor, r);
                RecordText.text = ((int)Mathf.Lerp(0, heightScore, r)).ToString();
                HeightRecordSlider.value = r;
            }
            HeightRecordSlider.value = Mathf.Lerp(0, targetR, r);
        }
    }
}
