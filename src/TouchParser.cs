using UnityEngine;

//
// using singleton like pattern but this is a persistent object manager and not a singleton,
// so access should be protected at every step needed to prevent duplicate touches and needed data
// for more efficient use be sure to access GetTouchData only once per frame and store it while updating it if needs be
//
public class TouchParser : Singleton<TouchParser>
{
    //
    // Singleton logic
    //
	private TouchData _touchData = null;
	private Vector3 _touchVector;
	private bool _useMouseInput = false;
	private bool _updatedTouch = false;
	private bool _isQuitting = false;

	public bool HasTouchData
	{
		get { return _touchData != null; }
	}
	
	public TouchData Touchdata
	{
		get { return GetTouchData(); }
	}
	
	protected override void Awake()
	{
		base.Awake();
	}
	
    private void OnDisable()
    {
        // During shutdown the static reference is left untouched, to avoid code reaching for
        // Instance while objects are being destroyed.
        if (_isQuitting)
        {
            return;
        }
        
        //Wipe static reference
        if (Instance == this)
        {
            // Clearing the static lets a later Instance access find or create a fresh manager.
            instance = null;
        }
    }
    
    /// <summary>
    /// When Unity quits, it destroys objects in a random order.
    /// In principle, a Singleton is only destroyed when application quits.
    /// If any script calls Instance after it have been destroyed, 
    ///   it will create a buggy ghost object that will stay on the Editor scene
    ///   even after stopping playing the Application. Really bad!
    /// So, this was made to be sure we're not creating that buggy ghost object.
    /// </summary>
    /// 
    private void OnApplicationQuit()
    {
        _isQuitting = true;
    }

	// Use this for initialization
	void Start()
	{
	}
	
	void Update()
	{
	    UpdateTouch();
	}
	
	//reset
	void LateUpdate()
	{
	    // Clearing the flag here allows the next frame's first Update or GetTouchData call to run
	    // the parse.
	    _updatedTouch = false;
	    
		// An ended touch stays readable for the whole frame in which it ended, then is dropped so
		// the next press can begin.
		if (_touchData != null && _touchData.TouchEnded)
		{
			_touchData = null;
		}
    }
    
    private void UpdateTouch()
    {
        // GetTouchData may be called before Update in the same frame. This guard makes sure
        // positions and velocities are advanced only once per frame.
        if (_updatedTouch)     //prevent any unwanted double updates in any given frame
	        return;
	    _updatedTouch = true;

	    if (_touchData == null)		//new touch
	    {
	        if (GetNewTouch())
	            return;
	    }
	    else // if we have a touch
	    {
	        // Ending is checked before continuing, so a finger that lifted this frame is reported
	        // as ended rather than moved.
	        if (GetEndedTouch())
	            return;

	        if (GetContinuedTouch())
	            return;

	        //eg touch ended without ended state
	        //otherwise keep, and LateUpdate can destroy this id
	        if (!_touchData.TouchEnded)
	        {
	            _touchData = null;
	        }
	    }
    }
    
    //
    // TouchParser interface
    //
    public TouchData GetTouchData()
	{
	    UpdateTouch();
	    return _touchData;
	}

	private bool GetNewTouch()
	{
	    // Mouse mode uses only the left button. It never reaches the touch path, even if touches
	    // are present.
	    if (_useMouseInput)
	    {
	        if (Input.GetMouseButtonDown(0))
	        {
	            _touchData = new TouchData((Vector2)Input.mousePosition);
	            return true;
	        }
	        else
	        {
	            return false;
	        }
	    }
	    
	    if (Input.touchCount == 0) return false; //no touches

	    // Only the first finger in the Began phase is taken. Other new fingers in the same frame
	    // are ignored.
	    foreach (Touch touch in Input.touches)
	    {
	        if (touch.phase == TouchPhase.Began)
	        {
	            _touchData = new TouchData(touch);
	            return true;
	        }
	    }
	    
	    return false; //no viable new touches
	}

    private bool GetContinuedTouch()
    {
        if (_touchData == null)
            return false; //no touches to continue

        if (_useMouseInput)
        {
            // Excluding the down frame avoids updating a press on the same frame it was created.
            if (Input.GetMouseButton(0) && !Input.GetMouseButtonDown(0))
            {
                _touchData.UpdateTouch((Vector2)Input.mousePosition);
                return true;
            }
            else
            {
                return false;
            }
        }


        if (Input.touchCount == 0) return false; //no touches
        foreach (Touch touch in Input.touches)
        {
            //found touch in our snapover list
            if (touch.fingerId == _touchData.Touch.fingerId)
            {
                // Ended is left for GetEndedTouch to handle.
                if (touch.phase == TouchPhase.Ended)
                    return false; //touch ended, this can only hit on the loop/frame where it ended

                _touchData.UpdateTouch(touch);
                return true; //continued and updated
            }
        }

        return false; // no continuing touches happened in this one
    }
    
    private bool GetEndedTouch()
    {
        if (_touchData == null)
            return false; //nothing to end

        //because Unity only reports a 0 touchcount on the frame after the ending frame, we can assume that previously ended touches will be removed in the update
        if (_useMouseInput)
        {
            if (!Input.GetMouseButton(0))
            {
                // Releasing the mouse button ends the press at the current mouse position.
                _touchData.EndTouch((Vector2)Input.mousePosition);
                return true;
            }
            else
            {
                return false;
            }
        }


        if (Input.touchCount == 0) return false; //no touches
        foreach (Touch touch in Input.touches)
        {
            if (touch.fingerId == _touchData.Touch.fingerId)
            {
                if (touch.phase == TouchPhase.Ended) //this frame is the frame it ended
                {
                    _touchData.EndTouch(touch);
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        return false; // no ending touches happened in this one
    }
}
