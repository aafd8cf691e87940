using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.GUI
{
    public class BlinkingSprite : MonoBehaviour
    {
        public float Interval;
        private Image _spriteRenderer;
        private float _lastBlinkTime;
        private void Awake()
        {
            _spriteRenderer = GetComponent<Image>();
        }

        private void Update()
        {
            if (_lastBlinkTime + Interval <= Time.time)
            {
                var a = _spriteRenderer.color.a;
                var c = _spriteRenderer.color;
                a = a == 0 ? 1 : 0;
                c.a = a;
                _spriteRenderer.color = c;
                _lastBlinkTime = Time.time;
            }
        }
    }
}
