/*
 * Extension helpers on Rect for its area and for random sampling inside it.
 */
using UnityEngine;

public static class RectExtension {

  public static float Area(this Rect rect) {
    return rect.width * rect.height;
  }

  public static Vector3 RandomPointXY(this Rect rect) {
    // Maps the rect's y range onto world z and leaves y at 0.
    return new Vector3(Random.Range(rect.x, rect.x + rect.width), 0f, Random.Range(rect.y, rect.y + rect.height));
  }

  public static IntVector2 RandomIntPointXY(this Rect rect) {
    // Integer Random.Range excludes its maximum, so the far edges are never returned.
    return new IntVector2(Random.Range(Mathf.RoundToInt(rect.x), Mathf.RoundToInt(rect.x + rect.width)),
      Random.Range(Mathf.RoundToInt(rect.y), Mathf.RoundToInt(rect.y + rect.height)));
  }

}
