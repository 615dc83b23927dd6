// Stand-in for the wheel physics of a town car and of the player's wheeled vehicles (not Unity's code; the
// engine stand-in has no forces): written from Car's and WheelVehicleControl's calls. It moves the vehicle and
// does nothing else.
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Each fixed step the torques that the Car or WheelVehicleControl wrote on its wheel colliders speed it
    /// up (motor) or slow it down (brakes) along its heading, the rigidbody's drag limits its speed, the
    /// steering wheels' angle turns it like a bicycle, and the rigidbody's velocity tells the vehicle's code
    /// how fast it goes.
    /// </summary>
    public sealed class WheelMotion : MonoBehaviour
    {
        private WheelCollider[] steeringWheels;
        private WheelCollider[] motorWheels;
        private Rigidbody body;
        private float wheelBase;
        private float speed;

        private void Awake()
        {
            Car car = GetComponent<Car>();
            if (car != null)
            {
                steeringWheels = car.steeringWheels;
                motorWheels = car.motorWheels;
            }
            else
            {
                WheelVehicleControl vehicle = GetComponent<WheelVehicleControl>();
                steeringWheels = vehicle.steeringWheels;
                motorWheels = vehicle.motorizedWheels;
            }
            body = GetComponent<Rigidbody>();
            wheelBase = Vector3.Distance(Axle(steeringWheels), Axle(motorWheels));
        }

        private void FixedUpdate()
        {
            float drive = 0f, brake = 0f, steer = 0f;
            foreach (WheelCollider wheel in motorWheels)
            {
                drive += wheel.motorTorque / wheel.radius;
                brake += wheel.brakeTorque / wheel.radius;
            }
            foreach (WheelCollider wheel in steeringWheels)
            {
                brake += wheel.brakeTorque / wheel.radius;
                steer += wheel.steerAngle / steeringWheels.Length;
            }
            float dt = Time.deltaTime;
            speed += drive / body.mass * dt;
            float slowing = brake / body.mass * dt;
            speed = speed > 0f ? Mathf.Max(0f, speed - slowing) : Mathf.Min(0f, speed + slowing);
            speed *= 1f - body.drag * dt;

            float turn = speed * dt * Mathf.Tan(steer * Mathf.Deg2Rad) / wheelBase * 180f / Mathf.PI;
            transform.rotation = Quaternion.Euler(0f, transform.eulerAngles.y + turn, 0f);
            body.velocity = transform.forward * speed;
            transform.position += body.velocity * dt;
        }

        private static Vector3 Axle(WheelCollider[] wheels)
        {
            return 0.5f * (wheels[0].transform.position + wheels[1].transform.position);
        }
    }
}
