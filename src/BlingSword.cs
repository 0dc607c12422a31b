/*
 * Turns a cut into a teleport: the player jumps a random distance along the cut direction unless a
 * collider is there, and the sound tells which happened.
 */
using UnityEngine;

public class BlingSword : Sword
{
	[Header("Bling")]
	public Vector2 blingDistanceRange;
	private float blingDistance;
	public AudioClip blingSound;
	public AudioClip normalCut;

	public override void SwordCut(Vector3 dir)
	{
		blingDistance = Random.Range(blingDistanceRange.x, blingDistanceRange.y);
		Vector3 destination = dir * blingDistance + transform.position;
		destination.z = 0;
		if (Physics.CheckSphere(destination, 0.25f))
		{
			sound.clip = normalCut;
			sound.Play();
		}
		else
		{
			PlayerTrans.position = destination;
			sound.clip = blingSound;
			sound.Play();
		}		
	}
}
