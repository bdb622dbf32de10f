/*
 * Each frame, aligns this object's facing and up direction with the assigned camera's rotation,
 * and skips the frame when no camera is set.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
    public Camera m_Camera;

    void Update()
    {
        if (m_Camera != null)
        {
            transform.LookAt(transform.position + m_Camera.transform.rotation * Vector3.forward,
                             m_Camera.transform.rotation * Vector3.up);
        }
    }
}
