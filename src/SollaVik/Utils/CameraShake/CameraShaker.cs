/*
 * Shakes the object's position with Perlin noise in response to CTriggerCameraShake messages or
 * direct CameraShake calls. CameraShake sets the strength and length and starts the timer.
 * LateUpdate then places the object at its rest position plus a noise offset that shrinks along
 * decayCurve, and snaps it back once the strength is near zero.
 */
using UnityEngine;

using SollaVik;

namespace SollaVik.Utils.CameraShake
{
    public class CTriggerCameraShake : iMessage
    {
        public float shakeMagnitude;
        public float shakeDuration;
    }
    
    public class CameraShaker : MonoBehaviour
    {
        [HideInInspector]
        public Vector3 originalPosition;

        public float magnitude = 2f;
        public float frequency = 15f;
        public float duration = .66f;
        /// <summary>
        /// Maps normalized time to the fade factor; with the default linear curve, strength falls
        /// evenly from magnitude to zero over duration.
        /// </summary>
        public AnimationCurve decayCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

        private bool _isShaking = false;
        private float _timeStamp;
        private float _fadingMagnitude;

        public void Start()
        {
            Messenger.AddListener<CTriggerCameraShake>(OnTriggerCameraShake);
            originalPosition = transform.position;
        }

        private void OnTriggerCameraShake(CTriggerCameraShake msg)
        {
            if (!_isShaking)
            {
                // While a shake is running the object sits off its rest position, so the position
                // is captured only when idle.
                originalPosition = transform.position;
            }

            CameraShake(msg.shakeMagnitude, msg.shakeDuration);
        }

        public void LateUpdate()
        {
            if (_isShaking)
            {
                _timeStamp += Time.deltaTime;
                float normalizedTime = _timeStamp / duration;
                // For magnitude 2 and duration 0.66 on the linear curve, at 0.33 seconds
                // normalizedTime is 0.5 and strength is 1.
                _fadingMagnitude = Mathf.Lerp(magnitude, 0f, decayCurve.Evaluate(normalizedTime));

                // While shaking, the position is rebuilt from originalPosition every frame, so any
                // other movement of this transform is overwritten until the shake ends.
                Vector3 fadingShake = originalPosition + PerlinShake(_fadingMagnitude);
                setPosition(fadingShake);
                // Ends once strength drops to 0.005 or below; with magnitude 2 that needs a curve
                // value of at least 0.9975, and a curve that never gets that high keeps the shake
                // running.
                if (_fadingMagnitude <= 0.005)
                {
                    _isShaking = false;
                    setPosition(originalPosition);
                }
            }
        }
        
        /// <summary>
        /// Overwrites the public magnitude and duration, so they stay changed for later shakes.
        /// </summary>
        public void CameraShake(float magnitudeOverride, float durationOverride)
        {
            magnitude = magnitudeOverride;
            _fadingMagnitude = magnitude;

            duration = durationOverride;

            _timeStamp = 0f;
            _isShaking = true;
        }

        private Vector3 PerlinShake(float m = 1f)
        {
            // Uses global time rather than shake time, so the noise pattern continues across
            // shakes instead of restarting.
            float t = Time.time * frequency;
            Vector3 r = new Vector3();
            // PerlinNoise gives roughly 0 to 1, so subtracting 0.5 centres the offset on zero;
            // only x and z move, while y stays fixed.
            r.x = Mathf.Clamp01(Mathf.PerlinNoise(t, 0)) - .5f;
            r.y = 0;
            r.z = Mathf.Clamp01(Mathf.PerlinNoise(0, t)) - .5f;

            return r * m;
        }

        private void setPosition(Vector3 v)
        {
            this.transform.position = new Vector3(v.x, v.y, v.z);
        }
    }
}
