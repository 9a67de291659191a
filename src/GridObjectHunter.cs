/*
 * Base behaviour for a grid object that picks a target by team and switches a hunting state when
 * that target is close and detectable. GetTarget chooses the target: none for NEUTRAL, the current
 * player for PLAYER, or the first matching room object for MONSTER. It then subscribes to the
 * target's OnSetDetectable event, whose handler either rechecks proximity or stops hunting.
 * Subclasses supply the actual behaviour through Start, HuntTarget and HuntRoutine. Pool
 * activation starts HuntRoutine, clears hunting and picks a target; pool release stops the
 * routine, clears hunting and drops the target subscription.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// This would be the base class for the Player Detector and
/// Chaser script pattern, which would probably be used for 
/// most legacy enemies in the game that otherwise didn't
/// have a complicated activation. It's been cross-inherited
/// for this totally custom use case.
/// Targets non-neutral gridobjects.
/// </summary>
[RequireComponent(typeof(GridObject))]
public class GridObjectHunter : MonoBehaviour, IPoolableComponent
{
    /// <summary>
    /// Grid distance, as measured by IntVector2.GridDistance, at or under which hunting starts and
    /// MONSTER candidates qualify.
    /// </summary>
    [SerializeField]
    [Range(0, 10)]
    [FormerlySerializedAs("playerDistanceToActivate")]
    protected int sightRange = 4;

    [SerializeField]
    protected bool showAlertEffect = true;

    [SerializeField]
    protected Team _targetTeam = Team.PLAYER;

    [SerializeField]
    protected bool _immuneToCharm;

    [SerializeField]
    protected bool _immuneToSleep;

    /// <summary>
    /// Reset to true by each GetTarget; set false only when a MONSTER search finds nothing and
    /// falls back to the player.
    /// </summary>
    protected bool _canAttack = true;
    /// <summary>
    /// The OnDetectable subscription follows this field, so replace it through SetTarget where
    /// possible.
    /// </summary>
    protected GridObject _target;
    protected bool _isHunting;
    protected Coroutine _huntRoutine;
    protected bool _isSleeping;

    public Team TargetTeam => _targetTeam;
    public bool ImmuneToCharm => _immuneToCharm;
    public bool ImmuneToSleep => _immuneToSleep;
    public GridObject gridObject { get; private set; }

    protected virtual void Awake()
    {
        gridObject = GetComponent<GridObject>();
    }

    protected virtual void Start()
    {
        Debug.LogWarning("PlayerHunter is a generic base class not intedned for use in game. Use Chaser or RangedAttacker instead, or make an inherited component override Start()");
    }

    protected void GetTarget()
    {
        // Unsubscribes the previous target first, so its detectability changes stop reaching this
        // hunter.
        SetTarget(null);
        _canAttack = true;
        switch (_targetTeam)
        {
            // NEUTRAL leaves the target null and subscribes to nothing.
            case Team.NEUTRAL:
                return;
            case Team.PLAYER:
                _target = Singleton<PlayerManager>.Instance.CurrentPlayer;
                break;
            case Team.MONSTER:
                // With no room or no object list there is no candidate, so the target stays null.
                if (gridObject.room == null || gridObject.room.gridObjects == null)
                    return;
                // get monsters that are detectable only
                List<GridObject> gridObjects = gridObject.room.gridObjects
                    .Where(x => x.CanBeHunted && x.Detectable && x != gridObject && IntVector2.GridDistance(gridObject.gridPos, x.gridPos) <= sightRange)
                    .ToList();
                if (gridObjects.Count > 0)
                {
                    // Candidates keep the room list's order, so the first listed wins rather than
                    // the nearest: at distances 3 and 1, the one listed first is chosen.
                    _target = gridObjects.First();
                }
                else
                {
                    // With no monster in range, the player is tracked but flagged as not
                    // attackable.
                    _target = Singleton<PlayerManager>.Instance.CurrentPlayer;
                    _canAttack = false;
                }
                break;
        }

        if (_target != null)
        {
            _target.OnSetDetectable += OnTargetBecameDetectable;
        }
    }

    /// <summary>
    /// Moves the detectability subscription from the old target to the new one; null just
    /// unsubscribes.
    /// </summary>
    private void SetTarget(GridObject target)
    {
        if (_target != null)
        {
            _target.OnSetDetectable -= OnTargetBecameDetectable;
        }
        _target = target;
        if (_target != null)
        {
            _target.OnSetDetectable += OnTargetBecameDetectable;
        }
    }

    /// <summary>
    /// Detaches itself on its first call, so it fires once per subscription. Becoming detectable
    /// rechecks range; becoming undetectable stops hunting.
    /// </summary>
    private void OnTargetBecameDetectable(bool detectable)
    {
        _target.OnSetDetectable -= OnTargetBecameDetectable;
        if (detectable)
        {
            CheckTargetProximity();
        }
        else
        {
            SetIsHunting(false);
        }
    }

    protected virtual void HuntTarget()
    {

    }

    protected virtual void SetIsHunting(bool hunting)
    {
        // Only a real change goes on, so the cooldown reset and the alert effect happen once, on
        // the switch into hunting.
        if (_isHunting == hunting) return;

        _isHunting = hunting;

        if (hunting)
        {
            Attack attack = GetComponent<Attack>();
            if (attack != null)
            {
                attack.ResetCooldown();
            }
        }

        if (hunting && showAlertEffect)
        {
            EffectsManager.instance.SpawnEffectOverGridObject(EffectType.Alert, gridObject);
        }
    }

    /// <summary>
    /// With sightRange 4 and a detectable target at distance 3, an idle hunter starts hunting; at
    /// distance 6 nothing changes. An undetectable target stops hunting. An active hunt is not
    /// ended by distance alone. Needs a non-null _target.
    /// </summary>
    protected virtual void CheckTargetProximity()
    {
        if (_isSleeping) return;

        int distance = IntVector2.GridDistance(gridObject.gridPos, _target.gridPos);
        if (!_isHunting && _target.Detectable)
        {
            if (distance <= sightRange)
            {
                SetIsHunting(true);
            }
        }
        else if (!_target.Detectable)
        {
            SetIsHunting(false);
        }
    }

    protected virtual IEnumerator HuntRoutine()
    {
        yield break;
    }

    public virtual void SetTargetTeam(Team targetTeam)
    {
        _targetTeam = targetTeam;
        GetTarget();
    }

    /// <summary>
    /// Waking clears hunting, so the target must be detected again. Falling asleep only blocks
    /// CheckTargetProximity.
    /// </summary>
    public virtual void SetIsSleeping(bool isSleeping)
    {
        _isSleeping = isSleeping;
        if (!isSleeping)
        {
            SetIsHunting(false);
        }
    }

    public void BecomePoolableAndDisable()
    {
        // The routine is stopped before hunting and the target are cleared, so it cannot act on a
        // half-reset state.
        if (_huntRoutine != null)
            StopCoroutine(_huntRoutine);
        _huntRoutine = null;
        SetIsHunting(false);
        SetTarget(null);
    }

    public void BecomeActiveFromPool()
    {
        // The routine starts before GetTarget, so its first step runs while _target is still
        // unset.
        _huntRoutine = StartCoroutine(HuntRoutine());
        SetIsHunting(false);
        GetTarget();
    }
}
