/*
 * Tracks hearts for a grid object and turns incoming attacks into damage, blocking, knockback,
 * death or temporary invincibility. DamageHealth is the central path. It applies cheat overrides,
 * skips dead or invincible targets and lowers hearts. It then either runs the death sequence or
 * applies knockback, raises the hurt events and starts invincibility frames. The death sequence
 * covers animation, quest events, removal from the room and a delayed pool disable. Invincibility
 * runs as a coroutine started by name that flashes every child renderer and restores the captured
 * materials afterwards. The maximum comes from a tiered value at the current tier, and Awake, pool
 * activation and SetStats refill hearts to it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(GridObject))]
public class Health : TieredComponent, IPoolableComponent
{
    public delegate void BlockedAttackHandler(Health health, GridObject attacker, IntVector2 attackDir);
    public delegate void OnDeathHandler(Health health, GridObject attacker);
    public delegate void OnHealthChangedHandler(Health health, GridObject attacker, int healthChangedAmount);
    public delegate void OnHurtHandler();
    public delegate void OnKnockedBackHandler(Health health, GridObject attacker);

    [Header("Runtime Values")]
    [ReadOnly]
    public bool dead;

    [SerializeField]
    [ReadOnly]
    private bool invincible;

    /// <summary>
    /// Set by CancelTemporaryInvincibility; the flashing loop ends at its next check. Cleared when
    /// each invincibility starts and ends.
    /// </summary>
    private bool cancelInvincibility;

    /// <summary>
    /// Disabled when this object dies and re-enabled on pool activation.
    /// </summary>
    [Tooltip("If the health collider is a very specific collider, drag it in here. Otherwise we just try the first collider we can find on this object and its children.")]
    public Collider healthTrigger;

    public bool immuneToKnockback;
    /// <summary>
    /// Read relative to the object's facing, so these turn with it. A boss with any of them set
    /// counts toward the shield quest when defeated.
    /// </summary>
    public bool InvincibleFromFront;
    public bool InvincibleFromLeft;
    public bool InvincibleFromRight;
    public bool InvincibleFromBack;

    private Animator animator;
    private Movement movement;

    /// <summary>
    /// Kept between 0 and MaxHearts by damage and healing.
    /// </summary>
    [ReadOnly]
    public int hearts = 1;

    /// <summary>
    /// Each child renderer mapped to the material it had before flashing, so the restore can put it
    /// back.
    /// </summary>
    private Dictionary<Renderer, Material> invincibilityMaterials = new Dictionary<Renderer, Material>();

    [Header("Health")]
    [SerializeField]
    protected bool canBeAttacked = true;

    /// <summary>
    /// When false, a hit that would kill leaves the object at 1 heart instead.
    /// </summary>
    public bool canDie = true;

    [Tooltip("How long after this character is 'dead' will it totally despawn?")]
    public float deathWaitTime = 0.8f;

    [Tooltip("The length of time which this Health becomes invincible after taking damage.")]
    public float invincibilityTimer = 0.25f;

    [SerializeField]
    private TieredInt _maxHearts = new TieredInt(1);

    public bool showInvincibleFrames = true;

    public event OnDeathHandler OnDeath;
    public event OnKnockedBackHandler OnKnockedBack;
    public event OnHealthChangedHandler OnHealthChanged;
    public event OnHurtHandler OnHurt;
    public event BlockedAttackHandler OnBlockedAttack;

    public GridObject gridObject { get; private set; }
    /// <summary>
    /// Recomputed on every read from the tier, so a tier change moves the cap without refilling
    /// hearts.
    /// </summary>
    public int MaxHearts => _maxHearts.GetValueAtTier(GetTier());
    public bool isInvincible => invincible;

    private void HealthChanged(Health health, GridObject attacker, int healthChangedAmount)
    {
        if (OnHealthChanged != null)
        {
            OnHealthChanged(health, attacker, healthChangedAmount);
        }
    }

    private void Hurt()
    {
        if (OnHurt != null)
        {
            OnHurt();
        }
    }

    private void BlockedAttack(Health health, GridObject attacker, IntVector2 attackDir)
    {
        if (OnBlockedAttack != null)
        {
            OnBlockedAttack(health, attacker, attackDir);
        }
    }

    private void Awake()
    {
        // Fills hearts from the tier in effect at Awake; SetStats refills again later.
        hearts = MaxHearts;
        invincible = false;
        animator = GetComponent<Animator>();
        gridObject = GetComponent<GridObject>();
        movement = GetComponent<Movement>();
        if (healthTrigger == null)
        {
            healthTrigger = GetComponentInChildren<Collider>();
            // Objects whose name starts with an underscore skip the missing-trigger warning.
            if (healthTrigger == null && !gameObject.name.StartsWith("_"))
            {
                Debug.LogWarning("Health Trigger not found for " + this);
            }
        }
    }

    private void Start()
    {
    }

    public virtual bool CanBeAttackedBy(Attack attack = null)
    {
        return canBeAttacked;
    }

    public bool IsInvincibleFromDirection(IntVector2 attackDir)
    {
        // The negated attack direction is taken relative to facing. Up, right, left and down
        // select the front, right, left and back flags. Any other result, such as a zero vector,
        // is never protected.
        IntVector2 relativeDir = (-attackDir).RelativeTo(gridObject.facingDirection);
        if (relativeDir == IntVector2.up) return InvincibleFromFront;
        if (relativeDir == IntVector2.right) return InvincibleFromRight;
        if (relativeDir == IntVector2.left) return InvincibleFromLeft;
        if (relativeDir == IntVector2.down) return InvincibleFromBack;
        return false;
    }

    public bool TryBlockAttackFromDirection(GridObject attacker, IntVector2 attackDir)
    {
        // Same mapping as IsInvincibleFromDirection, but with no attacker nothing is blocked, and
        // a block raises OnBlockedAttack.
        if (attacker == null) return false;

        bool blocked = false;
        IntVector2 relativeDir = (-attackDir).RelativeTo(gridObject.facingDirection);
        if (relativeDir == IntVector2.up)
            blocked = InvincibleFromFront;
        else if (relativeDir == IntVector2.right)
            blocked = InvincibleFromRight;
        else if (relativeDir == IntVector2.left)
            blocked = InvincibleFromLeft;
        else if (relativeDir == IntVector2.down)
            blocked = InvincibleFromBack;

        if (blocked)
        {
            BlockedAttack(this, attacker, attackDir);
        }
        return blocked;
    }

    public void ReceiveHealth(int healAmount)
    {
        // Dead objects cannot heal. Otherwise hearts cap at MaxHearts, but the event reports the
        // requested amount: at 2 of 3 hearts, healing 5 reaches 3 and reports 5.
        if (dead) return;

        hearts = Mathf.Min(hearts + healAmount, MaxHearts);
        HealthChanged(this, null, healAmount);
    }

    public void SetDummyInvincible()
    {
        invincible = true;
    }

    public void DamageHealth(Attack attack, int damage, bool shouldKnockback, bool ignoreInvicibility = false)
    {
        // NoDamage zeroes player hits below 10 outside tutorials; a hit of 10 or more still lands.
        if (CheatsManager.GetSwitch(CheatSwitchType.NoDamage) && gridObject.type == GridObjectType.Player && !TutorialManager.IsTutorialInProgress && damage < 10)
        {
            damage = 0;
        }
        if (CheatsManager.GetSwitch(CheatSwitchType.OneHitKill))
        {
            if (gridObject.type == GridObjectType.Monster || gridObject.type == GridObjectType.Boss)
            {
                // 99 is meant to exceed any monster's hearts so that one hit kills.
                damage = 99;
            }
        }

        // Monsters in an inactive room ignore all damage, before any flag or event.
        if (gridObject.type == GridObjectType.Monster && gridObject.room != null && !gridObject.room.roomActive)
            return;

        if (gridObject.type == GridObjectType.Player)
        {
            // Set before the dead and invincibility checks, so a hit ignored below still marks the
            // player as hit in this room.
            Singleton<PlayerManager>.Instance.BeHitInRoom = true;
        }

        GridObject attacker = null;
        if (attack)
        {
            attacker = attack.gridObject;
        }

        if (dead) return;
        // ignoreInvicibility lets a hit land during invincibility frames; dead objects never take
        // it.
        if (invincible && !ignoreInvicibility) return;

        if (attack != null)
        {
            // Only attacks that get past the dead and invincibility checks reset the attacker's
            // cooldown.
            attack.ResetCooldown();
        }

        if (gridObject.type == GridObjectType.Boss && hearts == MaxHearts)
        {
            // Fires only on a boss's first hit taken at full hearts.
            RecordingManager.TakeThumbnail();
        }

        // With 3 hearts and damage 5, hearts fall to -2 and clamp to 0. A negative damage heals,
        // but never above MaxHearts.
        hearts -= damage;
        hearts = Mathf.Clamp(hearts, 0, MaxHearts);

        if (gridObject.type == GridObjectType.Monster || gridObject.type == GridObjectType.Boss)
        {
            // Counts hits from the player or from a projectile whose launcher's owner is the
            // player.
            if (attack != null && (attack.gridObject.type == GridObjectType.Player || attack.gridObject.type == GridObjectType.Projectile && ((Projectile)attack.gridObject).launcher.owner.type == GridObjectType.Player))
            {
                Singleton<PlayerManager>.Instance.AttackInRoom = true;
            }
        }

        if (hearts <= 0 && canDie)
        {
            dead = true;
            if (healthTrigger != null)
            {
                // Disabling the trigger is tied to death here; pool activation turns it back on.
                healthTrigger.enabled = false;
            }
            if (animator && animator.isInitialized)
            {
                animator.SetTrigger("die");
                // The attack's custom death effect picks the animation, with DEFAULT when there is
                // no attack.
                int deathType = (int)(attack ? attack.CustomDeathEffectType : CustomDeathEffectType.DEFAULT);
                animator.SetInteger("death type", deathType);
            }

            if (gridObject.type == GridObjectType.Monster || gridObject.type == GridObjectType.Boss)
            {
                Player player = Singleton<PlayerManager>.Instance.CurrentPlayer;
                // Quest events count only when the current player is in the dying object's room.
                if (player != null && player.room == gridObject.room)
                {
                    QuestsManager.HandleQuestEvent(new QuestEvent(gridObject.type == GridObjectType.Monster ? QuestEventType.DefeatMonster : QuestEventType.DefeatBoss, gridObject, 1));
                    if (attack != null && attack.CustomDeathEffectType == CustomDeathEffectType.PITFALL && gridObject.type == GridObjectType.Monster)
                    {
                        QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatMonsterDrop, gridObject, 1));
                    }

                    // Killing the same id as the last kill clears DefeatMonsterNotSame progress;
                    // any other id advances it. Either way this id becomes the last kill.
                    if (Singleton<PlayerManager>.Instance.LastKillMonster == gridObject.id)
                    {
                        QuestsManager.ClearQuestsProgress(QuestClearType.None, QuestEventType.DefeatMonsterNotSame);
                    }
                    else
                    {
                        QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatMonsterNotSame, gridObject, 1));
                    }
                    Singleton<PlayerManager>.Instance.LastKillMonster = gridObject.id;

                    if (gridObject.name == "Slime Enemy" || gridObject.name == "Big Slime Enemy")
                    {
                        if (!Singleton<PlayerManager>.Instance.StepMucus)
                        {
                            QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatSlime, gridObject, 1));
                        }
                    }

                    if (attack != null && attack.gridObject.type == GridObjectType.Projectile && ((Projectile)attack.gridObject).launcher.owner.type == GridObjectType.Player)
                    {
                        QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.SpecialRoleSnipMonster, gridObject, 1));
                    }

                    if (gridObject.type == GridObjectType.Boss)
                    {
                        if (InvincibleFromFront || InvincibleFromBack || InvincibleFromLeft || InvincibleFromRight)
                        {
                            QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatBossShield, gridObject, 1));
                        }
                        if (!Singleton<PlayerManager>.Instance.BossAttack)
                        {
                            QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatBossNoAttack, gridObject, 1));
                        }
                    }

                    // This runs before RemoveFromRoom, so the enemy count is taken while the dying
                    // monster may still be in the room's list. A count of 1 then means it is the
                    // last one.
                    if (Singleton<LevelDirector>.Instance.GetCurrentRoom().hasBoss)
                    {
                        Room room = Singleton<LevelDirector>.Instance.GetCurrentRoom();
                        if (room.environmentTheme.themeName == "Witch")
                        {
                            IEnumerable<GridObject> enemies = room.gridObjects.Where(x => x.type == GridObjectType.Monster || x.type == GridObjectType.Boss);
                            if (gridObject.type == GridObjectType.Monster && enemies.Count() == 1)
                            {
                                QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.DefeatBossWitchRat, gridObject, 1));
                            }
                        }
                    }
                }
            }

            if (CameraManager.instance)
            {
                CameraManager.instance.Shake(gridObject is Player ? CameraShakeType.PlayerDied : CameraShakeType.EnemyDied);
            }

            // Order matters: OnDeath listeners run while the object is still in its room. It is
            // then removed, and pooled after deathWaitTime seconds through a named Invoke on the
            // GridObject.
            DieFromAttacker(attacker);
            gridObject.RemoveFromRoom();
            gridObject.Invoke("BecomePoolableAndDisableComponents", deathWaitTime);
        }
        else
        {
            // Knockback needs an attacker, movement, no immunity and a request from the caller.
            if (shouldKnockback && !immuneToKnockback && movement != null && attacker != null)
            {
                if (attacker && attacker.GetComponent<Projectile>() != null)
                {
                    // A projectile pushes the target one cell along the projectile's facing.
                    movement.TryMoveTo(gridObject.gridPos + attack.gridObject.facingDirection, false, false);
                }
                else
                {
                    // Other attackers push the target one cell away from them, then it turns
                    // toward them. With the target at (2,2) and the attacker at (1,2), it tries
                    // (3,2) and rotates toward (-1,0).
                    movement.TryMoveTo(gridObject.gridPos - attacker.gridPos + gridObject.gridPos, false, false);
                    movement.TryRotateTo(attacker.gridPos - gridObject.gridPos, true);
                }

                if (attack.gridObject.type == GridObjectType.Player)
                {
                    if (gridObject.type == GridObjectType.Monster || gridObject.type == GridObjectType.Boss)
                    {
                        QuestsManager.HandleQuestEvent(new QuestEvent(QuestEventType.SpecialRoleRepelMonster, gridObject, 1));
                    }
                }
                KnockbackFromAttacker(attacker);
            }

            // Listeners get the damage as a negative change.
            HealthChanged(this, attacker, -damage);
            Hurt();
            if (animator && animator.isInitialized)
            {
                animator.SetTrigger("hurt");
            }
            if (CameraManager.instance)
            {
                CameraManager.instance.Shake(gridObject is Player ? CameraShakeType.PlayerHurt : CameraShakeType.EnemyHurt);
            }
            // Every hit that is survived starts the invincibility anew.
            BecomeTemporarilyInvincible();
        }

        // Only an object that cannot die reaches this with 0 hearts, because the death branch
        // requires canDie. ReceiveHealth(1) then puts it back at one heart and raises
        // OnHealthChanged a second time.
        if (hearts <= 0 && !canDie)
        {
            ReceiveHealth(1 - hearts);
        }
    }

    protected virtual void DieFromAttacker(GridObject attacker)
    {
        if (OnDeath != null)
        {
            OnDeath(this, attacker);
        }
    }

    private void KnockbackFromAttacker(GridObject attacker)
    {
        if (OnKnockedBack != null)
        {
            OnKnockedBack(this, attacker);
        }
    }

    public void BecomeTemporarilyInvincible()
    {
        // Uses the inspector setting for whether the renderers flash.
        BecomeTemporarilyInvincible(showInvincibleFrames);
    }

    public void BecomeTemporarilyInvincible(bool invincibilityFramesOverride)
    {
        cancelInvincibility = false;
        // A new invincibility replaces a running one, whose flash is undone first.
        StopCoroutine("BecomeInvincible");
        RestoreInvincibilityMaterials();
        // Started by name so that the StopCoroutine call above can end an earlier run.
        StartCoroutine("BecomeInvincible", invincibilityFramesOverride);
    }

    public void CancelTemporaryInvincibility()
    {
        cancelInvincibility = true;
    }

    /// <summary>
    /// Keeps the object invincible for at least invincibilityTimer seconds, flashing the renderers
    /// if asked. Cancellation only ends the flashing loop; the unflashed wait runs to the end.
    /// </summary>
    private IEnumerator BecomeInvincible(bool invincibilityFrames)
    {
        invincible = true;
        if (invincibilityFrames)
        {
            // t counts the time waited, 0.12 s a pass. The first pass flips visible to false, so
            // the flash material shows first.
            float t = 0f;
            bool visible = true;
            CaptureInvincibilityMaterials();
            Material invincibilityMat = EffectsManager.instance.GetEffectMaterial(gridObject is Player ? EffectMaterialType.InvincibilityPlayer : EffectMaterialType.InvincibilityEnemy);
            // With a timer of 0.25, passes end at t 0.12 (flash), 0.24 (normal) and 0.36 (flash).
            // The loop exits after about 0.36 s of waiting, then restores the materials.
            while (t < invincibilityTimer && !cancelInvincibility)
            {
                t += 0.12f;
                visible = !visible;
                foreach (Renderer r in invincibilityMaterials.Keys)
                {
                    if (r != null)
                    {
                        r.material = visible ? invincibilityMaterials[r] : invincibilityMat;
                    }
                }
                yield return new WaitForSeconds(0.12f);
            }
            RestoreInvincibilityMaterials();
        }
        else
        {
            yield return new WaitForSeconds(invincibilityTimer);
        }
        cancelInvincibility = false;
        invincible = false;
    }

    private void CaptureInvincibilityMaterials()
    {
        // Clears first, so only the current renderers are remembered and a renderer cannot be
        // added twice.
        invincibilityMaterials.Clear();
        foreach (Renderer r in GetComponentsInChildren<Renderer>())
        {
            invincibilityMaterials.Add(r, r.material);
        }
    }

    private void RestoreInvincibilityMaterials()
    {
        // Skips destroyed renderers, and clears the map at the end so that a second restore does
        // nothing.
        foreach (Renderer r in invincibilityMaterials.Keys)
        {
            if (r != null)
            {
                r.material = invincibilityMaterials[r];
            }
        }
        invincibilityMaterials.Clear();
    }

    public void BecomePoolableAndDisable()
    {
        // Puts back materials a flash left behind and cancels Invoke calls scheduled on this
        // component.
        RestoreInvincibilityMaterials();
        CancelInvoke();
    }

    public void BecomeActiveFromPool()
    {
        // Revives the object at full hearts, with no invincibility and its trigger enabled again.
        hearts = MaxHearts;
        dead = false;
        invincible = false;
        if (healthTrigger != null)
        {
            healthTrigger.enabled = true;
        }
    }

    public override void SetStats(TieredStats stats)
    {
        base.SetStats(stats);
        // Refills hearts to the maximum for the tier just set.
        hearts = MaxHearts;
    }
}
