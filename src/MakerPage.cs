/*
 * Shows a page, and on closing swaps text1 for text2 for one second before hiding the page and
 * restoring text1 for the next showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MakerPage : MonoBehaviour
{
    public GameObject MakerPageObj;

    public GameObject text1;
    public GameObject text2;

    public void ShowMakerPage()
    {
        MakerPageObj.SetActive(true);
    }

    public void CloseMakerPage()
    {
        StartCoroutine(waitClose());
    }

    IEnumerator waitClose()
    {
        text1.SetActive(false);
        text2.SetActive(true);
        yield return new WaitForSeconds(1f);
        text2.SetActive(false);
        MakerPageObj.SetActive(false);
        text1.SetActive(true);
    }
}
