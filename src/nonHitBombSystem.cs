/*
 * Drives a bomb that homes on players and then explodes. It detonates when a layer-10 collider
 * sets _explode, when it crosses y = 0 away from its starting side, or, for range bombs, when a
 * player on its side comes within _radius. Update catches the trigger only once, using _state, and
 * starts explosionProcess. That coroutine pushes, damages and error-flags each player in range,
 * damages breakables and fades the light. FixedUpdate steers the bomb only while _state is 0, once
 * gravity time has built up.
 */
using System.Collections;
using UnityEngine;

public class nonHitBombSystem : MonoBehaviour
{
	public float _pow;

	public float _radius;

	private Vector3 _startPos;

	public Vector3 _addVec;

	public bool _gravity;

	public bool _isMine;

	public PhotonPlayer _owner;

	public bool _isGranade;

	public bool _errBst;

	public bool _errDam;

	public bool _errOr;

	public bool _onlyShock;

	public bool _rangeExplode;

	public Rigidbody _myRigid;

	public GameObject _preBomb;

	public GameObject _mainBomb;

	public Light _fireLight;

	public GameObject _ignore;

	public MeshExploder _meshEx;

	public MeshRenderer _meshRenderer;

	public bool _explode;

	private int _state;

	private float _gravityTimer;

	public AudioSource _actSound;

	/// <summary>
	/// Set to -1 for bombs that start below y = 0, so the same height checks and vertical forces
	/// work mirrored.
	/// </summary>
	private int _upOrDown = 1;

	private bool _lockOnce;

	private GameObject _target;

	private void Start()
	{
		_startPos = transform.position;
		_fireLight.intensity = 30f;
		if (_isGranade)
		{
			_fireLight.range *= _radius;
			_mainBomb.transform.localScale *= _radius;
		}
		if (transform.position.y < 0f)
		{
			_upOrDown = -1;
			transform.rotation = Quaternion.Inverse(transform.rotation);
		}
		if (_rangeExplode)
		{
			StartCoroutine(rangeExp());
		}
		if (_actSound != null)
		{
			_actSound.volume = config._sSEvol * 0.1f;
		}
	}

	private void Update()
	{
		// Multiplying by _upOrDown makes the check mean "crossed to the other side of y = 0". The
		// _state switch from 0 to 1 keeps the detonation from running twice, and the return skips
		// the gravity timer for that frame.
		if (_explode || transform.position.y * _upOrDown < 0f)
		{
			if (_state == 0)
			{
				_state = 1;
				if (_myRigid != null)
				{
					_myRigid.isKinematic = true;
				}
				Destroy(gameObject, 6f);
				if (_actSound != null)
				{
					_actSound.Play();
				}
				if (_meshEx != null)
				{
					_meshEx.Explode(transform);
					_meshRenderer.enabled = false;
				}
				StartCoroutine(explosionProcess());
				return;
			}
		}
		if (_gravity)
		{
			_gravityTimer += Time.deltaTime;
		}
	}

	private void FixedUpdate()
	{
		if (_myRigid == null)
		{
			return;
		}
		// Between 1 and 1.7 seconds of gravity the bomb is only pushed away from its side. After
		// 1.7 seconds it picks the nearest player once and keeps pulling toward it. With no
		// player, only the extra push applies.
		if (_gravityTimer > 1.7f && _state == 0)
		{
			if (!_lockOnce)
			{
				_lockOnce = true;
				// Start bound, so any player closer than 9999 units becomes the target.
				float nearest = 9999f;
				foreach (GameObject player in commonVariables._otherPlayers)
				{
					if (player == null)
					{
						continue;
					}
					float distance = Vector3.Distance(transform.position, player.transform.position);
					if (nearest > distance)
					{
						_target = player;
						nearest = distance;
					}
				}
			}
			if (_target != null)
			{
				Vector3 direction = (_target.transform.position - transform.position).normalized;
				_myRigid.AddForce(direction * 70f);
				_myRigid.AddForce(Vector3.up * -20f * _upOrDown);
				_myRigid.drag = 0.3f;
				Debug.DrawRay(transform.position, direction * 600f, Color.red);
			}
			_myRigid.AddForce(Vector3.up * -10f * _upOrDown);
		}
		else if (_gravityTimer > 1f && _state == 0)
		{
			_myRigid.AddForce(Vector3.up * -20f * _upOrDown);
		}
	}

