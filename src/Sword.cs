using UnityEngine;

/// <summary>
/// Follows the player with a smoothed offset and copies its cut settings into PlayerControl at
/// Start and on each Equip. Each frame it drives the animator's pSpeed and Cut.
/// </summary>
public class Sword : MonoBehaviour
{
	[Header("Sword Property")]
    public float cutMinSpeed;
	public float cutLossVelocity;
	public float cutExcludeForce;
	public float cutExcludeDistance;
	public GameObject cutEffectPrefab;
	public GameObject cutEffectPrefab_Kill;

    public float followSpeed;
	private Vector3 defaultOffset;
    public Animator SwordAnim;
	private float pSpeed;

	public PlayerControl PC;
	protected Transform PlayerTrans;
	protected Rigidbody PlayerRigid;
	protected AudioSource sound;
	protected Vector3 playerV;
	protected float rotateAngle;
	protected float vAngle;

	void Start()
    {
		// INIT
		sound = GetComponent<AudioSource>();
		Equip();
		// The offset comes from the scene placement, so the sword keeps its starting position
		// relative to the player.
		defaultOffset = transform.position - PlayerTrans.position;
	}

	/// <summary>
	/// Makes this the sword the player cuts with; the sword page calls it on each change.
	/// </summary>
	public void Equip()
	{
		PC = GameObject.FindGameObjectWithTag("Player")
			.GetComponent<PlayerControl>();
		PC.mySword = this;
		PlayerRigid = PC.playerRigid;
		PlayerTrans = PC.transform;
		PC.minCutVelocity = cutMinSpeed;
		PC.velocityLoss = cutLossVelocity;
		PC.cutExcludeForce = cutExcludeForce;
		PC.cutExcludeDistance = cutExcludeDistance;
		PC.cutEffectPrefab = cutEffectPrefab;
		PC.cutEffectPrefab_Kill = cutEffectPrefab_Kill;
	}

    void Update()
    {
		FollowingPlayer();
		if (PlayerControl.cutActive)
		{
			PlayCutAnim();
		}
		else
		{
			CancelCutAnim();
		}
    }

	public void SetDefaultOffset(Vector3 d)
	{
		defaultOffset = d;
	}

	void FollowingPlayer()
	{
		transform.position = Vector3.Lerp(transform.position,
			PlayerTrans.position + defaultOffset, followSpeed * Time.deltaTime);
		pSpeed = Mathf.Clamp(PC.playerVelocity / 4, 0, 1);
		playerV = PlayerRigid.velocity;
		playerV.z = 0;
		// Moving left gives a positive angle, matching the Z rotation used in PlayCutAnim.
		if (playerV.x < 0)
		{
			vAngle = Vector3.Angle(Vector3.up, playerV);
		}
		else
		{
			vAngle = - Vector3.Angle(Vector3.up, playerV);
		}
		// Averages speed (playerVelocity/4, clamped 0..1) and direction (angle −60..60 mapped to
		// 0..1). Example: velocity 2 moving straight up gives (0.5 + 0.5)/2 = 0.5.
		pSpeed = (pSpeed + (Mathf.Clamp(vAngle, -60, 60) + 60) / 120) / 2;
		pSpeed = Mathf.Lerp(lastpSpeed, pSpeed, 0.1f);
		lastpSpeed = pSpeed;
		SwordAnim.SetFloat("pSpeed", pSpeed);
	}

	float lastpSpeed = 0.5f;

	void PlayCutAnim()
	{
		transform.rotation = Quaternion.Euler(0, 0, vAngle);
		SwordAnim.SetBool("Cut", true);
	}

	void CancelCutAnim()
	{
		transform.rotation = Quaternion.Euler(0, 0, 0);
		SwordAnim.SetBool("Cut", false);
	}

	public virtual void SwordCut(Vector3 dir)
	{
		sound.Play();
	}
}
