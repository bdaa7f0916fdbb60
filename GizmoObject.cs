/*
 * Draws editor gizmos in GColor: a half-unit ray along the object's forward axis and a cube of
 * size GSize at its position and rotation.
 */
using UnityEngine;

public class GizmoObject : MonoBehaviour {
    
    public Color GColor = Color.white;
    public float GSize = 1;

    void OnDrawGizmos() {
        Gizmos.color = GColor;
        var direction = transform.TransformDirection(Vector3.forward) / 2;
        Gizmos.DrawRay(transform.position, direction);
        Matrix4x4 rotationMatrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);
        // The ray is drawn before this matrix is set, so it uses world space; scale is fixed at
        // one.
        Gizmos.matrix = rotationMatrix;
        Gizmos.DrawCube(Vector3.zero, Vector3.one * GSize);
    }
}
