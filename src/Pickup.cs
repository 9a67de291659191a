using UnityEngine;
 
[RequireComponent(typeof(GridObject))] 
/// <summary> Lets a Player pick up this gameObject, triggering its effect. </summary>
public class Pickup : MonoBehaviour, IPoolableComponent {

	public PickupEffect effect;
	public ParticleSystem ParticleSystem;

	public int value = 1;

	public GridObject gridObject { get; private set; }

	private bool playerCanPickUp = true;
	public bool PlayerCanPickUp {
		get { return playerCanPickUp; }
	}

	private bool pickedUp;
	public bool PickedUp {
		get { return pickedUp; }
	}

	private Animator animator;

	private void Awake () {
		animator = GetComponent<Animator>();

		gridObject = GetComponent<GridObject>();

		if (GetComponent<Collider>() == null) {
			Debug.LogError("No collider on Pickup, nothing can interact with this! " + this, transform);
		}
	}

	private void OnTriggerEnter(Collider other) {
		// Once picked up, later trigger hits are ignored, so one pickup can't be granted twice
		// during the two-second disable delay.
		if (PickedUp) { return; }

		var player = other.GetComponent<Player>();
		if (player == null) { return; }

		if (PlayerCanPickUp) {
			PickedUpBy(player);
		}
	}

	public void PickedUpBy (Player player) {
		if (animator) {
			animator.SetTrigger("pick up");
		}

		// Set before granting the effect so a re-entrant trigger during player.Pickup is already
		// blocked.
		pickedUp = true;

		// Give this pickup to the player, granting its effect.

		if (player != null) {
			player.Pickup(this);
		}

		// Disable this pickup after two seconds, to give enough time for anims.

		gridObject.Invoke("BecomePoolableAndDisableComponents", 2.0f);
	}

	public void BecomePoolableAndDisable () {}

	public void BecomeActiveFromPool () {
		// Pooled instances must reset state here because Awake does not run again on reuse.
		pickedUp = false;
		value = 1;

		if (animator != null) {
			animator.SetTrigger("pool");
		}
	}

	public void EmitParticles (int count) {
		ParticleSystem.Emit(count);
	}
}
