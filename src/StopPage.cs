/*
 * Pause menu: showing it freezes game time, Continue resumes time and hides it, and Exit resumes
 * time and reloads the world.
 */
using UnityEngine;

public class StopPage : MonoBehaviour
{
    bool inExit;
    public GameObject debugPage;
    
    public void ShowStopPage()
    {
        Time.timeScale = 0f;
        gameObject.SetActive(true);
    }

    public void ContinueBtn()
    {
        Time.timeScale = 1f;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// inExit stays set after the first press, so repeated presses don't reload again.
    /// </summary>
    public void ExitBtn()
    {
        if (inExit)
            return;
        
        inExit = true;
        Time.timeScale = 1f;
        GameManager.GM.ReLoadWorld();
    }

    public void ShowDebug()
    {
        debugPage.SetActive(!debugPage.active);
    }
}
