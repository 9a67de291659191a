/*
 * A trigger tile that reacts to grid objects entering it. Sticky tiles attach themselves to the
 * mover's Movement, and damage tiles hit objects of the other side through the sibling Attack.
 * Tiles flagged to die when stepped on then run Die. Die raises the death quest event, plays the
 * die trigger, sound and visual effect, and schedules the grid object's pooling after
 * deathWaitTime. CanBeReplacedBy ranks tile types when one tile would take another's place.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(Collider), typeof(Rigidbody))]
public class EffectTile : MonoBehaviour, IPoolableComponent {
    public EffectTileType type;
    [FormerlySerializedAs("decorationDiesWhenSteppedOn")]
    public bool diesWhenSteppedOn;
    public bool diesImmediately;
    public GridObjectSoundEffect DeathSFX;
    public VFXObject DeathVFX;
    [ReadOnly]
    public GridObject spawner;

    private GridObject gridObject;
    /// <summary>
    /// Set by Die so later entries are ignored; cleared when the tile is taken from the pool.
    /// </summary>
    private bool dead;

    private Animator animator;

    public float deathWaitTime = 0.35f;

    public Collider collider { get; private set; }

    void Awake() {
        animator = GetComponent<Animator>();
        collider = GetComponent<Collider>();
        gridObject = GetComponent<GridObject>();
        if (animator) {
            animator.SetTriggerIfExists("idle");
        }
    }

    // Use this for initialization
    void Start() {

    }

    void OnTriggerEnter(Collider other) {
        if (dead || !enabled) {
            return;
        }

        GridObject go = other.GetComponent<GridObject>();

        // Skips colliders without a GridObject, the object that spawned this tile, and objects
        // immune to this tile type.
        if (go == null || (spawner != null && go == spawner) || go.effectTileImmunities.Contains(type)) {
            return;
        }

        // Player effect tiles can harm the monster, and monster effect tiles can harm the player
        if (go.type == GridObjectType.Monster && type == EffectTileType.MonsterCreatedDamage || go.type == GridObjectType.Player && type == EffectTileType.PlayerCreatedDamage) {
            return;
        }

        if (type == EffectTileType.Sticky && go.movement != null) {
            go.movement.stuckInTile = this;

            if (animator) {
                animator.SetTriggerIfExists("stuck");
            }
        } else if (type == EffectTileType.PlayerCreatedDamage || type == EffectTileType.MonsterCreatedDamage) {
            if (go.health != null) {
                Attack attack = GetComponent<Attack>();
                attack.DoDamage(go.health);
            }
        }

        // Only objects with a Movement consume the tile, so a stationary overlapping object leaves
        // it alive.
        if (go.movement != null && diesWhenSteppedOn) {
            Die();
        }
    }

    public void Die() {
        dead = true;
        GetComponent<GridObject>().SendDeathQuestEvent();
        // Delayed with Invoke so the die animation has deathWaitTime to play before the grid
        // object is pooled.
        gridObject.Invoke("BecomePoolableAndDisableComponents", deathWaitTime);

        Animator animator = GetComponent<Animator>();
        if (animator != null) {
            animator.SetTriggerIfExists("die");
        }

        if (DeathSFX != null && DeathSFX.HasClip && SoundEffectManager.Instance) {
            // The sound is given the tile's grid row.
            SoundEffectManager.Instance.PlayEffect(DeathSFX, gridObject.gridPos.y);
        }

        if (DeathVFX != null) {
            VFXObject vfx = ResourcesManager.InstantiatePoolable<VFXObject>(DeathVFX);
            vfx.transform.position = transform.position;
        }
    }

    public void BecomePoolableAndDisable() {
        CancelInvoke();
    }

    public void BecomeActiveFromPool() {
        dead = false;
        // Such tiles die as soon as they are reused, so they show only the death animation, sound
        // and effect.
        if (diesImmediately) {
            if (animator) {
                animator.SetTriggerIfExists("die");
            }
            Die();
        } else {
            if (animator) {
                animator.SetTriggerIfExists("idle");
            }
            if (gridObject.room) {
                gridObject.room.CheckOutOfBounds(gridObject);
            }

        }
    }

    /// <summary>
    /// Decorations give way to any tile. Sticky and slippery tiles give way only to damage tiles,
    /// and each damage type gives way only to the other side's damage. A tile of the same type
    /// replaces nothing except decorations and unlisted types.
    /// </summary>
    public bool CanBeReplacedBy(EffectTile otherTile) {
        switch (type) {
            case EffectTileType.Decoration:
                return true;
            case EffectTileType.Sticky:
            case EffectTileType.Slippery:
                return otherTile.type == EffectTileType.MonsterCreatedDamage || otherTile.type == EffectTileType.PlayerCreatedDamage;
            case EffectTileType.MonsterCreatedDamage:
                return otherTile.type == EffectTileType.PlayerCreatedDamage;
            case EffectTileType.PlayerCreatedDamage:
                return otherTile.type == EffectTileType.MonsterCreatedDamage;
            default:
                // Unlisted types log a warning and count as replaceable.
                Debug.LogWarning("Unknown Efffect tile type: " + type);
                return true;
        }
    }
}
