/*
 * On the first contact with the player, places the sword next to the player, plays the pickup
 * animation, opens airWall, shows SwordPage and fades a cut hint in and out, then removes this
 * pickup after 5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SwordPieceTutorial : MonoBehaviour
{
    public Vector3 swordRelativePos;

    public GameObject sword;

    public GameObject airWall;

    private bool inGet;

    Animator anim;

    public GameObject SwordPage;

    public Text CutText;
    // Start is called before the first frame update
    void Start()
    {
        anim = GetComponent<Animator>();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (inGet)
        {
            return;
        }
        if (other.tag.Equals("Player"))
        {
            // Parenting first lets swordRelativePos be given in the player's local space;
            // unparenting afterwards keeps that world position but leaves the sword free.
            sword.transform.parent = other.transform;
            sword.transform.localPosition = swordRelativePos;
            sword.SetActive(true);
            StartCoroutine(SetSwordOffset());
            sword.transform.parent = null;
            anim.SetTrigger("Get");
            inGet = true;
            // ShowText needs 4 seconds (2 s wait, 0.5 s in, 1 s hold, 0.5 s out), so it completes
            // before this object and its coroutines are destroyed.
            Destroy(gameObject, 5f);
            airWall.SetActive(false);
            SwordPage.SetActive(true);
            StartCoroutine(ShowText(CutText));
        }
    }

    IEnumerator SetSwordOffset()
    {
        yield return new WaitForSeconds(0.2f);
        sword.GetComponent<Sword>().SetDefaultOffset(new Vector3(-0.12f, 0.09f, -0.135f));
    }

    IEnumerator ShowText(Text text)
    {
        yield return new WaitForSeconds(2f);
        Color c = text.color;
        float t = 0f;
        float duration = 0.5f;
        float r = 0f;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            c.a = r;
            text.color = c;
        }
        yield return new WaitForSeconds(1f);

        t = 0f;
        r = 1f;
        while (t < duration)
        {
            t += Time.deltaTime;
            r = 1f - t / duration;
            yield return null;
            c.a = r;
            text.color = c;
        }
        c.a = 0f;
        text.color = c;
    }
}
