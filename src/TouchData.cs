/*
 * Tracks one touch, or a bare position, from start to end: a constructor records the start and
 * marks TouchBegan, UpdateTouch marks Touching, and EndTouch marks TouchEnded. Each position
 * update goes through SetPosition, which recomputes the per-frame delta, the velocity, an average
 * of recent velocities and whether the drag from the start point counts as a swipe, then reports
 * to TouchDataReporter while its report is shown. The copy constructor copies the public state but
 * starts with an empty velocity history.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TouchData
{
	//?During testing weights from 10 - 25 were good
    private const int sampleCount = 20; // the number of samples to weight and average, tunable, lower values are more responsive
    
    /// <summary>
    /// Public fields; nothing here sets ActionDirection.
    /// </summary>
    public IntVector2 ActionDirection;
    public bool IsSwipe;
    
    //singleton like getter for checking pressure device support                  
    private static bool _pressureSupported = false;
    /// <summary>
    /// Input.touchPressureSupported is read once and then cached for every TouchData.
    /// </summary>
    private static bool _initPressureSupported = false;
    
    //local data
    private Queue<Vector2> _velocityBank = new Queue<Vector2>();
    
    //public
    public Touch Touch { get; private set; }
    public Vector2 Position { get; private set; }
    public float StartTime { get; private set; }
    /// <summary>
    /// Computed on each read, so it keeps growing between updates and after the touch ends.
    /// </summary>
    public float Duration { get{ return Time.time - StartTime; } }
    public Vector2 StartPosition { get; private set; }
    
    public Vector2 DeltaPosition { get; private set; }
    
    public Vector2 DragVector { get{ return Position - StartPosition; } }
    public Vector2 Velocity { get; private set; }
    public Vector2 WeightedVelocity { get; private set; }
    public bool Touching { get; private set; }
    public bool TouchBegan { get; private set; }
    public bool TouchEnded { get; private set; }

    public float Pressure
    {
        get { return Touch.pressure / Touch.maximumPossiblePressure; } //NOTE: Touch must be provided already and can't be null
    }
    
    public static bool PressureSupported
    {
        get
	    {
	        if (!_initPressureSupported)
            {
            	_pressureSupported = Input.touchPressureSupported;
            	_initPressureSupported = true;
	        }
	        return _pressureSupported;
	    }
    }
    
	public TouchData(TouchData src)
	{
    	this.Touch = src.Touch;
    	this.Position = src.Position;
    	this.StartTime = src.StartTime;
    	this.StartPosition = src.StartPosition;
    	// _velocityBank is not copied, so the copy's next weighted velocity averages only its own
    	// new samples.
    	this.DeltaPosition = src.DeltaPosition;
    	this.Velocity = src.Velocity;
    	this.WeightedVelocity = src.WeightedVelocity;
    	this.Touching = src.Touching;
    	this.TouchBegan = src.TouchBegan;
    	this.TouchEnded = src.TouchEnded;
    	this.ActionDirection = src.ActionDirection;
    	this.IsSwipe = src.IsSwipe;
	}
	
    public TouchData(Touch touch)
    {
        //Touch must be set here for pressure to be accurate at publicly exposed frame
        this.Touch = touch;
        //setup call
        this.StartTime = Time.time;
        this.StartPosition = touch.position;
        
        //first touch
        SetPosition(touch.position, true);
        OnTouchBegan();
    }
    
    public TouchData(Vector2 position)
    {        
        //setup call
        this.StartTime = Time.time;
        this.StartPosition = position;
        
        //first touch
        SetPosition(position, true);
        OnTouchBegan();
    }
    
    //
    // TouchData interface
    //
    public void UpdateTouch(Touch touch)
    {
        //set pos
        SetPosition(touch.position);        
        //set touch
        this.Touch = touch;
                
        OnTouch();
    }
        
    public void UpdateTouch(Vector2 position)
    {
        //set pos
        SetPosition(position);
        
        OnTouch();
    }
    
    public void EndTouch(Touch touch)
    {
        //set pos
        SetPosition(touch.position);        
        //set touch
        this.Touch = touch;
                
        OnTouchEnded();
    }
    
    public void EndTouch(Vector2 position)
    {
        SetPosition(position);
        
        OnTouchEnded();
    }
    
    /// <summary>
    /// Ends without a position update, so Position, DeltaPosition and the velocities keep their
    /// last values.
    /// </summary>
    public void EndTouch()
    {        
        OnTouchEnded();
    }

    /// <summary>
    /// The three flags are mutually exclusive; after any constructor or update exactly one of them
    /// is true.
    /// </summary>
    private void OnTouchBegan()
    {
        this.TouchBegan = true;
        this.Touching = false;
        this.TouchEnded = false;
    }
    
    private void OnTouch()
    {
        this.TouchBegan = false;
        this.Touching = true;
        this.TouchEnded = false;
    }
    
    private void OnTouchEnded()
    {
        this.TouchBegan = false;
        this.Touching = false;
        this.TouchEnded = true;
    }
    
    private void SetPosition(Vector2 position, bool firstTouch = false)
    {
        // On the first touch the old and new positions match, so the delta and the velocity start
        // at zero.
        Vector2 oldPosition = firstTouch ? position : this.Position; //make delta 0 on first case
        this.Position = position;
        this.DeltaPosition = this.Position - oldPosition;
        // Units per second: a 10-unit move in a 0.02 s frame gives 500.
        this.Velocity = this.DeltaPosition / Time.deltaTime;
        this.WeightedVelocity = CalcWeightedVelocity(this.Velocity);

        // IsSwipe is checked again on every update, so dragging back near the start point clears
        // it.
        if (this.DragVector.magnitude >= Singleton<PlayerManager>.Instance.SwipeMagnitudeForTurn)
        {
            IsSwipe = true;
        }
        else
        {
            IsSwipe = false;
        }

        if (TouchDataReporter.Instance && TouchDataReporter.Instance.ShowReport)
        {
            TouchDataReporter.Instance.ReportTouch(this);
        }
    }
    
    private Vector2 CalcWeightedVelocity(Vector2 velocity)
    {
        // An equal-weight moving average over the latest sampleCount velocities.
        _velocityBank.Enqueue(velocity);
        int count = _velocityBank.Count;
        if (count > sampleCount)
        {
            _velocityBank.Dequeue();
            // Example: the 21st sample makes the count 21, the oldest is dropped, and the sum of
            // the remaining 20 is divided by 20.
            count--; // we use 1 item less for this average
        }

        Vector2 result = Vector2.zero;
        foreach (Vector2 v in _velocityBank)
        {
            result += v;
        }
        // count is at least 1 here, because a sample was just queued.
        return result * (1.0f / count);
    }
}
