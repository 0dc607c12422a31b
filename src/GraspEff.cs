using UnityEngine;

/// <summary>
/// While inUse, tints its renderer's material from colorChange, running through it once a second.
/// </summary>
public class GraspEff : MonoBehaviour
{
    public Gradient colorChange = new Gradient();
    public bool inUse;
    private Renderer effRenderer;

    private void Awake()
    {
        effRenderer = GetComponent<Renderer>();
    }

    private void Update()
    {
        if (inUse)
        {
            effRenderer.material.color = colorChange.Evaluate(Mathf.Repeat(Time.time, 1f));
        }
    }
}
