// Stand-in for Unity's particle system: an effect whose stop action is Destroy.
using UnityEngine;

/// <summary>Ends its effect a second after it starts, as a particle effect that destroys itself when it stops.</summary>
public class ParticleEnd : MonoBehaviour
{
    void Start() => Destroy(gameObject, 1f);
}
