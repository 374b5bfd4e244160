/*
 * Makes a stalactite shake, fall and shatter. Start picks a random mesh and disables Update until
 * Shake or ForceFall wakes it. Shake trembles it for 0.3 to 0.6 seconds, depending on the random
 * speedfall, then drops it by turning on gravity. On impact a character takes 70 damage and a
 * Copter takes 10. Anything else leaves it stuck at height 0.25 with its mesh still shown, while
 * broken pieces that are not stuck are destroyed a second later.
 */
using UnityEngine;

public class Stalactite : MonoBehaviour {
	public Transform ParticleBreak;
	public Renderer RendererPic;
	public MeshFilter Filter;
	public bool Broken;
	float TimerFullDestroy;
	public ParticleSystem PartBreak;
	public Mesh[] possibleMeshes;
	public Rigidbody myBodyIsReady;
	public bool StuckInGround;
	float shake = -1;
	bool fallen;
	float speedfall;
	bool playedbreaksound;
	float blink;

	MaterialPropertyBlock block;

	void Start() {
		Filter.mesh = possibleMeshes[Random.Range(0, possibleMeshes.Length)];
		enabled = false;
		speedfall = Random.Range(0.5f, 1f);

		block = new MaterialPropertyBlock();
		RendererPic.GetPropertyBlock(block);
	}

	void Update () {
		if (blink > 0) {
			blink = Mathf.Max(0, blink - Time.deltaTime * 2);
			// Blink fades in half a second, and a property block sets _Shine without making a
			// material copy.
			block.SetFloat("_Shine", blink * 2);
			RendererPic.SetPropertyBlock(block);
		}

		if (Broken && !StuckInGround) {
			TimerFullDestroy = Mathf.Min(1f, TimerFullDestroy + Time.deltaTime);
			if (TimerFullDestroy >= 1) {
				Destroy(gameObject);
			}
		}

		if (shake > 0) {
			float prev = shake;
			shake = Mathf.Max(0, shake - Time.deltaTime * speedfall);
			// Crossing 0.25 plays the crack sound and the flash once, ahead of the fall.
			if (prev > 0.25f && shake <= 0.25f && !playedbreaksound) {
				Sound.Manager.IceBreak.Play();
				playedbreaksound = true;
				blink = 1;
			}
			RendererPic.transform.localPosition = Random.insideUnitSphere * 0.4f * shake;
			if (shake == 0) {
				ForceFall(true);
			}
		}
	}

	public void Break() {
		if (!Broken) {
			Sound.Manager.GlassBreak.Play(Random.Range(0.7f, 1.4f), 0.7f);
			Broken = true;
			if (!StuckInGround) {
				RendererPic.enabled = false;
			}
			GetComponent<Collider>().enabled = false;
			GetComponent<Rigidbody>().isKinematic = true;
			GetComponent<Rigidbody>().useGravity = false;
			PartBreak.Play();
		}
	}

	public void OnCollisionEnter(Collision col) {
		if (col.gameObject.GetComponent<CuteCharacters>()) {
			Break();
			col.gameObject.GetComponent<CuteCharacters>().DamagesReceived(70, gameObject);
		} else if (col.gameObject.GetComponent<Copter>()) {
			col.gameObject.GetComponent<Copter>().Damage(10);
			Break();
		}  else {
			StuckInGround = true;
			Break();
		transform.position = new Vector3 (transform.position.x, 0.25f, transform.position.z);
		}
	}
	
	public void ForceFall(bool calledfromshake = false) {
		if (!fallen) {
			if (!calledfromshake) {
				blink = 1;
			}
			enabled = true;
			myBodyIsReady.useGravity = true;
			myBodyIsReady.isKinematic = false;
			fallen = true;
			if (!playedbreaksound) {
				Sound.Manager.IceBreak.Play();
				playedbreaksound = true;
			}
		}
	}

	public void Shake() {
		// A shake of -1 means never shaken, so repeated calls do not restart the tremble.
		if (shake == -1 && !fallen) {
			enabled = true;
			shake = 0.3f;
		}
	}
}
