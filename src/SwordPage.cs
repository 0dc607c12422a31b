/*
 * Drives a sword-selection page that cycles through parallel per-sword lists (objects, prefabs,
 * sprites, colors, names, addition texts, unlock heights), all read at the same index. inUseIndex
 * is the sword being browsed, while swordIndex follows it only onto swords whose unlockHeight is
 * at or below the recorded height, so it holds the last unlocked choice. Each turn re-targets
 * curSword and starts overlapping coroutines that retract and regrow the property bars, refill the
 * sword sprite, slide the name and fade the addition text, with the show steps delayed past the
 * hide steps. Hiding the page writes swordIndex to player data and saves it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SwordPage : MonoBehaviour
{
    public PlayerControl PC;

    /// <summary>
    /// Set in Start from swordObject.Count and used as the wrap count in ChangeInUseIndex; the
    /// other per-sword lists and unlockHeight need at least this many entries.
    /// </summary>
    private int swordNum;
    public List<GameObject> swordObject;
    public List<Sword> swordPrefab;
    public List<Sprite> swordSprite;
    public List<Color> swordSpriteColor;
    public List<string> swordName;
    public List<string> swordAddition;

    private Sword curSword;
    /// <summary>
    /// Browsed index, which may point at a locked sword, unlike swordIndex, which is what gets
    /// equipped and saved.
    /// </summary>
    private int inUseIndex;
    /// <summary>
    /// Height record read in InitSwordEquip; a sword is selectable when its unlockHeight is at most
    /// this value.
    /// </summary>
    private int curHeight;
    private int swordIndex;

    [Header("Sword Main")]
    public Image SwordMain;
    public Image SwordShadow, SwordHighlight;
    public Text SwordNameText;
    public Transform SwordNameTrans;
    /// <summary>
    /// Resting position captured in Start; TurnSwordNameAnim snaps the name back here after each
    /// slide.
    /// </summary>
    private Vector3 swordNamePos;
    public Text SwordAdditionText;
    public Image SwordAdditionSign;
    public Color SwordAdditionSign_initColor;

    [Header("Lock")]
    public int[] unlockHeight;
    public Text LockText;
    public GameObject Lock;
    public Image L0, L1;

    [Header("Simple Property")]
    public Transform SimplePropertyTrans;
    public RectTransform DecorationP, CutExcludeP, CutForceP, CutLossP;
    /// <summary>
    /// Min (x) and max (y) of each stat, mapped onto bar heights from 60 to 180 in
    /// ShowPropertyAnim; x and y must differ, or the float division there yields infinity or NaN.
    /// </summary>
    public Vector2 cutExcludeRange, cutForceRange, cutLossRange;
    private float cutExcludeValue, cutForceValue, cutLossValue;
    /// <summary>
    /// Target sizes from the last ShowPropertyAnim; HidePropertyAnim shrinks the bars from these,
    /// so they still hold the old sword's values while it runs.
    /// </summary>
    private float cutExcludeHeight, cutForceHeight, cutLossHeight, decorationSize;
    
    [Header("Simple Property Detail")]
    public Transform cutExcludeTextTrans;
    public Transform cutForceTextTrans, cutLossTextTrans;

    /// <summary>
    /// Guards ShowSwordPage and HideSwordPage against repeated calls; ClosePageAnim checks it again
    /// before deactivating.
    /// </summary>
    bool inDisplay = false;


    /// <summary>
    /// Loads the saved sword choice and height record and equips that sword, with both indices
    /// starting at the saved choice.
    /// </summary>
    public void InitSwordEquip()
    {
        inUseIndex = DataManager.DM.PD.SwordIndex;
        swordIndex = inUseIndex;
        curSword = swordPrefab[inUseIndex];
        curHeight = DataManager.DM.PD.HeightRecord;
        AddSword();
    }
    void Start()
    {
        swordNum = swordObject.Count;
        swordNamePos = SwordNameTrans.position;
    }
    /// <summary>
    /// True while the property labels are hidden and the dials spin; ShowPropertyText clears it to
    /// freeze rotation while the labels are placed, and HidePropertyText acts only when it is
    /// false.
    /// </summary>
    bool keepRotate = true;
    void Update()
    {
        if (keepRotate)
        {
            // The dial and the decoration turn in opposite directions, at 5 and 9 degrees per
            // second.
            SimplePropertyTrans.Rotate(0, 0, -Time.deltaTime * 5);
            DecorationP.Rotate(0, 0, Time.deltaTime * 9);
        }
    }

    public void ShowSwordPage()
    {
        if (inDisplay) return;
        inDisplay = true;
        // Reopens on inUseIndex, which InitSwordEquip or the last HideSwordPage set to the
        // equipped sword.
        curSword = swordPrefab[inUseIndex];
        gameObject.SetActive(true);
        AddSword();
        ShowProperty();
        StartCoroutine(ShowSwordAdditionAnim());
        StartCoroutine(ShowSwordMainAnim());
        StartCoroutine(ShowSwordNameAnim());
        // Zeroes the label scales and sets keepRotate back to true without animation, so
        // ShowPropertyText can run again on this visit.
        HidePropertyTextImmdiately();
    }
    public void HideSwordPage()
    {
        if (inDisplay == false) return;
        inDisplay = false;
        StartCoroutine(HidePropertyAnim());
        StartCoroutine(HideSwordAdditionAnim());
        StartCoroutine(HideSwordMainAnim());
        StartCoroutine(HideSwordNameAnim());
        StartCoroutine(ClosePageAnim());
        HideLockSign();
        // Leaving while on a locked sword falls back to swordIndex, the last unlocked one browsed,
        // and that is what gets saved.
        inUseIndex = swordIndex;
        DataManager.DM.PD.SwordIndex = swordIndex;
        DataManager.DM.SavaPlayerData();
    }
    /// <summary>
    /// Steps one sword forward with wraparound; the property, sprite and name changes all read
    /// inUseIndex or curSword, so both are updated before those steps start.
    /// </summary>
    public void TurnRight()
    {
        ChangeInUseIndex(1);
        curSword = swordPrefab[inUseIndex];

        ExchangeSwordProperty();
        ExchangeSwordMain();
        ExchangeSwordName(1);
        HidePropertyText();
        HideLockSign();
        // Unlocked: it becomes the equip choice. Locked: swordIndex keeps its earlier value and
        // the lock showing the required height fades in.
        if (unlockHeight[inUseIndex] <= curHeight) swordIndex = inUseIndex;
        else StartCoroutine(ShowLock());

        AddSword();
        StartCoroutine(ShowSwordAdditionAnim());
    }
    public void TurnLeft()
    {
        ChangeInUseIndex(-1);
        curSword = swordPrefab[inUseIndex];

        ExchangeSwordProperty();
        ExchangeSwordMain();
        ExchangeSwordName(-1);
        HidePropertyText();
        HideLockSign();
        // Same unlock rule as in TurnRight.
        if (unlockHeight[inUseIndex] <= curHeight) swordIndex = inUseIndex;
        else StartCoroutine(ShowLock());

        AddSword();
        StartCoroutine(ShowSwordAdditionAnim());
    }
    IEnumerator ClosePageAnim()
    {
        yield return new WaitForSeconds(0.4f);
        // 0.4 s outlasts the longest hide animation (0.3 s); the check keeps the page active if
        // ShowSwordPage ran again during the wait.
        if (!inDisplay) gameObject.SetActive(false);
    }
    /// <summary>
    /// Deactivates every sword object except the one at inUseIndex, then activates and equips the
    /// one at swordIndex; when the two indices match, only that object stays active.
    /// </summary>
    void AddSword()
    {
        for (int i = 0; i < swordObject.Count; i++)
        {
            if (i != inUseIndex) swordObject[i].SetActive(false);
        }
        swordObject[swordIndex].SetActive(true);
        swordObject[swordIndex].GetComponent<Sword>().Equip();
    }
    public void HideLockSign()
    {
        Lock.SetActive(false);
    }
    IEnumerator ShowLock()
    {
        // Lock images start transparent and fade in over 0.4 s while the lock drifts up 30 units
        // per second (about 12 units), then it snaps back to its start position.
        L0.color = Vector4.zero;L1.color = Vector4.zero;
        Lock.SetActive(true);
        LockText.text = unlockHeight[inUseIndex].ToString();

        Vector3 pos = Lock.transform.position;

        float t = 0, duration = 0.4f;
        float r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;

            L0.color = Vector4.one * r;L1.color = Vector4.one * r;
            Lock.transform.position += Vector3.up * Time.deltaTime * 30;
        }

        Lock.transform.position = pos;
    }
    void ExchangeSwordName(int dir)
    {
        StartCoroutine(TurnSwordNameAnim(dir));
    }
    IEnumerator TurnSwordNameAnim(int dir)
    {
        float t = 0, duration = 0.3f;

        while (t < duration)
        {
            t += Time.deltaTime;
            yield return null;

            // dir 1 slides the name left and -1 right at 200 units per second; after about 0.3 s
            // (roughly 60 units) it snaps back and the new name is written, so the text changes
            // only at the end.
            SwordNameTrans.position -= dir * new Vector3(200 * Time.deltaTime, 0, 0);
        }

        SwordNameTrans.position = swordNamePos;
        SwordNameText.text = swordName[inUseIndex];
    }
    IEnumerator ShowSwordNameAnim()
    {
        SwordNameText.text = swordName[inUseIndex];

        float t = 0, duration = 0.4f;
        float r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;

            SwordNameText.color = Vector4.one * r;
        }
    }
    IEnumerator HideSwordNameAnim()
    {
        float t = 0, duration = 0.3f;
        float r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = 1 - t / duration;
            yield return null;
            
            SwordNameText.color = Vector4.one * r;
        }
    }

    void ExchangeSwordMain()
    {
        StartCoroutine(HideSwordMainAnim());
        StartCoroutine(ShowSwordMainAnim());
    }
    IEnumerator ShowSwordMainAnim()
    {
        // Waits 0.3 s so the 0.1 s HideSwordMainAnim started alongside it in ExchangeSwordMain
        // finishes before the new sprite is set.
        yield return new WaitForSeconds(0.3f);

        Color c = swordSpriteColor[inUseIndex];
        SwordMain.color = c;
        SwordMain.sprite = swordSprite[inUseIndex];
        // The shadow uses the same tint at alpha 75/255, about 0.29.
        c.a = 75f / 255f;
        SwordShadow.color = c;
        SwordShadow.sprite = swordSprite[inUseIndex];

        float t = 0, duration = 0.3f;
        float r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;

            SwordMain.fillAmount = r;
        }

        t = 0;
        duration = 0.2f;
        r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;

            SwordShadow.fillAmount = r;
            // The highlight lags by half: at r 0.5 its fill is 0 and at r 0.8 it is 0.3; Image
            // clamps fillAmount to 0..1, and it is set to 1 after the loop because r - 0.5 does
            // not reach 1.
            SwordHighlight.fillAmount = r - 0.5f;
        }

        SwordHighlight.fillAmount = 1f;
    }
    IEnumerator HideSwordMainAnim()
    {
        float t = 0, duration = 0.1f;
        float r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = 1 - t / duration;
            yield return null;
            
            SwordMain.fillAmount = r;
            SwordShadow.fillAmount = r;
            // The highlight starts at half fill (0.5) and shrinks at half the rate of the other
            // two.
            SwordHighlight.fillAmount = r / 2f;
        }
    }

    IEnumerator ShowSwordAdditionAnim()
    {
        string s = swordAddition[inUseIndex];

        // The literal "NULL" marks a sword with no addition text, so the current text is faded out
        // instead.
        if (s.Equals("NULL"))
        {
            StartCoroutine(HideSwordAdditionAnim());
            yield break;
        }

        SwordAdditionText.text = s;

        float t = 0, duration = 0.3f;

        float r = 0;
        while(t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;

            SwordAdditionText.color = Vector4.one * r;
            // Scales every channel of the configured sign color by r, alpha included, so the sign
            // fades in toward that color.
            SwordAdditionSign.color = SwordAdditionSign_initColor * r;
        }
    }
    IEnumerator HideSwordAdditionAnim()
    {
        float t = 0, duration = 0.3f;

        float r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = 1 - t / duration;
            yield return null;

            // Skips the fade when the sign is already nearly transparent (alpha below 0.1), for
            // example when moving between two swords without additions; both are zeroed after the
            // loop anyway.
            if (SwordAdditionSign.color.a >= 0.1f)
            {
                SwordAdditionText.color = Vector4.one * r;
                SwordAdditionSign.color = SwordAdditionSign_initColor * r;
            }
        }

        SwordAdditionText.color = Vector4.zero;
        SwordAdditionSign.color = Vector4.zero;
    }

    /// <summary>
    /// HidePropertyAnim shrinks the bars from the old heights over 0.2 s, and ShowPropertyAnim
    /// waits 0.3 s before overwriting those heights, so the two do not write the bars at the same
    /// time.
    /// </summary>
    void ExchangeSwordProperty()
    {
        StartCoroutine(HidePropertyAnim());
        ShowProperty();
    }
    void ShowProperty()
    {
        // Only the stat values are stored here; the new heights are computed later inside
        // ShowPropertyAnim.
        cutExcludeValue = curSword.cutExcludeDistance;
        cutForceValue = curSword.cutMinSpeed;
        cutLossValue = curSword.cutLossVelocity;

        StartCoroutine(ShowPropertyAnim());
    }
    /// <summary>
    /// Shared by the show and hide animations: width 40 stays fixed and only y is rewritten for
    /// each bar.
    /// </summary>
    Vector2 pSize = new Vector2(40, 60);
    IEnumerator ShowPropertyAnim()
    {
        yield return new WaitForSeconds(0.3f);

        // Bars reset to 60 by 60, the lowest height, before growing.
        DecorationP.sizeDelta = Vector2.one * 60;
        CutExcludeP.sizeDelta = Vector2.one * 60;
        CutForceP.sizeDelta = Vector2.one * 60;
        CutLossP.sizeDelta = Vector2.one * 60;

        yield return null;

        // Maps each value onto 60..180. Distance grows with its value: range (1, 5) and value 3
        // give 60 + 120 * 2/4 = 120. Force and loss are inverted, so a smaller value gives a
        // taller bar: range (1, 5) and value 2 give 60 + 120 * 3/4 = 150. Values outside the range
        // go past these limits.
        cutExcludeHeight = 60 + 120 * (cutExcludeValue - cutExcludeRange.x) / (cutExcludeRange.y - cutExcludeRange.x);
        cutForceHeight = 60 + 120 * (cutForceRange.y - cutForceValue) / (cutForceRange.y - cutForceRange.x);
        cutLossHeight = 60 + 120 * (cutLossRange.y - cutLossValue) / (cutLossRange.y - cutLossRange.x);
        // The mean of the three heights; for example 120, 150 and 90 give 120.
        decorationSize = (cutExcludeHeight + cutForceHeight + cutLossHeight) / 3;

        float t = 0, duration = 0.6f;
        float r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;

            // Mathf.Lerp clamps r, so when t overshoots duration on the last frame the bars land
            // exactly on their targets.
            pSize.y = Mathf.Lerp(60, cutExcludeHeight, r);
            CutExcludeP.sizeDelta = pSize;
            pSize.y = Mathf.Lerp(60, cutForceHeight, r);
            CutForceP.sizeDelta = pSize;
            pSize.y = Mathf.Lerp(60, cutLossHeight, r);
            CutLossP.sizeDelta = pSize;
            DecorationP.sizeDelta = Vector2.one * Mathf.Lerp(60, decorationSize, r);

        }
    }

    IEnumerator HidePropertyAnim()
    {
        float t = 0, duration = 0.2f;
        float r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            // Runs the same lerp backwards from the stored heights; r ends at or below 0, which
            // Lerp clamps, so the bars finish at 60.
            r = 1 - t / duration;
            yield return null;

            pSize.y = Mathf.Lerp(60, cutExcludeHeight, r);
            CutExcludeP.sizeDelta = pSize;
            pSize.y = Mathf.Lerp(60, cutForceHeight, r);
            CutForceP.sizeDelta = pSize;
            pSize.y = Mathf.Lerp(60, cutLossHeight, r);
            CutLossP.sizeDelta = pSize;
            DecorationP.sizeDelta = Vector2.one * Mathf.Lerp(60, decorationSize, r);
        }
    }
    public void ShowPropertyText()
    {
        // Returns while labels are already shown, so repeated calls before HidePropertyText do
        // nothing.
        if (!keepRotate) return;
        keepRotate = false;

        // Each label is placed 1.25 times its bar height along that bar's up direction, measured
        // from CutExcludeP's position.
        Vector3 ofs = CutExcludeP.up * cutExcludeHeight * 1.25f;
        cutExcludeTextTrans.position = CutExcludeP.position + ofs;
        ofs = CutForceP.up * cutForceHeight * 1.25f;
        cutForceTextTrans.position = CutExcludeP.position + ofs;
        ofs = CutLossP.up * cutLossHeight * 1.25f;
        cutLossTextTrans.position = CutExcludeP.position + ofs;

        StartCoroutine(ShowPropertyTextAnim());
    }
    void HidePropertyText()
    {
        // Acts only after ShowPropertyText; it restores rotation and then shrinks the labels over
        // 0.4 s.
        if (!keepRotate) keepRotate = true;
        else return;
        StartCoroutine(HidePropertyTextAnim());
    }
    IEnumerator ShowPropertyTextAnim()
    {
        cutExcludeTextTrans.gameObject.SetActive(true);
        cutForceTextTrans.gameObject.SetActive(true);
        cutLossTextTrans.gameObject.SetActive(true);

        float t = 0, duration = 0.4f;
        float r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;

            Vector3 scale = Vector3.one * r;
            cutExcludeTextTrans.localScale = scale;
            cutForceTextTrans.localScale = scale;
            cutLossTextTrans.localScale = scale;
        }
    }
    IEnumerator HidePropertyTextAnim()
    {
        float t = 0, duration = 0.4f;
        float r = 0;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = 1 - t / duration;
            yield return null;

            Vector3 scale = Vector3.one * r;
            cutExcludeTextTrans.localScale = scale;
            cutForceTextTrans.localScale = scale;
            cutLossTextTrans.localScale = scale;
        }
        // Labels are deactivated only after they have shrunk to zero.
        cutExcludeTextTrans.gameObject.SetActive(false);
        cutForceTextTrans.gameObject.SetActive(false);
        cutLossTextTrans.gameObject.SetActive(false);
    }
    void HidePropertyTextImmdiately()
    {
        keepRotate = true;
        cutExcludeTextTrans.localScale = Vector3.zero;
        cutForceTextTrans.localScale = Vector3.zero;
        cutLossTextTrans.localScale = Vector3.zero;
    }
    void ChangeInUseIndex(int step)
    {
        // Wraps by one lap: with swordNum 4, index 3 + 1 gives 0 and 0 - 1 gives 3. Callers pass
        // only 1 or -1; a step larger than swordNum would leave the index out of range.
        inUseIndex += step;
        if (inUseIndex >= swordNum) inUseIndex -= swordNum;
        if (inUseIndex < 0) inUseIndex += swordNum;
    }

}
