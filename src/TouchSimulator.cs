using UnityEngine;
using UnityEngine.UI;

public class TouchSimulator : MonoBehaviour
{
    public static TouchSimulator Instance;
    
    //inspector
    public RectTransform Handle;
    
    private TouchData _touchData = null;
    private Vector3 _touchVector;
    private bool _touchUp = false;
    
    public TouchData GetTouchData()
    {
        return _touchData;
    }

	private void OnEnable()
	{
		//destroy on device
		if (!Application.isEditor)
		{
	        // Outside the editor the object is removed before it can register as Instance.
	        Destroy(gameObject);
	        return;
		}
		
		Instance = this;
	}
	
    private void OnDisable()
    {
        Instance = null;
    }

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{   
	    bool pressed   = Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Z);
	    bool held      = (Input.GetMouseButton(0) || Input.GetKey(KeyCode.Z)) && _touchData != null;
	    
	    //new touch
	    if (pressed)
	    {          
	        _touchVector = Vector3.zero;
	        // Each press restarts at the origin, so DragVector equals the accumulated mouse axis
	        // movement.
	        _touchData = new TouchData(Vector2.zero);
	        Handle.localPosition = Vector3.zero;
	    }
	    else if (held)
	    {
	        // Mouse axes are per-frame deltas, so summing them gives the total drag since the
	        // press began.
	        _touchVector += new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0);
	        _touchData.UpdateTouch((Vector2)_touchVector);
	        // The handle is drawn 1.2 times further out than the tracked drag.
	        Handle.localPosition = _touchVector * 1.2f;	        
	    }
	    //end touch
	    else if (_touchUp)
	    {
	        _touchUp = false;
	        // Runs on the frame after EndTouch, so TouchEnded was visible for exactly one frame.
	        _touchData = null;
	        Handle.localPosition = Vector3.zero;
	    }
	    //doing a two-step to be able to have at least one frame with an updated TouchData with TouchEnded is TRUE
	    //this is necessare for debugging, and the logical finishing touch
	    else if (_touchData != null)     
	    {
	        _touchUp = true;
	        _touchData.EndTouch();
	    }
	}
}
