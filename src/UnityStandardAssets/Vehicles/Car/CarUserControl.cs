/*
 * Turns touch or joystick input into steering, drive, handbrake and a boost factor for the
 * CarController each frame. One touch steers toward the screen half it is on. Two touches on
 * opposite halves stop steering and, once held past 0.1 seconds, flip reverse a single time until
 * all fingers lift. With no touches and a joystick present, the axis and buttons replace the touch
 * result. ApplyDrive brakes the car to near rest before it changes direction, and drives only
 * while the rigidbody is unconstrained.
 */
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car
{
    [RequireComponent(typeof(CarController))]
    public class CarUserControl : MonoBehaviour
    {
        public bool autoReverse = false;
        public bool reverse = false;

        public float Turbo = 1;
        public float TurboSpeed = 5;

        Rigidbody rigidbody;

        private CarController m_Car; // the car controller we want to use

        public float h;
        float reverseInputTimer = 0;
        bool isPressing = false;

        protected const float reverseTime = 1.2f;
        public float reverseTimer = 0;

        bool touchPressureActive = false;

        private void OnEnable()
        {
            RefreshSettings();
        }


        protected void OnDisable()
        {
        }

        public void RefreshSettings()
        {
            // Pressure steering needs both device support and the TouchPressure preference set to
            // 1.
            if (Input.touchPressureSupported)
            {
                if (PlayerPrefs.GetInt("TouchPressure") == 1)
                {
                    touchPressureActive = true;
                }
                else
                {
                    touchPressureActive = false;
                }
            }
            else
            {
                touchPressureActive = false;
            }
        }


        protected  void Awake()
        {
            // get the car controller
            m_Car = GetComponent<CarController>();
            rigidbody = GetComponent<Rigidbody>();
        }

        public void Update()
        {
            #region AutoReverse
            // Auto-reverse lasts reverseTime, 1.2 seconds, then switches itself off; the timer
            // starts from zero the next time it is set.
            if (autoReverse)
            {
                reverseTimer += Time.deltaTime;
                if (reverseTimer > reverseTime)
                {
                    autoReverse = false;
                }
            }
            else
            {
                reverseTimer = 0;
            }
            #endregion

            var halfScreen = Screen.width / 2f;

            if (Input.touchCount == 1)
            {
                var touch = Input.touches[0];

                if (touch.position.x < halfScreen)
                {
                    if (touchPressureActive)
                    {
                        // Steering scales with pressure: half of the maximum gives 0.8 and full
                        // pressure gives 1.6.
                        h = -(touch.pressure * 1.6f / touch.maximumPossiblePressure);
                    }
                    else
                    {
                        h = -1;
                    }
                }
                else
                if (touch.position.x > halfScreen)
                {
                    if (touchPressureActive)
                    {
                        h = (touch.pressure * 1.6f / touch.maximumPossiblePressure);
                    }
                    else
                    {
                        h = 1;
                    }
                }
            }
            else
            if (Input.touchCount >= 2)
            {
                h = 0;

                if (Input.touches[0].position.x < halfScreen && Input.touches[1].position.x > halfScreen)
                {
                    DoReverse();
                }
                else
                if (Input.touches[1].position.x < halfScreen && Input.touches[0].position.x > halfScreen)
                {
                    DoReverse();
                }
            }
            else
            {
                // Lifting every finger resets the press state; lifting just one of two does not,
                // so reverse cannot toggle again until all fingers are up.
                h = 0;
                isPressing = false;
                reverse = false;
                reverseInputTimer = 0;
            }

            // Runs only with no touches, right after the branch above cleared reverse, so
            // Unconfirm gives reverse only while it is held.
            if (Input.GetJoystickNames().Length > 0 && Input.touchCount == 0)
            {
                h = Input.GetAxis("Horizontal");

                if (Input.GetButton("Left"))
                {
                    h = -1f;
                }
                else
                if (Input.GetButton("Right"))
                {
                    h = 1f;
                }


                if (Input.GetButton("Unconfirm"))
                {
                    reverse = true;
                }
            }

            ApplyDrive();
        }

        protected void ApplyDrive()
        {
            var reversing = autoReverse || reverse;
            float drive = 0;
            float handbrake = 0;
            var sqrSpeed = rigidbody.velocity.sqrMagnitude;

            // Moving against the wanted direction faster than 1 unit a second brakes instead of
            // driving, so the car stops before it changes direction.
            if (Vector3.Dot(transform.forward * (reversing ? -1 : 1), rigidbody.velocity) < 0 && sqrSpeed > 1)
            {
                handbrake = 1;
            }
            else
            if (reversing)
            {
                drive = -1;
            }
            else
            {
                drive = 1;
            }

            // CarScript.CarStop freezes position, so a held car receives steering but no throttle
            // or brake.
            if (rigidbody.constraints == RigidbodyConstraints.None)
            {
                float turbo;
                if (drive > 0)
                {
                    turbo = 1f;
                }
                else
                {
                    // Example with TurboSpeed 5: at rest the clamp gives 1 and turbo 6. It stays 6
                    // up to a squared speed of 20, falls to 3.5 at 22.5, and is 1 from 25 upward.
                    turbo = (Mathf.Clamp01((TurboSpeed * TurboSpeed - sqrSpeed) / TurboSpeed));
                    turbo = turbo * TurboSpeed + 1;
                }

                m_Car.Move(h, drive, handbrake, turbo);
            }
            else
            {
                m_Car.Move(h, 0, 0, 1f);
            }
        }

        void DoReverse()
        {
            reverseInputTimer += Time.deltaTime;
            // The timer resets only when all fingers lift, so a single hold passes this check once
            // and isPressing then blocks further toggles.
            if (reverseInputTimer > 0.1f)
            {
                if (!isPressing)
                {
                    // During auto-reverse the press cancels it instead of toggling; isPressing is
                    // set, so holding on does not toggle reverse on afterwards.
                    if (autoReverse)
                    {
                        reverse = false;
                        autoReverse = false;
                        isPressing = true;
                    }
                    else
                    {
                        SwitchReverse();
                    }
                }
            }
        }

        void SwitchReverse()
        {
            reverse = !reverse;
            autoReverse = false;
            isPressing = true;
        }
    }
}
