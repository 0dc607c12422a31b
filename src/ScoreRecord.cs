/*
 * Shows two scores on UI text: the highest player height reached, offset by -20, and a kill score
 * raised through AddScore, which also flashes the added amount.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreRecord : MonoBehaviour
{
    public static ScoreRecord instance;
    private int height_inRecord = -20;

    public Transform PlayerTrans;
    public Text addScoreText;
    Text scoreText;
    public Text killScoreText;
    Animator scoreAnim;
    private int score = 0;

    private void Awake()
    {
        instance = this;
        scoreText = GetComponent<Text>();
        scoreAnim = GetComponent<Animator>();
    }

    public void AddScore(int s)
    {
        score += s;
        addScoreText.text = s.ToString();
        scoreAnim.SetTrigger("Highlight");
    }

    private void Update()
    {
        // Example: local y 57.8 truncates to 57 and records 37; the value never decreases.
        height_inRecord = Mathf.Max(height_inRecord, (int)PlayerTrans.localPosition.y - 20);
        scoreText.text = height_inRecord.ToString();
        killScoreText.text = score.ToString();
    }

    public int GetHeightScore()
    {
        return height_inRecord;
    }
}
