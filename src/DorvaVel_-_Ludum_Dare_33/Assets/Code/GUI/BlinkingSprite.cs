using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.GUI
{
    public class BlinkingSprite : MonoBehaviour
    {
        public float Interval;
        private Image _image;
        private float _lastBlinkTime;
        private void Awake()
        {
            _image = GetComponent<Image>();
        }

        private void Update()
        {
            if (_lastBlinkTime + Interval <= Time.time)
            {
                var a = _image.color.a;
                var c = _image.color;
                a = a == 0 ? 1 : 0;
                c.a = a;
                _image.color = c;
                _lastBlinkTime = Time.time;
            }
        }
    }
}
