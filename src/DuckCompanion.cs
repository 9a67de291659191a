/*
 * Drives a duck companion that follows its owner, picks a Health in the owner's room, flies onto
 * it and damages it, then leaves after a per-room number of attacks. SpawnAtOwner starts
 * HuntRoutine, which periodically fills _targetHealth through TryGetTarget. Update moves toward
 * that target or the follow point and calls Attack on arrival. Attack starts AttackRoutine, whose
 * _isAttacking flag pauses Update. Once the budget reaches zero, Exit sets _isExiting and
 * schedules pooling by Invoke, which SpawnAtOwner or pooling cancels.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Attack))]
public class DuckCompanion : CompanionBase, IPoolable
{
    [SerializeField]
    [Header("Duck settings")]
    private Animator animator;

    /// <summary>
    /// Attacks allowed per room; copied into _attacksRemaining on spawn and on leaving the pool.
    /// </summary>
    [SerializeField]
    private int _attacksPerRoom = 1;

    private Health _targetHealth;

    [Range(0f, 2f)]
    [Tooltip("Duration in seconds to pause Update while attacking.")]
    [SerializeField]
    private float _attackDuration = 0.8f;

    [Range(0f, 4f)]
    [Tooltip("Duration in seconds to wait after entering a room before seeking coins.")]
    [SerializeField]
    private float _enterRoomWaitTime = 2f;

    [Tooltip("Duration in seconds to wait before checking for new coins after find no coins.")]
    [Range(0f, 4f)]
    [SerializeField]
    private float _tryAgainWaitTime = 2f;

    [Tooltip("Duration in seconds to wait before pooling after doing the final attack.")]
    [SerializeField]
    private float _poolAfterExitDuration = 1.5f;

    /// <summary>
    /// While true, Update does nothing; AttackRoutine sets it for _attackDuration seconds.
    /// </summary>
    private bool _isAttacking;
    /// <summary>
    /// Set by Exit and cleared on spawn or on leaving the pool; while set, the duck stops moving
    /// and waits to be pooled.
    /// </summary>
    private bool _isExiting;


    private int _attacksRemaining;
    /// <summary>
    /// Cached candidates from the owner's room; ClearTarget sets it to null so the next
    /// TryGetTarget rescans the room.
    /// </summary>
    private List<Health> _allHealths = new List<Health>();

    protected virtual void Update()
    {
        if (!_owner)
        {
            return;
        }

        if (_isAttacking || _isExiting)
        {
            return;
        }

        // While the owner's grid row is negative, the duck stays where it is and neither moves nor
        // attacks.
        if (_owner.gridPos.y < 0)
        {
            return;
        }

        if (_targetHealth)
        {
            // A dead or pooled target is dropped and a new one is picked in the same frame, before
            // movement is computed.
            if (_targetHealth.dead || _targetHealth.gridObject.poolable)
            {
                ClearTarget();
                TryGetTarget();
            }
        }

        var targetWorldPos = _targetHealth ?
            _targetHealth.transform.position :
            _owner.transform.position + _followOffset;


        //Fast start, slower end
        float lerpDist = Vector3.Distance(transform.position, targetWorldPos) * _lerpSpeed * Time.deltaTime;

        float constDist = _flySpeed * Time.deltaTime;
        // Far away, the constant step is the smaller one; near the target, the proportional step
        // is. For example, distance 10, _lerpSpeed 5, _flySpeed 8 and deltaTime 0.02 give a lerp
        // step of 1.0 and a constant step of 0.16, so the duck moves 0.16; at distance 0.05 the
        // lerp step is 0.005.
        float moveDist = Mathf.Min(lerpDist, constDist);
        // Below a 0.01 step the duck snaps onto the target; with _flySpeed or _lerpSpeed at zero
        // it snaps on the first frame.
        if (moveDist > 0.01f)
        {
            transform.rotation = Quaternion.LookRotation(targetWorldPos - transform.position);
            transform.position = Vector3.MoveTowards(transform.position, targetWorldPos, moveDist);
        }
        else
        {
            transform.position = targetWorldPos;

            // Attack is reached only here, and _isAttacking then blocks Update until AttackRoutine
            // ends, so one arrival gives one hit.
            if (_targetHealth)
            {
                //Arrived at target. Attack it.
                Attack();
            }
        }
    }

    /// <summary>
    /// Restarts the hunt with a cleared target. CancelInvoke drops a pooling call scheduled by
    /// Exit, so a duck that was leaving joins the new room instead.
    /// </summary>
    public override void SpawnAtOwner(Player player)
    {
        base.SpawnAtOwner(player);
        Hunt();
        _isExiting=false;
        // Each room brings a full attack budget, also to a duck that spent it and was exiting.
        _attacksRemaining = _attacksPerRoom;
        this.animator.SetTrigger("fly");
        this.CancelInvoke();
    }

    public override void RemoveOwner()
    {
        base.RemoveOwner();
    }

    private void Attack()
    {
        this.attack.DoDamage(_targetHealth);
        this.animator.SetTrigger("attack");
        StartCoroutine("AttackRoutine");
        // The decrement follows StartCoroutine, but AttackRoutine reads the count only after its
        // wait, so it sees the new value; with one attack per room the count goes from 1 to 0 and
        // the duck exits.
        _attacksRemaining--;
    }

    /// <summary>
    /// Stopping by name before starting keeps a single HuntRoutine running when SpawnAtOwner is
    /// called again.
    /// </summary>
    private void Hunt()
    {
        ClearTarget();
        StopCoroutine("HuntRoutine");
        StartCoroutine("HuntRoutine");
    }

    private void Exit() {
        _isExiting = true;
        this.animator.SetTrigger("exit");
        // The named call pools this duck after _poolAfterExitDuration seconds, unless SpawnAtOwner
        // or pooling cancels it first.
        Invoke("BecomePoolableAndDisableComponents", _poolAfterExitDuration);
    }

    private void ClearTarget()
    {
        _allHealths = null;
        _targetHealth = null;
    }

    //Return true if target acquired
    private bool TryGetTarget()
    {
        if (!_owner)
        {
            Debug.LogError("missing ref to owner!");
        }

        bool success = false;
        // The room is scanned only when the cache is null or empty; otherwise the cached list is
        // reused as it is.
        if (_allHealths == null || _allHealths.Count == 0)
        {
            // Takes the Health of every grid object in the owner's room, skipping objects without
            // one and any BlockerHealth.
            _allHealths = _owner.
                room.
                gridObjects
                .SelectNotNull(x => x.GetComponent<Health>())
                .Where(x => !(x is BlockerHealth))
                .ToList();
            if (_allHealths.Count == 0)
            {
                _targetHealth = null;
                return false;
            }
            else
            {
                // The owner's own Health is removed so the duck does not target its player. This
                // can leave the list empty, which makes the method return false.
                _allHealths.Remove(_owner.health);
            }

        }
        //Find all healths with attack components. Go for the first one.
        var enemies = _allHealths.Where(x => x.GetComponent<Attack>() != null).ToList();
        // A Health with an Attack component is preferred; otherwise the first remaining Health in
        // list order is taken.
        if (enemies.Count > 0)
        {
            _targetHealth = enemies.First();
            success = true;
        }
        else if (_allHealths.Count > 0)
        {
            _targetHealth = _allHealths.First();
            success = true;
        }
        if (!success)
        {
            _targetHealth = null;
        }

        return success;
    }

    //Keep trying to find a target. Wait a little after entering room.
    private IEnumerator HuntRoutine()
    {
        yield return new WaitForSeconds(_enterRoomWaitTime);
        while (true)
        {
            // Stops for good once the owner is gone; a later SpawnAtOwner starts a new one.
            if (_owner == null)
            {
                yield break;
            }
            var room = _owner.room;
            if (room == null)
            {
                // With no room, or an inactive one, the routine polls every 3 seconds instead of
                // calling TryGetTarget, which reads the owner's room.
                yield return new WaitForSeconds(3f);
                continue;
            }

            //No room! 
            if (!room.isActiveAndEnabled)
            {
                yield return new WaitForSeconds(3f);
                continue;
            }
            // Each pass tries only when no target is held; both branches wait _tryAgainWaitTime,
            // then one more frame, before checking again.
            if (_targetHealth == null)
            {
                TryGetTarget();
                yield return new WaitForSeconds(_tryAgainWaitTime);
            }
            else
            {
                //Wait for a while before trying again even if success.
                yield return new WaitForSeconds(_tryAgainWaitTime);
            }

            yield return null;
        }
    }

    private IEnumerator AttackRoutine()
    {
        _isAttacking = true;
        yield return new WaitForSeconds(_attackDuration);
        _isAttacking = false;
        // Exit needs the count at exactly zero, which is reached after the last budgeted attack.
        if (_attacksRemaining == 0) {
            Exit();
        }
    }

    /// <summary>
    /// Stops both routines and cancels invokes before the base pooling step, so no pooling call
    /// scheduled by Exit fires later on a pooled duck.
    /// </summary>
    public override void BecomePoolableAndDisableComponents()
    {
        StopCoroutine("HuntRoutine");
        StopCoroutine("AttackRoutine");
        _targetHealth = null;
        _allHealths = null;
        _isAttacking = false;
        CancelInvoke();
        base.BecomePoolableAndDisableComponents();
    }

    public override void BecomeActiveFromPool()
    {
        base.BecomeActiveFromPool();
        // Resets the animator to flying and clears the exiting state left by Exit.
        animator.SetTrigger("fly");
        _isExiting = false;
        // The attack budget is refilled on leaving the pool, and again by SpawnAtOwner in each room.
        _attacksRemaining = _attacksPerRoom;
    }
}
