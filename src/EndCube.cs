/*
 * Once endCubeObj is gone, fades Curtain to black over one second while scene 0 loads in the
 * background, then lets the loaded scene activate. Unity's == null is also true for a destroyed
 * object, and inJump keeps the sequence from starting twice.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EndCube : MonoBehaviour
{
    public GameObject endCubeObj;

    bool inJump;

    public Image Curtain;

    // Update is called once per frame
    void Update()
    {
        if(endCubeObj == null & !inJump)
        {
            StartCoroutine(ShowCurtain());
            inJump = true;
        }
    }

    Color c = Color.black;
    IEnumerator ShowCurtain()
    {
        // AsyncLoading assigns async before its first yield, so the field is set by the time the
        // fade ends and activation is allowed.
        StartCoroutine(AsyncLoading());
        float t = 0f;
        float duration = 1f;
        float r = 0f;
        while (duration > t)
        {
            t += Time.deltaTime;
            r = t / duration;
            yield return null;
            c.a = r;
            Curtain.color = c;
        }
        async.allowSceneActivation = true;
    }

    AsyncOperation async;
    IEnumerator AsyncLoading()
    {
        async = SceneManager.LoadSceneAsync(0);
        async.allowSceneActivation = false;
        yield return async;
    }
}
