/*
 * Turns arrow keys, the first touch, or a UI call to Dig into OnDig events carrying a left or
 * right direction. All three paths go through NotifyOnDig, which drops any input arriving within
 * InputInterval seconds of the last accepted one. LateUpdate polls keys and touch only while
 * IsEnabled is true; Dig is not gated by IsEnabled.
 */
using System;
using System.Linq;
using UnityEngine;

namespace IxveRio.DigDig.Assets.Code.Gameplay.Controls
{
    public class GameplayInput : MonoBehaviour
    {
        public float InputInterval;

        private float _center;

        private float _lastInputTime;

        public event EventHandler<GameplayInputEventArgs> OnDig;

        public bool IsEnabled { get; set; }

        private void Awake()
        {
            // Computed once, so a later change of screen width does not move the split.
            _center = Screen.width / 2f;
        }

        public void Dig(int side)
        {
            // -1 means left; any other value means right.
            NotifyOnDig(side == -1 ? DigDirection.Left : DigDirection.Right);
        }

        private void NotifyOnDig(DigDirection digDirection)
        {
            // Only accepted inputs move _lastInputTime. Example: with InputInterval 0.2 and the
            // last dig at 5.0 s, the next one is accepted from 5.2 s on. _lastInputTime starts at
            // 0, so nothing is accepted before Time.time reaches InputInterval.
            if (_lastInputTime + InputInterval <= Time.time)
            {
                var handler = OnDig;
                if (handler != null)
                {
                    handler(this, new GameplayInputEventArgs(digDirection));
                }

                _lastInputTime = Time.time;
            }
        }

        private void ProcessTouchInput()
        {
            // Only the first touch counts, and only on the frame it begins. A touch at or right of
            // the centre digs right.
            if (Input.touches.Count() > 0)
            {
                var touch = Input.GetTouch(0);

                if (touch.phase == TouchPhase.Began)
                {
                    DigDirection digDirection = touch.position.x >= _center
                                                    ? DigDirection.Right
                                                    : DigDirection.Left;

                    NotifyOnDig(digDirection);
                }
            }
        }

        private void ProcessKeyboardInput()
        {
            // If both arrows go down in the same frame, left wins.
            if (Input.GetKeyDown(KeyCode.LeftArrow))
            {
                NotifyOnDig(DigDirection.Left);
            }
            else if (Input.GetKeyDown(KeyCode.RightArrow))
            {
                NotifyOnDig(DigDirection.Right);
            }
        }

        private void LateUpdate()
        {
            if (IsEnabled)
            {
                // Keys are read before touch. With a nonzero InputInterval, a touch in the same
                // frame as an accepted key press is dropped by the throttle.
                ProcessKeyboardInput();
                ProcessTouchInput();
            }
        }
    }

    public class GameplayInputEventArgs : EventArgs
    {
        public GameplayInputEventArgs(DigDirection digDirection)
        {
            DigDirection = digDirection;
        }

        public DigDirection DigDirection { get; private set; }
    }
}
