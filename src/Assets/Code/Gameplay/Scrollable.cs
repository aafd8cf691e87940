/*
 * Moves an object upward by a given distance with a time-based lerp coroutine. Calling MoveUp
 * during a move first snaps to the old target, so moves add up rather than being lost. Reset snaps
 * and then returns to the position captured in Awake.
 */
using System.Collections;
using UnityEngine;

namespace IxveRio.DigDig.Assets.Code.Gameplay
{
    public class Scrollable : MonoBehaviour
    {
        private bool _isMoving;
        private Vector3 _initialPosition;
        private Vector3 _currentTargetPosition;
        private Vector3 _lerpStartPosition;
        private Vector3 _lerpEndPosition;
        private float _lerpSpeed;

        public bool IsMoving
        {
            get
            {
                return _isMoving;
            }
        }

        private void Awake()
        {
            _initialPosition = transform.position;
        }

        public virtual void Reset()
        {
            // Snap first, which stops any running Lerp; otherwise it would keep moving the object
            // after the reset.
            Snap();
            transform.position = _initialPosition;
        }

        public void Snap()
        {
            // The coroutine was started by name, so it can only be stopped by the same name.
            StopCoroutine("Lerp");

            transform.position = _currentTargetPosition;
            _isMoving = false;
        }

        public virtual void MoveUp(float distance, float speed)
        {
            if(_isMoving)
            {
                Snap();
            }

            // The target puts x and z at 0 and adds distance only to y.
            _currentTargetPosition = new Vector3(0, transform.position.y + distance, 0);
            _isMoving = true;
            _lerpStartPosition = transform.position;
            _lerpEndPosition = new Vector3(0, transform.position.y + distance, 0);
            _lerpSpeed = speed;
            StartCoroutine("Lerp");
        }

        IEnumerator Lerp()
        {
            float distance = Vector3.Distance(_lerpStartPosition, _lerpEndPosition);
            float startTime = Time.time;
            // The speed scales with distance, so a move always lasts 0.05 / _lerpSpeed seconds.
            // Example: _lerpSpeed 1 finishes in 0.05 s for any distance. A zero distance skips the
            // loop.
            float lerpSpeed = ((distance / 0.05f) * _lerpSpeed);
            float distCovered = 0;

            while (distCovered < distance)
            {
                distCovered = (Time.time - startTime) * lerpSpeed;
                float t = distCovered / distance;
                // Vector3.Lerp clamps t to 1, so the last frame lands exactly on the end position
                // even when distCovered overshoots.
                transform.position = Vector3.Lerp(_lerpStartPosition, _lerpEndPosition, t);

                yield return null;
            }

            _isMoving = false;
        }
    }
}
