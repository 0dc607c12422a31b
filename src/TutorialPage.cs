/*
 * Closes its own page, or records in player data that the tutorial was played, saves, and loads
 * build scene 1.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialPage : MonoBehaviour
{
    public void ExitPage()
    {
        gameObject.SetActive(false);
    }

    public void PlayTutorial()
    {
        // Set before the scene loads, so UnderWorldPage.Start does not open this page again.
        DataManager.DM.PD.HaveTutorial = true;
        DataManager.DM.SavaPlayerData();

        SceneManager.LoadScene(1);
    }
}
