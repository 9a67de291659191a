/*
 * Animates an eye drawn by two shader circles: the iris circle tracks a gaze target transform, and
 * the eyelid circle is shaped by curves from CloseAmount. Each frame, mouse drags may move the
 * target, which is turned into a clamped iris offset that the shown offset eases toward. Releasing
 * the mouse starts a timed return to straight gaze; clicking the eye plays a blink.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A script for animating an "eyeball".
/// </summary>
public class MelteRelEye : MonoBehaviour {

  [Header("Iris")]

  public Renderer DynamicIris;
  
  public Transform CenterEyeTransform;

  [Tooltip("The tranform that the eye will look at. Make this a sibling or child of the eye renderer!")]
  public Transform GazeTarget;

  [SerializeField]
  private Canvas _canvas;

  public Vector2 MaxIrisOffset;

  public Vector2 StraightGaze;

  public float PupilRadius;

  public float IrisOffsetStrength = 1f;

  public bool FollowMouse;

  public float GazeSpeed;

  public float ReturnToNeutralTime;

  [Header("Eyelid")]

  public Renderer DynamicEyelid;

  public bool BlinkOnPoke = true;

  [Range(0f, 1f)] public float CloseAmount;

  public AnimationCurve XCurve;

  public AnimationCurve YCurve;

  public AnimationCurve RCurve;

  public float Tilt = 263;

  /// <summary>
  /// Iris offset the shown gaze eases toward; recomputed from GazeTarget every frame.
  /// </summary>
  private Vector2 _targetGazePoint;

  private Vector2 _gazePoint;
  
  /// <summary>
  /// True for the whole blink; suspends mouse following so the gaze stays neutral.
  /// </summary>
  private bool isBlinking;

  void Awake() {
    if (!_canvas) {
      _canvas = GetComponentInParent<Canvas>();
    }
  }

  void Start() {
    NeutralGaze();
  }

  void Update() {

    UpdateGaze();
    UpdateEyelid();
  }

  void UpdateGaze() {
    if (FollowMouse && !isBlinking) {
      if (Input.GetMouseButton(0)) {
        // With a camera-space canvas, the mouse's screen offset from the eye's screen point is
        // added to the eye's world position.
        if (_canvas && _canvas.renderMode == RenderMode.ScreenSpaceCamera) {
          var screenPos = Input.mousePosition;
          var direction = screenPos - (Vector3)RectTransformUtility.WorldToScreenPoint(_canvas.worldCamera, transform.position);
          SetGazeTargetPos(transform.position + direction);
        } else if (Camera.main != null) {
          var screenPos = Input.mousePosition;
          var target = Camera.main.ScreenToWorldPoint(screenPos);
          SetGazeTargetPos(target);
        }
      }

      if (Input.GetMouseButtonUp(0)) {
        // Stopping by name first keeps a single return timer, restarted on each release.
        StopCoroutine("BackToNeutralGazeRoutine");
        StartCoroutine("BackToNeutralGazeRoutine");
      }

    }
    
    
    _targetGazePoint = PositionToGaze(GazeTarget.position);
    
      
    if (_gazePoint != _targetGazePoint) {
      // Moves a GazeSpeed*deltaTime fraction of the remaining distance each frame, so the iris
      // slows as it nears the target.
      SetGaze(Vector2.Lerp(_gazePoint, _targetGazePoint, GazeSpeed * Time.deltaTime));
    }
    
    
  }

  void SetGazeTargetPos(Vector3 worldPos) {
    GazeTarget.position = worldPos;
    Vector3 p = GazeTarget.localPosition;
    // Flattens the target into its parent's plane so only its XY position steers the gaze.
    p.z = 0;
    GazeTarget.localPosition = p;
  }

  void UpdateEyelid() {
    var circle = new Vector3(XCurve.Evaluate(CloseAmount), YCurve.Evaluate(CloseAmount), RCurve.Evaluate(CloseAmount));
    
    DynamicEyelid.material.SetVector("_Circle", new Vector4(circle.x, circle.y, circle.z, Tilt));
  }

  IEnumerator BackToNeutralGazeRoutine() {
    float t = 0f;
    while (t < ReturnToNeutralTime) {
      // A new press cancels the return, leaving the dragged gaze in place.
      if (Input.GetMouseButtonDown(0)) {
        yield break;
      }
      t += Time.deltaTime;
      yield return null;
    }
    NeutralGaze();
  }

  IEnumerator BlinkRoutine() {
    if (!isBlinking) {
      NeutralGaze();

      isBlinking = true;
      float t = 0f;
      float duration = 0.2f;
      float halfDur = duration * 0.5f;
      bool triedDouble = false;
      // Triangle wave over 0.2 s: CloseAmount is 0 at t=0, 1 at t=0.1 and 0 again at t=0.2. At the
      // end there is one 20% roll to restart for a double blink.
      while (t < duration || !triedDouble) {
        if (t >= duration) {
          float r = Random.value;
          triedDouble = true;
          if (r < 0.2f) {
            t = 0f;
          }
        }
        t += Time.deltaTime;
        float l = Mathf.Abs(t - halfDur) / halfDur;
        CloseAmount = 1f - l;
        yield return null;
      }
      isBlinking = false;
    }
  }

  void OnMouseDown() {
    if (BlinkOnPoke) {
      StartCoroutine(BlinkRoutine());
    }
  }

  // Gazes in the neutral (straight at camera) direction.
  public void NeutralGaze() {
    SetGazeTargetPos(GazeToPosition(StraightGaze));
  }

  //Look directly towards position
  public void LookAtTarget(Vector3 targetPosition) {
    SetGazeTargetPos(targetPosition);
  }

  //Computes where to place the iris for the desired gaze angle
  Vector2 PositionToGaze(Vector3 point) {
    var direction = (Vector2)(point - CenterEyeTransform.position);
    var dir = direction.normalized;
    // Scaling the unit direction per axis gives an elliptical limit: with MaxIrisOffset (0.2, 0.1)
    // the iris moves up to 0.2 sideways but only 0.1 vertically.
    var maxOffset = Vector2.Scale(dir, MaxIrisOffset).magnitude;
    return Vector2.ClampMagnitude(direction * IrisOffsetStrength, maxOffset);
  }

  //Determines the gazed-at position given an iris offset (reverse of PositionToGaze())
  Vector3 GazeToPosition(Vector2 gaze) {
    // Undoes the strength scaling but not the clamp, so NeutralGaze maps back to StraightGaze only
    // when StraightGaze lies within the limit.
    var offset = gaze / IrisOffsetStrength;
    
    return CenterEyeTransform.position + (Vector3)offset;
  }

  void SetGaze(Vector2 gaze) {
    _gazePoint = gaze;
    // The z component carries the pupil radius next to the circle centre.
    DynamicIris.material.SetVector("_Circle", new Vector4(gaze.x, gaze.y, PupilRadius, 0));
  }
}
