/*
 * Serializable holder for one integer damage bonus, set through the constructor.
 */
using UnityEngine;

[System.Serializable]
public class AttackBuff
{
    public int DamageBuff;

    public AttackBuff(int damageBuff)
    {
        DamageBuff = damageBuff;
    }
}
