/*
 * Drives a parrot companion that follows its owner and collects pickups in the owner's room for
 * it. SpawnAtOwner starts TreasureHuntRoutine, which periodically fills _targetPickup through
 * TryGetTarget, and Update flies toward that pickup or the follow point. On arrival, Update hands
 * the pickup to the owner, removes it from the cached list and picks the next one at once. It then
 * starts DiveRoutine, whose _isDiving flag pauses Update. The parrot has no attack budget and
 * stays until pooled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ParrotCompanion : CompanionBase, IPoolable
{
    [SerializeField]
    [Header("Parrot settings")]
    private Animator animator;

    private Pickup _targetPickup;
    /// <summary>
    /// Cache of the room's pickups; ClearTargets sets it to null so the next TryGetTarget refetches
    /// from the room.
    /// </summary>
    private List<Pickup> _allPickups;
    [Range(0f, 2f)]
    [Tooltip("Duration in seconds to pause when diving to pick up coin.")]
    [SerializeField]
    private float _diveTime = 0.8f;

    private bool _isDiving;

    [SerializeField]
    [Range(0f, 4f)]
    [Tooltip("Duration in seconds to wait after entering a room before seeking coins.")]
    private float _enterRoomWaitTime = 2f;

    [Tooltip("Duration in seconds to wait before checking for new coins after find no coins.")]
    [Range(0f, 4f)]
    [SerializeField]
    private float _tryAgainWaitTime = 2f;

    protected virtual void Update()
    {
        if (!_owner)
        {
            return;
        }

        if (_isDiving)
        {
            return;
        }

        // A pickup that is already picked up or pooled is dropped and replaced within the same
        // frame.
        if (_targetPickup)
        {
            if (_targetPickup.PickedUp || _targetPickup.gridObject.poolable)
            {
                ClearTargets();
                TryGetTarget();
            }
        }

        var targetWorldPos = _targetPickup ?
            _targetPickup.transform.position :
            _owner.transform.position + _followOffset;


        //Fast start, slower end
        float lerpDist = Vector3.Distance(transform.position, targetWorldPos) * _lerpSpeed * Time.deltaTime;

        float constDist = _flySpeed * Time.deltaTime;
        // Same stepping as the duck. For example, distance 2, _lerpSpeed 5 and deltaTime 0.02 give
        // a 0.2 lerp step, which is taken when _flySpeed times deltaTime exceeds it; at distance
        // 0.05 the 0.005 step is under 0.01 and the parrot snaps.
        float moveDist = Mathf.Min(lerpDist, constDist);
        if (moveDist > 0.01f)
        {
            transform.rotation = Quaternion.LookRotation(targetWorldPos - transform.position);
            transform.position = Vector3.MoveTowards(transform.position, targetWorldPos, moveDist);
        }
        else
        {
            transform.position = targetWorldPos;

            if (_targetPickup)
            {
                // The next target is chosen before the dive starts, so after _diveTime seconds
                // Update flies straight on to it.
                _targetPickup.PickedUpBy(_owner);
                _allPickups.Remove(_targetPickup);
                TryGetTarget();
                animator.SetTrigger("dive");
                StartCoroutine("DiveRoutine");
            }
        }
    }

    public override void SpawnAtOwner(Player player)
    {
        base.SpawnAtOwner(player);
        // Besides the base placement, this clears old targets and restarts the hunt for the new
        // room.
        HuntTreasure();
    }

    public override void RemoveOwner()
    {
        base.RemoveOwner();
    }

    private void HuntTreasure()
    {
        ClearTargets();
        // Stopping by name first keeps only one TreasureHuntRoutine running.
        StopCoroutine("TreasureHuntRoutine");
        StartCoroutine("TreasureHuntRoutine");
    }

    private void ClearTargets()
    {
        _allPickups = null;
        _targetPickup = null;
    }

    //Return true if target acquired
    private bool TryGetTarget()
    {
        if (!_owner)
        {
            Debug.LogError("missing ref to owner!");
        }

        bool success = false;
        // A null or empty cache is refilled from the room, passing cullUnobtainable as false. If
        // nothing is found, the target is cleared and false is returned.
        if (_allPickups == null || _allPickups.Count == 0)
        {
            _allPickups = _owner.room.GetPickups(cullUnobtainable: false);
            if (_allPickups.Count == 0)
            {
                success = false;
            }
            else
            {
                // Picks the pickup whose grid row is closest to the owner's. With the owner on row
                // 3 and pickups on rows 1, 4 and 7, the distances are 2, 1 and 4, so row 4 wins;
                // ties keep list order because OrderBy is stable.
                _targetPickup = _allPickups.OrderBy(x => Mathf.Abs(x.gridObject.gridPos.y - _owner.gridPos.y)).First();
                success = true;
            }
        }
        else
        {
            // The cached list is reused without a rescan but re-sorted against the owner's current
            // row.
            _targetPickup = _allPickups.OrderBy(x => Mathf.Abs(x.gridObject.gridPos.y - _owner.gridPos.y)).First();
            success = true;
        }
        if (!success)
        {
            _targetPickup = null;
        }
        return success;
    }

    //Periodically tries to acquire a coin target. Waits a little after entering a room.
    private IEnumerator TreasureHuntRoutine()
    {
        yield return new WaitForSeconds(_enterRoomWaitTime);
        while (true)
        {
            if (_owner == null)
            {
                yield break;
            }
            var room = _owner.room;
            // With a missing or inactive room, the routine polls every 3 seconds without calling
            // TryGetTarget.
            if (room == null)
            {
                yield return new WaitForSeconds(3f);
                continue;
            }

            //No room! 
            if (!room.isActiveAndEnabled)
            {
                yield return new WaitForSeconds(3f);
                continue;
            }
            // Tries only when no pickup is held; both branches wait _tryAgainWaitTime and then one
            // frame.
            if (_targetPickup == null)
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
    /// <summary>
    /// Pauses only Update; the hunt routine keeps running during the dive.
    /// </summary>
    private IEnumerator DiveRoutine()
    {
        _isDiving = true;
        yield return new WaitForSeconds(_diveTime);
        _isDiving = false;
    }

    public override void BecomePoolableAndDisableComponents()
    {
        base.BecomePoolableAndDisableComponents();
        // Coroutines and targets are cleared after the base pooling step, which has already
        // dropped the owner.
        StopCoroutine("TreasureHuntRoutine");
        StopCoroutine("DiveRoutine");
        _targetPickup = null;
        _allPickups = null;
        _isDiving = false;
    }

    public override void BecomeActiveFromPool()
    {
        base.BecomeActiveFromPool();
        animator.SetTrigger("fly");
    }
}
