/*
 * Drives a rope-selection page: the player cycles through a list of rope prefabs, and each step
 * animates the rope's name, a colored rope image and four property bars scaled from its length,
 * stretch speed, drag force and angle values. Two indices are kept: inUseIndex is the rope being
 * browsed, and ropeIndex is the last browsed rope whose unlock height the saved height record
 * reaches. InitRopeEquip loads the saved choice and equips it. ShowRopePage opens the page,
 * TurnLeft and TurnRight browse, and HideRopePage equips ropeIndex and saves it. Animations are
 * coroutines stepped by Time.deltaTime, so several run at once and may overlap when turns come
 * quickly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RopePage : MonoBehaviour
{
    public PlayerControl PC;
    /// <summary>
    /// Count of rope prefabs, set in Start and used by ChangeInUseIndex to wrap the browsing index.
    /// </summary>
    int ropeNum;
    public GraspEff ropeEff;
    public List<Rope> ropePrefab;
    Rope curRope;
    /// <summary>
    /// Index of the rope shown on the page; it may point at a locked rope.
    /// </summary>
    int inUseIndex;
    /// <summary>
    /// Player's saved height record, compared with unlockHeight to decide whether a rope is usable.
    /// </summary>
    int curHeight;
    /// <summary>
    /// Index of the rope that is equipped and saved when the page closes; it only moves to unlocked
    /// ropes.
    /// </summary>
    int ropeIndex;
    
    [Header("Rope Main ")]
    public Image RopeMain;
    public Image RopeShadow;
    public Text RopeName;
    public Transform RopeNameTrans;
    /// <summary>
    /// Resting position of the name label, captured in Start so the slide animation can snap back
    /// to it.
    /// </summary>
    Vector3 ropeNamePos;
    public string[] ropeName;
    
    [Header("Lock")]
    public int[] unlockHeight;
    public Text LockText;
    public GameObject Lock;
    public Image L0;
    public Image L1;
    
    [Header("Simple Property")]
    public Transform SimplePropertyTrans;
    public RectTransform DecorationP;
    public RectTransform LengthP;
    public Vector2 lengthRange;
    public RectTransform SpeedP;
    public Vector2 speedRange;
    public RectTransform ForceP;
    public Vector2 forceRange;
    public RectTransform ControlP;
    public Vector2 controlRange;
    /// <summary>
    /// Raw stats of the shown rope and the bar heights derived from them; the heights are kept so
    /// HidePropertyAnim can shrink the bars from their last shown size.
    /// </summary>
    float lengthValue;
    float speedValue;
    float forceValue;
    float controlValue;
    float lengthHeight;
    float speedHeight;
    float forceHeight;
    float controlHeight;
    float decorationSize;

    [Header("Simple Property Detail")]
    public Transform LengthTextTrans;
    public Transform SpeedTextTrans;
    public Transform ForceTextTrans;
    public Transform ControlTextTrans;
    /// <summary>
    /// Guards against showing or hiding twice, and tells ClosePageAnim whether the page was
    /// reopened before it ran.
    /// </summary>
    bool inDisplay = false;
    

    /* Methods */
    /* Init when loading */

    public void InitRopeEquip()
    {
        // Both indices start at the saved rope, so closing the page without browsing re-equips the
        // same one.
        inUseIndex = DataManager.DM.PD.RopeIndex;
        ropeIndex = inUseIndex;
        curHeight = DataManager.DM.PD.HeightRecord;
        curRope = ropePrefab[inUseIndex];
        PC.EquipRope(curRope.gameObject);
    }

    /* Initial when enter this page */
    void Start()
    {
        ropeNum = ropePrefab.Count;
        ropeNamePos = RopeNameTrans.position;
    }

    /// <summary>
    /// Shared scratch size for the bars: the width stays 40, and each bar writes its own height
    /// into it before assigning it.
    /// </summary>
    Vector2 pSize = new Vector2(40f, 60f);
    
    void Update()
    {
        // The property chart spins at 5 degrees per second until ShowPropertyText stops it so the
        // labels can be placed.
        if (keepRotate)
        {
            SimplePropertyTrans.Rotate(0f, 0f, -Time.deltaTime * 5f);
        }
    }
    
    public void ShowRopePage()
    {
        if (inDisplay)
            return;

        inDisplay = true;
        // Resets the displayed rope to the browsing index, which HideRopePage last set to the
        // equipped rope.
        curRope = ropePrefab[inUseIndex];
        gameObject.SetActive(true);
        ShowRopeEff();

        ShowProperty();

        StartCoroutine(ShowRopeMainAnim());
        StartCoroutine(ShowRopeNameAnim());
        // Labels are zeroed at once rather than animated, because the page has just become
        // visible.
        HidePropertyTextImmdiately();
    }

    
    public void HideRopePage()
    {
        if (!inDisplay)
            return;

        inDisplay = false;
        StartCoroutine(HidePropertyAnim());
        StartCoroutine(HideRopeMainAnim());
        StartCoroutine(HideRopeNameAnim());
        StartCoroutine(ClosePageAnim());
        
        HideLockSign();
        
        // A locked rope that is still being browsed is dropped here: the page falls back to the
        // last unlocked choice, which is then equipped and saved.
        inUseIndex = ropeIndex;
        PC.EquipRope(ropePrefab[ropeIndex].gameObject);
        DataManager.DM.PD.RopeIndex = ropeIndex;
        DataManager.DM.SavaPlayerData();
    }

    /* Swap the rope */
    public void TurnRight()
    {
        /* Exchange property */
        ChangeInUseIndex(1);
        // The shown data follows inUseIndex even when that rope is locked; only the unlock check
        // below decides whether ropeIndex moves.
        curRope = ropePrefab[inUseIndex];
        ExchangeRopeProperty();
        ExchangeRopeMain();
        ExchangeRopeName(1);
        
        HidePropertyText();
        
        ShowRopeEff();
        HideLockSign();
        // Example: with a height record of 50, a rope that needs 80 is shown with its lock, and
        // ropeIndex keeps the previous rope.
        if (unlockHeight[inUseIndex] <= curHeight)
            ropeIndex = inUseIndex;
        else
            StartCoroutine(ShowLock());
    }
    
    /// <summary>
    /// Mirror of TurnRight that steps back one rope; the name slides the other way.
    /// </summary>
    public void TurnLeft()
    {
        ChangeInUseIndex(-1);
        curRope = ropePrefab[inUseIndex];
        ExchangeRopeProperty();
        ExchangeRopeMain();
        ExchangeRopeName(-1);
        
        HidePropertyText();
        
        ShowRopeEff();
        HideLockSign();
        if (unlockHeight[inUseIndex] <= curHeight)
            ropeIndex = inUseIndex;
        else
            StartCoroutine(ShowLock());
    }

    public void HideLockSign()
    {
        Lock.SetActive(false);
    }


    /// <summary>
    /// Waits for the 0.3 s hide animations to finish, then deactivates the page unless ShowRopePage
    /// reopened it during the wait.
    /// </summary>
    IEnumerator ClosePageAnim()
    {
        yield return new WaitForSeconds(0.4f);
        if (!inDisplay)
            gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds a one-key gradient from the start color of the rope's gradient, so the grasp effect
    /// shows a single, fully opaque color.
    /// </summary>
    void ShowRopeEff()
    {
        GradientColorKey[] colorKeys = new GradientColorKey[1];
        GradientAlphaKey[] alphaKeys = new GradientAlphaKey[1];
        
        colorKeys[0].color =  curRope.ropeColor.Evaluate(0f);
        colorKeys[0].time = 0f;
        
        alphaKeys[0].alpha = 1f;
        alphaKeys[0].time = 0f;
        
        ropeEff.colorChange.SetKeys(colorKeys, alphaKeys);
        ropeEff.inUse = true;
    }
    
    IEnumerator ShowLock()
    {
        // The lock images start transparent and fade in over 0.4 s while the lock drifts up at 30
        // units per second; the lock then jumps back to where it started.
        L0.color = Vector4.zero;
            L1.color = Vector4.zero;
            Lock.SetActive(true);

            LockText.text = unlockHeight[inUseIndex].ToString();
            Vector3 pos = Lock.transform.position;

            float t = 0f;
            float duration = 0.4f;
            float r = 0f;


            while (t < duration)
            {
                t += Time.deltaTime;
                r = t / duration;
                yield return null;

                /* Display the Lock */
                L0.color = Vector4.one * r;
                L1.color = Vector4.one * r;

                Lock.transform.position += Vector3.up * Time.deltaTime * 30f;
            }

            Lock.transform.position = pos;
    }
    
    
    void ExchangeRopeName(int dir)
    {
        StartCoroutine(TurnRopeNameAnim(dir));
    }

    /// <summary>
    /// Slides the name sideways at 200 units per second for 0.3 s (about 60 units), opposite to
    /// dir, then snaps it back and sets the new name, so the text only changes after the slide.
    /// </summary>
    IEnumerator TurnRopeNameAnim(int dir)
    {
        float t = 0f;
        float duration = 0.3f;
        while (t < duration)
        {
            t += Time.deltaTime;
            yield return null;
            RopeNameTrans.position -= dir * new Vector3(200f * Time.deltaTime, 0f, 0f);
        }
        RopeNameTrans.position = ropeNamePos;
        RopeName.text = ropeName[inUseIndex];
    }

    IEnumerator ShowRopeNameAnim()
    {
        RopeName.text = ropeName[inUseIndex];

        float t = 0f;
        float duration = 0.4f;
        float r = 0f;
        
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            // The color uses the r computed before the yield, so it trails t by one frame.
            RopeName.color = Vector4.one * r;
        }
    }
    
    IEnumerator HideRopeNameAnim()
    {
        float t = 0f;
        float duration = 0.3f;
        float r = 0f;
        
        while (t < duration)
        {
            t += Time.deltaTime;
            r = 1f - t / duration;
            yield return null;
            RopeName.color = Vector4.one * r;
        }
    }
    
    void ExchangeRopeMain()
    {
        StartCoroutine(HideRopeMainAnim());
        StartCoroutine(ShowRopeMainAnim());
    }
    
    /// <summary>
    /// Starts filling after 0.2 s, while a HideRopeMainAnim started at the same time still has 0.1
    /// s to run. It fills over 0.6 s in the new rope's start color, with a shadow at alpha 75/255
    /// trailing 0.1 behind.
    /// </summary>
    IEnumerator ShowRopeMainAnim()
    {
        yield return new WaitForSeconds(0.2f);
        Color c = curRope.ropeColor.Evaluate(0f);
        RopeMain.color = c;
        c.a = 75f / 255f;
        RopeShadow.color = c;
        float t = 0f;
        float duration = 0.6f;
        float r = 0f;

        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            RopeMain.fillAmount = r;
            RopeShadow.fillAmount = r - 0.1f;
        }

        // The shadow trails by 0.1 inside the loop, so it is completed explicitly here.
        RopeShadow.fillAmount = 1f;
    }
    
    IEnumerator HideRopeMainAnim()
    {
        float t = 0f;
        float duration = 0.3f;
        float r = 0f;

        while (t < duration)
        {
            t += Time.deltaTime;
            r = 1f - t / duration;
            yield return null;
            RopeMain.fillAmount = r;
            RopeShadow.fillAmount = r;
        }
    }

    /* Get the new rope's property */
    void ExchangeRopeProperty()
    {
        StartCoroutine(HidePropertyAnim());
        ShowProperty();
    }

    /// <summary>
    /// Copies the four stats from curRope before the delayed animation, so the values are fixed at
    /// the moment of the call.
    /// </summary>
    void ShowProperty()
    {
        lengthValue = curRope.maxLength;
        speedValue = curRope.stretchSpeed;
        forceValue = curRope.dragForce_Player;
        controlValue = curRope.dragMinAngle_Player;
        
        StartCoroutine(ShowPropertyAnim());
    }
    
    IEnumerator ShowPropertyAnim()
    {
        // The 0.3 s delay matches HidePropertyAnim, which ExchangeRopeProperty starts at the same
        // moment; after it the bars are reset to the base size of 60.
        yield return new WaitForSeconds(0.3f);
        DecorationP.sizeDelta = Vector2.one * 60f;
        LengthP.sizeDelta = Vector2.one * 60f;
        SpeedP.sizeDelta = Vector2.one * 60f;
        ForceP.sizeDelta = Vector2.one * 60f;
        ControlP.sizeDelta = Vector2.one * 60f;

        yield return null;
        
        // Each bar maps its value linearly into 60..180. Example: for lengthRange (10, 30) and
        // maxLength 20, the height is 60 + 120 * 10 / 20 = 120. Values outside the range give bars
        // below 60 or above 180, and a range with equal ends divides by zero.
        lengthHeight = 60f + 120f * (lengthValue - lengthRange.x) / (lengthRange.y - lengthRange.x);
        speedHeight = 60f + 120f * (speedValue - speedRange.x) / (speedRange.y - speedRange.x);    
        forceHeight = 60f + 120f * (forceValue - forceRange.x) / (forceRange.y - forceRange.x);
        controlHeight = 60f + 120f * (controlValue - controlRange.x) / (controlRange.y - controlRange.x);
        // The decoration square's size is the mean of the four bar heights.
        decorationSize = (lengthHeight + speedHeight + forceHeight + controlHeight) / 4f;
        
        float t = 0f;
        float duration = 0.6f;
        float r = 0f;
        
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            
            pSize.y = Mathf.Lerp(60f, lengthHeight, r);
            LengthP.sizeDelta = pSize;
            pSize.y = Mathf.Lerp(60f, speedHeight, r);
            SpeedP.sizeDelta = pSize;
            pSize.y = Mathf.Lerp(60f, forceHeight, r);
            ForceP.sizeDelta = pSize;
            pSize.y = Mathf.Lerp(60f, controlHeight, r);
            ControlP.sizeDelta = pSize;
            DecorationP.sizeDelta = Vector2.one * Mathf.Lerp(60f, decorationSize, r);
        }
    }
    
    /// <summary>
    /// Shrinks the bars from the last computed heights back to 60 in 0.3 s; before any
    /// ShowPropertyAnim has run, those heights are still 0.
    /// </summary>
    IEnumerator HidePropertyAnim()
    {
        float t = 0f;
        float duration = 0.3f;
        float r = 0f;
        
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            
            pSize.y = Mathf.Lerp(lengthHeight, 60f, r);
            LengthP.sizeDelta = pSize;
            pSize.y = Mathf.Lerp(speedHeight, 60f, r);
            SpeedP.sizeDelta = pSize;
            pSize.y = Mathf.Lerp(forceHeight, 60f, r);
            ForceP.sizeDelta = pSize;
            pSize.y = Mathf.Lerp(controlHeight, 60f, r);
            ControlP.sizeDelta = pSize;
            DecorationP.sizeDelta = Vector2.one * Mathf.Lerp(decorationSize, 60f, r);
        }
    }

    /// <summary>
    /// True while the chart spins and the labels are hidden, false while the labels are shown;
    /// ShowPropertyText and HidePropertyText use it as a toggle guard.
    /// </summary>
    bool keepRotate = true;
    
    public void ShowPropertyText()
    {
        if (!keepRotate)
            return;

        keepRotate = false;
        /* Set the position */
        Vector3 p = LengthP.up * lengthHeight * 1.25f;
        LengthTextTrans.position = LengthP.position + p;
        p = SpeedP.up * speedHeight * 1.25f;
        SpeedTextTrans.position = LengthP.position + p;
        p = ForceP.up * forceHeight * 1.25f;
        ForceTextTrans.position = LengthP.position + p;
        p = ControlP.up * controlHeight * 1.25f;
        ControlTextTrans.position = LengthP.position + p;
        
        StartCoroutine(ShowPropertyTextAnim());
    }

    /// <summary>
    /// Only hides when the labels are shown, and restarts the spin; otherwise it does nothing.
    /// </summary>
    void HidePropertyText()
    {
        if (!keepRotate)
            keepRotate = true;
        else
            return;
        
        StartCoroutine(HidePropertyTextAnim());
    }
    
    IEnumerator ShowPropertyTextAnim()
    {
        LengthTextTrans.gameObject.SetActive(true);
        SpeedTextTrans.gameObject.SetActive(true);
        ForceTextTrans.gameObject.SetActive(true);
        ControlTextTrans.gameObject.SetActive(true);
        
        float t = 0f;
        float duration = 0.4f;
        float r = 0f;
        
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;

            Vector3 s = Vector3.one * r;
            LengthTextTrans.localScale = s;
            SpeedTextTrans.localScale = s;
            ForceTextTrans.localScale = s;
            ControlTextTrans.localScale = s;
        }
    }
    
    IEnumerator HidePropertyTextAnim()
    {
        float t = 0f;
        float duration = 0.4f;
        float r = 0f;
        
        while (t < duration)
        {
            t += Time.deltaTime;
            r = 1f - t / duration;
            yield return null;
            
            Vector3 s = Vector3.one * r;
            LengthTextTrans.localScale = s;
            SpeedTextTrans.localScale = s;
            ForceTextTrans.localScale = s;
            ControlTextTrans.localScale = s;
        }
        // The labels are deactivated after scaling to zero, so the SetActive(true) in
        // ShowPropertyTextAnim is what reveals them again.
        LengthTextTrans.gameObject.SetActive(false);
        SpeedTextTrans.gameObject.SetActive(false);
        ForceTextTrans.gameObject.SetActive(false);
        ControlTextTrans.gameObject.SetActive(false);
        
    }

    /// <summary>
    /// Scales the labels to zero without animation and leaves their active state as it is.
    /// </summary>
    void HidePropertyTextImmdiately()
    {
        keepRotate = true;
        LengthTextTrans.localScale = Vector3.zero;
        SpeedTextTrans.localScale = Vector3.zero;
        ForceTextTrans.localScale = Vector3.zero;
        ControlTextTrans.localScale = Vector3.zero;
    }

    /// <summary>
    /// Wraps the index once in each direction: with 4 ropes, 3 + 1 becomes 0 and 0 - 1 becomes 3.
    /// The shown callers pass only 1 or -1.
    /// </summary>
    void ChangeInUseIndex(int step)
    {
        inUseIndex += step;
        if (inUseIndex >= ropeNum)
        {
            inUseIndex -= ropeNum;
        }

        if (inUseIndex < 0)
        {
            inUseIndex += ropeNum;
        }
    }
}
