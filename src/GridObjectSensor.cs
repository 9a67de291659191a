/*
 * Tracks grid objects whose colliders are inside this trigger, optionally only players or only
 * objects with Health. Enter events add objects and exit events remove them. Update reports the
 * set whenever the cooldown is not running and the set is not empty, then restarts the cooldown.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Collider))]
public class GridObjectSensor : MonoBehaviour
{
    public delegate void SensedObjectHandler(GridObject[] sensedObjects);

    public Cooldown SensorCooldown;
    private HashSet<GridObject> _sensedObjects = new HashSet<GridObject>();
    [Tooltip("GridObject must have a Health component to be sensed.")]
    public bool RequireHealth;
    public bool RequirePlayer;
    /// <summary>
    /// When on, the set is emptied after each report, so an object must leave and enter again to be
    /// reported again.
    /// </summary>
    public bool RequireRentryBeforeFiring = true;
    public UnityEvent SensedAnyObjectEvent;
    public UnityEvent<GridObject[]> SensedObjectsEvent;
    public SensedObjectHandler onSensedObjects;

    void Start()
    {

    }

    private void Update()
    {
        SensorCooldown.Update();

        if(!SensorCooldown.InProgress && _sensedObjects.Count > 0)
        {
            SenseObjects();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        HandleCollider(other, append: true);
    }

    private void OnTriggerExit(Collider other)
    {
        HandleCollider(other, append: false);
    }

    /// <summary>
    /// The player and Health filters look only at the collider's own object, so those components on
    /// its parents or children do not count.
    /// </summary>
    private void HandleCollider(Collider other, bool append)
    {
        if (!this.enabled)
        {
            return;
        }

        GridObject go = other.GetComponent<GridObject>();

        if (go == null)
        {
            return;
        }

        if(RequirePlayer && !other.GetComponent<Player>())
        {
            return;
        }

        if(RequireHealth && !other.GetComponent<Health>())
        {
            return;
        }

        if (append)
        {
            _sensedObjects.Add(go);
        }
        else
        {
            _sensedObjects.Remove(go);
        }
    }

    private void SenseObjects()
    {
        SensedAnyObjectEvent.Invoke();
        if(onSensedObjects != null)
        {
            onSensedObjects.Invoke(_sensedObjects.ToArray());
        }
        if(RequireRentryBeforeFiring)
        {
            _sensedObjects.Clear();
        }
        // The cooldown restarts after every report, so with re-entry off, objects still inside are
        // reported again after each cooldown.
        SensorCooldown.Reset();
    }
}
