/*
 * Turns the Horizontal and Vertical axes into a 0..1 speed and a -1..1 turn, reading the stick
 * relative to the camera's heading and measuring against the root's facing.
 */
using UnityEngine;

public class JoystickToEvents : MonoBehaviour
{
    public static void Do(Transform root, Transform camera, ref float speed, ref float direction)
    {
        var forward = root.forward;

        float h = Input.GetAxis("Horizontal");
        float v = Input.GetAxis("Vertical");

        var inputVec = new Vector3(h, 0, v);
        var cameraForward = camera.forward;

        cameraForward.y = 0;

        var angle = Quaternion.FromToRotation(Vector3.forward, cameraForward);
        var moveDirection = angle * inputVec;

        var inputMag = new Vector2(h, v);

        speed = Mathf.Clamp(inputMag.magnitude, 0, 1);

        if (speed > 0.01f)
        {
            var cross = Vector3.Cross(forward, moveDirection);
            // Angle/180 maps to 0..1, signed by side: stick right with camera and root facing +Z
            // gives 90/180 = 0.5.
            direction = Vector3.Angle(forward, moveDirection) / 180.0f * (cross.y < 0 ? -1 : 1);
        }
        else
        {
            direction = 0;
        }
    }
}
