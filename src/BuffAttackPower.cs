/*
 * Gives the sibling Attack a damage buff that lasts for one attack. Ready adds an AttackBuff sized
 * by the current tier and subscribes to OnAttackFinished, whose handler removes the buff and
 * unsubscribes. Returning to the pool does the same cleanup.
 */
using UnityEngine;

[RequireComponent(typeof(Attack))]
public class BuffAttackPower : PlayerPower, IPoolableComponent
{
    [SerializeField]
    private TieredInt _damageBuff = new TieredInt(1);

    public int DamageBuff
    {
        // The value is read when Ready builds the buff, so a later tier change does not alter a
        // buff already applied.
        get { return this._damageBuff.GetValueAtTier(this.GetTier()); }
    }

    private void Awake()
    {
        _attack = GetComponent<Attack>();
    }

    private void Start()
    {
    }

    public override void Ready()
    {
        _attack.AddBuff(_currentAttackBuff = new AttackBuff(this.DamageBuff));
        _attack.OnAttackFinished += new Attack.AttackFinishedHandler(OnAttackFinished);
    }

    void OnAttackFinished(Attack attack)
    {
        RemoveBuff();
        _attack.OnAttackFinished -= new Attack.AttackFinishedHandler(OnAttackFinished);
    }

    void RemoveBuff()
    {
        // The null check lets both the finish handler and pooling call this without removing the
        // buff twice.
        if (_currentAttackBuff != null)
        {
            _attack.RemoveBuff(_currentAttackBuff);
            _currentAttackBuff = null;
        }
    }
    #region IPoolableComponent methods

    public void BecomePoolableAndDisable()
    {
        RemoveBuff();
        _attack.OnAttackFinished -= new Attack.AttackFinishedHandler(OnAttackFinished);
    }

    public void BecomeActiveFromPool()
    {
    }

    #endregion


    Attack _attack;
    AttackBuff _currentAttackBuff;
}
