/*
 * Watches colliders entering a pit area and hands them to the PitfallAttack found on a parent
 * object. If the pit is perilous it damages everyone inside the attack's triggers; otherwise it
 * starts the fall. Victims are filtered by the player and enemy flags.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class PitfallTrigger : AttackTrigger, IPoolableComponent {
	public bool TriggeredByPlayer = true;
	public bool TriggeredByEnemies = false;

    public Collider collider { get; private set; }

	PitfallAttack attack;

	void Awake () {
        attack = GetComponentInParent<PitfallAttack>();
        collider = GetComponent<Collider>();
        if (!attack) {
        	Debug.LogError("No PitfallAttack found in parents of this PitfallTrigger!", transform);
        	// Without a parent attack the trigger disables itself, so later trigger events cannot
        	// reach the null reference.
        	collider.enabled = false;
        	return;
        }

        collider.enabled = true;
	}

	void Start () {
		
	}

    void OnTriggerEnter(Collider other) {
        Health victim = GetVictimFromCollider(other);
        if (victim != null) {
            if (attack.IsPerilous) {
                // Damages every victim in all of the attack's triggers, not only the one that
                // entered.
                attack.DoAttack();
            }
            else {
                attack.BeginFall();
            }
        }
    }

    protected override Health GetVictimFromCollider(Collider other) {
        Health health = base.GetVictimFromCollider(other);

        bool isValidCollider = false;

        // is player and triggered by player?
        if (TriggeredByPlayer && other.GetComponent<Player>()) {
            isValidCollider = true;
        }
        // is enemy and triggered by enemies?
        else if (TriggeredByEnemies && !other.GetComponent<Player>()) {
            isValidCollider = true;
        }

        // is this entity not valid for collision triggers?
        if (!isValidCollider) {
            return null;
        }
        else {
            return health;
        }
    }

    /// <summary>
    /// Pool hooks are empty here; the parent attack does the resetting.
    /// </summary>
    public void BecomePoolableAndDisable() {}
    public void BecomeActiveFromPool() {}
}
