using UnityEngine;

// Rotates an object forever.
public class RotateOverTime : MonoBehaviour, IPoolableComponent {

    [Header("Angle")]
    public Vector3 rotationAxis;

    public bool useRandomAxis = false;

    //Use local X-axis rotation (so y-axis rotation always up vertical etc)
    public bool localRotation = true;



    [Header("Speed")]
  	//extra because rotationspeed is kinda dumb
  	[Tooltip ("You probably want to crank this up.")]
    public float rotationSpeed = 1;

  	//If true, use virtual time to rotate (wil slow down on slomo). If false, always move this object at its set rotation speed
  	[Tooltip ("If checked, this object will rotate slowly when time is slowed. If unchecked, it will rotate at its constant speed regardless of slomo.")]
  	public bool useDeltaTime = true;

    [Tooltip("Starts this game object rotated randomly on its angle, so it can have a nice offset or non-obvious start. Do not use for things you want to align on their rotation.")]
    public bool startRotated = true;

    // Update is called once per frame
    void Update () {
        // Speed is scaled by 10, so rotationSpeed 1 turns 10 degrees per second; unscaled time
        // keeps the speed constant when the time scale changes.
        transform.Rotate(rotationAxis, (useDeltaTime? Time.deltaTime: Time.unscaledDeltaTime) * rotationSpeed * 10, localRotation ? Space.Self : Space.World);
    }

    public void BecomePoolableAndDisable()
    {
    }

    /// <summary>
    /// A random axis is picked before the start offset so the offset turns about the same axis the
    /// object will keep spinning on.
    /// </summary>
    public void BecomeActiveFromPool()
    {
        if(useRandomAxis)
            this.rotationAxis = Random.onUnitSphere;

        // The random offset adds to the current rotation, while the other branch resets local
        // rotation to identity.
        if (startRotated)
            transform.Rotate(rotationAxis, Random.value * 360, localRotation ? Space.Self : Space.World);
        else
            transform.localRotation = Quaternion.identity;
    }
}
