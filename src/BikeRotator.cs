/*
 * Each frame eases a transform's local rotation about Axis toward a lean angle from the car's
 * normalized speed and steer, turning at most AngularSpeed degrees per second, relative to the
 * rotation saved in Start; when stopped or wheels are disabled it eases back to zero.
 */
using UnityEngine;

public class BikeRotator : MonoBehaviour
{
    // rotates a referenced transform as if it is a bike's wheel.
    public Transform Transform;
    public Vector3 Axis = Vector3.forward;
    public float MaxAngle = 45;
    public float AngularSpeed = 90;

    private Quaternion startRotation;
    public CarScript CarScript;
    private float angle;

    protected void Start()
    {
        startRotation = Transform.localRotation;
        angle = 0;
    }


    protected void Update()
    {
        float speed = CarScript.CarController.NormalizedSpeed;
        float steer = CarScript.CarController.NormalizedSteer;
        float targetAngle = 0;

        if (speed > 0 && CarScript.CarController.WheelsEnabled)
        {
            // With MaxAngle 45, steer 0.5 and speed 1, the target is -22.5 degrees, opposite in
            // sign to steer.
            targetAngle = -MaxAngle * steer * speed;
        }

        angle = Mathf.MoveTowards(angle, targetAngle, Time.deltaTime * AngularSpeed);


        Transform.localRotation = startRotation *
                                  Quaternion.AngleAxis(
                                      angle,
                                      Axis);
    }
}
