/*
 * Countdown timer that repeats a set number of times, or without end when the count is negative.
 * Tick subtracts the elapsed time and returns true on each expiry. Once the count reaches zero,
 * Tick returns true on every call.
 */
using UnityEngine;

namespace Game.Helpers
{
    public class Timer
    {
        private readonly int _defaultCount;

        private int _count;
        private float _maxTimeout;
        private float _timeout;

        public Timer(float timeout, int count = 1)
        {
            _timeout = timeout;
            _count = count;
            _maxTimeout = timeout;
            _defaultCount = count;
        }

        /// <summary>
        /// This is the elapsed fraction of the current cycle; with a maximum of 1 and 0.25 left, it
        /// gives 0.75.
        /// </summary>
        public float Progress()
        {
            return 1f - _timeout / _maxTimeout;
        }

        public bool Tick(float dt = -1)
        {
            var a = false;

            // A negative dt, including the default, means the frame's Time.deltaTime is used.
            if (dt < 0)
            {
                dt = Time.deltaTime;
            }

            if (_count != 0)
            {
                _timeout -= dt;

                if (_timeout <= 0)
                {
                    _timeout = _maxTimeout - _timeout;

                    // A negative count is never decremented, which keeps the timer repeating
                    // indefinitely.
                    if (_count > 0)
                    {
                        _count--;
                    }

                    a = true;
                }
            }
            else
            {
                a = true;
            }
            return a;
        }

        /// <summary>
        /// Restores the count from construction, so Restart(3) on a 2-shot timer gives two more
        /// 3-second cycles.
        /// </summary>
        public void Restart(float timeout)
        {
            _timeout = timeout;
            _maxTimeout = timeout;
            _count = _defaultCount;
        }

        public float GetRest()
        {
            return _timeout;
        }

        /// <summary>
        /// Subtracting time brings expiry closer, and a negative value extends the current cycle.
        /// </summary>
        public void Append(float time)
        {
            _timeout -= time;
        }
    }
}
