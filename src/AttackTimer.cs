using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Attack))]
public class AttackTimer : MonoBehaviour, IPoolableComponent
{
    [Tooltip("Additional random amount added to delay")]
    public float randomDelayAmount = 0;
    [Tooltip("Delay before timer starts")]
    public float initialDelay = 0.25f;
    [Tooltip("Delay between attacks")]
    public float delayDuration = 3.5f;
    
    private float originalInitialDelay;
    private float originalDelayDuration;
    private float originalRandomDelayAmount;

    private List<ProjectileLauncher> launchers = new List<ProjectileLauncher>();
    private Attack attack;

    void Awake()
    {
        attack = GetComponent<Attack>();
        originalInitialDelay = initialDelay;
        originalDelayDuration = delayDuration;
        originalRandomDelayAmount = randomDelayAmount;

        var childLaunchers = GetComponentsInChildren<ProjectileLauncher>();
        foreach (var launcher in childLaunchers)
        {
            launchers.Add(launcher);
        }
    }

    private void OnDestroy()
    {
        StopCoroutine("DelayAttack");
    }

    IEnumerator DelayAttack()
    {
        // Only the first cycle after leaving the pool waits initialDelay; later cycles use
        // delayDuration plus up to randomDelayAmount.
        bool firstTime = true;

        //Delay skipping first frame to replicate bomb projectile behavior of not showing up at origin. Not ideal but seems to be the way to avoid some bugs.
        yield return null; 

        while (this.enabled)
        {
            // Time spent in an inactive or roomless room adds nothing to the delay, but a
            // WaitForSeconds already started still runs out even if the room goes inactive.
            if (attack.gridObject.room == null || !attack.gridObject.room.roomActive)
            {
                //if this room isn't active, don't do anything..don't tick our cooldown
                yield return null;
                continue;
            }

            // For example, with 3.5 and a random amount of 1 the gap falls between 3.5 and 4.5
            // seconds.
            float delayAmount = firstTime ? initialDelay : delayDuration + Random.value * randomDelayAmount;
            yield return new WaitForSeconds(delayAmount);

            // The Unity null check is used because the Attack can be destroyed while the wait is
            // running.
            if(attack)
            {
                attack.DoAttack(true);
            }

            if(attack == null) //dunno why but the Attack component can be removed by something else. In that case we instead handle the attack manually.
            {
                // The launchers were gathered in Awake, so projectiles still fire without the
                // Attack.
                foreach (var launcher in launchers)
                {
                    launcher.LaunchProjectile();
                }
            }

            firstTime = false;
        }
    }


    /// <summary>
    /// These restore the inspector values captured in Awake, so runtime changes to the delays are
    /// discarded.
    /// </summary>
    public void ResetToOriginalValues()
    {
        initialDelay = originalInitialDelay;
        delayDuration = originalDelayDuration;
        randomDelayAmount = originalRandomDelayAmount;
    }

    public void BecomePoolableAndDisable()
    {
        StopCoroutine("DelayAttack");
        this.enabled = false;
    }

    public void BecomeActiveFromPool()
    {
        this.enabled = true;
        StartCoroutine("DelayAttack");
    }
}
