/*
 * A cut either schedules a cross cut after 0.3 seconds, with probability subCutPossible, or boosts
 * the player along its velocity, or just plays a sound. The cross cut casts a ray right and a
 * mirrored ray left, up to 5 units each, splits the SplitObject hit along a horizontal plane,
 * separates the pieces vertically and spawns a stretched effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CrossSword : Sword
{
	[Header("Cross Cut")]
	public float subCutPossible;
	public bool noSubCutRecompense;
	public float recompenseForce;
	public GameObject recompenseSign;
	public LayerMask cutLayerMask;

	private Vector3 cutDirection;
	private GameObject piece0;
	private GameObject piece1;
	private float cutLength;
	private RaycastHit hit;
	private Plane plane;
	private bool perfectKill;

	public AudioClip crossSound;
	public AudioClip speedUpSound;
	public AudioClip normalCut;

	public GameObject cutEffectPrefab_Cross;

	List<GameObject> splits = new List<GameObject>();

	public override void SwordCut(Vector3 dir)
	{
		if (Random.Range(0, 1f) < subCutPossible)
		{		
			StartCoroutine(waitCut());
			sound.clip = crossSound;
			sound.Play();
		}
		else
		{
			if (noSubCutRecompense)
			{
				// The push scales with current velocity, so a faster player gets a larger boost in
				// the same direction.
				PlayerRigid.AddForce(playerV * recompenseForce);
				Instantiate(recompenseSign, transform.position, Quaternion.LookRotation(playerV));
				sound.clip = speedUpSound;
				sound.Play();
			}
			else
			{
				sound.clip = normalCut;
				sound.Play();
			}
		}
	}

	IEnumerator waitCut()
	{
		yield return new WaitForSeconds(0.3f);
		CrossCut();
	}

	void CrossCut()
	{
		// HORIZON
		splits.Clear();
		// Tilts the ray by up to 0.2 in y, e.g. (1, 0.1, 0); the cutting plane stays level
		// whatever the tilt, and the second ray is this one negated.
		cutDirection = Vector3.right + new Vector3(0, Random.Range(-0.2f, 0.2f), 0);
		if (Physics.Raycast(new Ray(transform.position, cutDirection), out hit, 5f, cutLayerMask))
		{
			if (hit.transform.GetComponent<SplitMesh.SplitObject>())
			{
				if (!splits.Contains(hit.transform.gameObject))
				{
					plane = new Plane(Vector3.up, hit.point);
					hit.transform.GetComponent<SplitMesh.SplitObject>().Split(plane, out piece0, out piece1,
						out cutLength, out perfectKill);
					splits.Add(hit.transform.gameObject);
					splits.Add(piece0);
					splits.Add(piece1);
					AddCutForce(piece0, piece1, Vector3.up);
					AddCutEffect(cutDirection, cutLength);
				}
			}
		}
		splits.Clear();
		cutDirection = -cutDirection;
		if (Physics.Raycast(new Ray(transform.position, cutDirection), out hit, 5f, cutLayerMask))
		{
			if (hit.transform.GetComponent<SplitMesh.SplitObject>())
			{
				if (!splits.Contains(hit.transform.gameObject))
				{
					plane = new Plane(Vector3.up, hit.point);
					hit.transform.GetComponent<SplitMesh.SplitObject>().Split(plane, out piece0, out piece1,
						out cutLength, out perfectKill);
					splits.Add(hit.transform.gameObject);
					splits.Add(piece0);
					splits.Add(piece1);
					AddCutForce(piece0, piece1, Vector3.up);
					AddCutEffect(cutDirection, cutLength);
				}
			}
		}
	}

	void AddCutForce(GameObject piece0, GameObject piece1, Vector3 horizonDir)
	{
		// With sign -1 piece0 moves down and piece1 up by cutExcludeDistance; forces scale with
		// mass, so both pieces get the same speed change.
		int sign = -1;
		
		piece0.transform.position += horizonDir * sign * cutExcludeDistance;
		piece1.transform.position += -horizonDir * sign * cutExcludeDistance;
		Rigidbody piece0Rig = piece0.GetComponent<Rigidbody>();
		Rigidbody piece1Rig = piece1.GetComponent<Rigidbody>();
		piece0Rig.AddForce(horizonDir * sign * piece0Rig.mass * cutExcludeForce);
		piece1Rig.AddForce(-horizonDir * sign * piece1Rig.mass * cutExcludeForce);
	}

	void AddCutEffect(Vector3 cutDir, float cutLength)
	{
		Transform cutEffect = Instantiate(cutEffectPrefab_Cross).transform;
		// A NaN length from Split falls back to 1 so position and scale stay finite.
		if (float.IsNaN(cutLength))
		{
			cutLength = 1f;
		}
		// The effect sits at the cut's midpoint and spans 1.2 times its length, e.g. length 2
		// gives z scale 2.4 one unit out.
		cutEffect.position = transform.position + cutDir * (cutLength / 2f);
		cutEffect.rotation = Quaternion.LookRotation(cutDir);
		Vector3 size = cutEffect.localScale;
		size.z = cutLength * 1.2f;
		cutEffect.localScale = size;
	}
}
