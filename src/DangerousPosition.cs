/*
 * Draws a small red box just above this grid-snapped spot, only while the game is playing.
 */
using UnityEngine;

[RequireComponent(typeof(SnapToGrid))]
public class DangerousPosition : MonoBehaviour
{

    public void OnDrawGizmos()
    {
        if(!Application.isPlaying)
        {
            return;
        }

        Gizmos.color = Color.red;
        Gizmos.DrawCube(transform.position + Vector3.up * 0.1f, new Vector3(0.25f, 0.2f, 0.25f));
    }

}
