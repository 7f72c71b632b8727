using UnityEngine;
using ControlFreak2;

public class RotateCamera : MonoBehaviour
{
    // set by the look slider (FirstPersonController.OnSliderChange)
    public float RotationSpeed;

    // Update is called once per frame
    void Update()
    {
        // turns the player about its height
        transform.rotation = transform.rotation * Quaternion.Euler(0, CF2Input.GetAxis("Mouse X") * RotationSpeed, 0);
    }
}
