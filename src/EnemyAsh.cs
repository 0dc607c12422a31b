/*
 * Turns an object into ash. On Start it spawns a grey or blue ash effect at the split mesh's
 * centre and removes that effect after two seconds. Half a second after Start the object is hidden
 * and its collider becomes a trigger. One second later any rope end is detached and the object is
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SplitMesh;

public class EnemyAsh : MonoBehaviour {

    static GameObject ashPrefab;
    static GameObject ashBluePrefab;
    Vector3 ashLocalPos;
    Vector3 ashSize;
    int ashType;


    private void Awake() {
        // The prefabs are loaded once and shared by every instance through static fields.
        if (ashPrefab == null) {
            ashPrefab = Resources.Load("Prefabs/Ash/AshEffect") as GameObject;
            ashBluePrefab = Resources.Load("Prefabs/Ash/AshEffect_Blue") as GameObject;
        }
        try {
            // Without a SplitObject component the exception falls back to the local origin.
            ashLocalPos = gameObject.GetComponent<SplitObject>().MeshInfo.centerPos;
        } catch {
            ashLocalPos = Vector3.zero;
        }
    }

    /// <summary>
    /// Callers add the component and call this before Start runs, so Start sees the size and type.
    /// </summary>
    public void SetAshInfo(float s, int ashtype = 0) {
        // Size grows linearly with s. For example, s = 10 gives (0.46 + 0.15) = 0.61 on every
        // axis.
        ashSize = (0.046f * s + 0.15f) * Vector3.one;
        ashType = ashtype;
    }

	// Use this for initialization
	void Start () {
        GameObject ashEffect = null;
        switch (ashType)
        {
            case 0:
                ashEffect = Instantiate(ashPrefab, transform);
                break;
            case 1:
                ashEffect = Instantiate(ashBluePrefab, transform);
                break;

        }
        ashEffect.transform.localPosition = ashLocalPos;
        ashEffect.transform.localScale = ashSize;
        ashEffect.transform.GetChild(0).localScale = ashSize;
        Destroy(ashEffect, 2);
        StartCoroutine(WaitDestroy());
	}

    IEnumerator WaitDestroy() {
        yield return new WaitForSeconds(0.5f);
        gameObject.GetComponent<MeshRenderer>().enabled = false;
        gameObject.GetComponent<MeshCollider>().isTrigger = true;
        yield return new WaitForSeconds(1);
        foreach (Transform child in transform)
        {
            if (child.tag.Equals("LineEnd"))
            {
                // The rope end is unparented so it survives the Destroy below, and the rope state
                // switches to inBack.
                child.parent = null;
                Rope.ropeState = RopeState.inBack;
            }
        }
        Destroy(gameObject);
    }
	
}
