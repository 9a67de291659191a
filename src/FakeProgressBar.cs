/*
 * Grows a RectTransform's width along Curve over Duration seconds: t advances by real frame time,
 * anchorMax.x is set to Curve(t/Duration), and it holds once t reaches Duration.
 */
using UnityEngine;

public class FakeProgressBar : MonoBehaviour {

  public float Duration;
  public AnimationCurve Curve;

  private RectTransform rt;
  private float t;

  void Start() {
    rt = GetComponent<RectTransform>();
  }

  void Update() {
    t = Mathf.MoveTowards(t, Duration, Time.deltaTime);

    rt.anchorMax = new Vector2(Curve.Evaluate(t / Duration), 1f);
  }
  
}