	private void OnTriggerEnter(Collider col)
	{
		if (col.gameObject.layer == 10)
		{
			_explode = true;
		}
	}

	private IEnumerator explosionProcess()
	{
		if (_mainBomb != null)
		{
			_mainBomb.SetActive(true);
		}
		if (_preBomb != null)
		{
			_preBomb.SetActive(false);
		}
		GameObject[] otherPlayers = commonVariables._otherPlayers;
		for (int i = 0; i < otherPlayers.Length; i++)
		{
			if (otherPlayers[i] == null || _ignore == otherPlayers[i])
			{
				continue;
			}
			float distance = Vector3.Distance(otherPlayers[i].transform.position, transform.position);
			if (distance > _radius)
			{
				continue;
			}
			Rigidbody rigidbody = otherPlayers[i].GetComponent<Rigidbody>();
			rigidbody.AddExplosionForce(_pow * 4f, transform.position, _radius, 0f, ForceMode.Impulse);
			// Falloff is linear: at half the radius the falloff is 0.5, so a _pow of 40 deals 20.
			float falloff = 1f - distance / _radius;
			statusManagement status = otherPlayers[i].GetComponent<statusManagement>();
			if (!_onlyShock)
			{
				status.nonHitDam(Mathf.RoundToInt(_pow * falloff), _isMine, _owner);
			}
			else
			{
				status.nonHitDam(10, _isMine, _owner);
			}
			// Error timers are set only on the client that owns the hit player, or offline, and
			// only while that player has no damage immunity. A timer already running is not
			// extended. For example, a processing speed of 150 gives 5.
			if ((status._sender._pv.owner == PhotonNetwork.player || PhotonNetwork.offlineMode) && status._noDamageTimer <= 0f)
			{
				float errTime = 750f / status._machineStatus._processingSpeed;
				if (_errBst && status._errBstTimer == 0f)
				{
					status._errBstTimer = errTime;
				}
				if (_errDam && status._errDamTimer == 0f)
				{
					status._errDamTimer = errTime;
				}
				if (_errOr && status._errOrTimer == 0f)
				{
					status._errOrTimer = errTime;
				}
			}
			// Waits one frame per player before damping that player's spin to 20%.
			yield return null;
			rigidbody.angularVelocity *= 0.2f;
		}
		GameObject[] breakables = GameObject.FindGameObjectsWithTag("breakable");
		for (int j = 0; j < breakables.Length; j++)
		{
			float distance = Vector3.Distance(breakables[j].transform.position, transform.position);
			if (distance <= _radius)
			{
				breakableObject breakable = breakables[j].GetComponent<breakableObject>();
				// Uses the same linear falloff as the player damage.
				float falloff = 1f - distance / _radius;
				breakable._currentHealth -= Mathf.RoundToInt(_pow * falloff);
			}
		}
		yield return new WaitForSeconds(0.2f);
		// Fading 0.2 every 0.1 seconds from 2 takes about one second.
		_fireLight.intensity = 2f;
		do
		{
			yield return new WaitForSeconds(0.1f);
			_fireLight.intensity -= 0.2f;
		}
		while (_fireLight.intensity > 0f);
	}

	private IEnumerator rangeExp()
	{
		// After 10 seconds, one player is checked every two frames. An absolute sign sum of 2
		// means the bomb and the player are on the same side of y = 0.
		yield return new WaitForSeconds(10f);
		while (true)
		{
			foreach (GameObject player in commonVariables._otherPlayers)
			{
				if (player != null && _ignore != player)
				{
					if (Vector3.Distance(player.transform.position, transform.position) <= _radius)
					{
						float bombSide = Mathf.Sign(transform.position.y);
						float playerSide = Mathf.Sign(player.transform.position.y);
						if (Mathf.Abs(bombSide + playerSide) >= 2f)
						{
							Debug.Log("Range Explode");
							_explode = true;
							yield break;
						}
					}
				}
				yield return null;
				yield return null;
			}
			yield return null;
			yield return null;
		}
	}
}
