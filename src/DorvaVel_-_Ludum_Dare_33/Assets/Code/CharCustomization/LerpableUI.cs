/*
 * Moves a UI element to a target anchored position over one second with smoothstep easing. The
 * RectTransform is cached in Awake, so MoveTo must be called after Awake.
 */
using UnityEngine;
using System.Collections;

namespace IxveRio.DigDig.Assets.Code.CharCustomization
{
    public class LerpableUI : MonoBehaviour
    {
        private RectTransform _rectTransform;

        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        public void MoveTo(Vector2 anchoredPosition)
        {
            StartCoroutine(SmoothLerp(_rectTransform.anchoredPosition, anchoredPosition, 1));
        }

        private IEnumerator SmoothLerp(Vector2 from, Vector2 to, float time)
        {
            var t = 0f;
            // t rises past 1 on the last frame; SmoothStep clamps it, so the element ends exactly
            // at the target.
            while (t <= 1)
            {
                t += Time.deltaTime / time;
                _rectTransform.anchoredPosition = Vector2.Lerp(from, to, Mathf.SmoothStep(0f, 1f, t));
                yield return null;
            }
        }
    }
}
