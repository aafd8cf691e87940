/*
 * Blinks the attached Image by switching its alpha between 0 and 1 every Interval seconds; any
 * other alpha becomes 0 on the first toggle.
 */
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
            // _lastBlinkTime starts at 0, so the first toggle comes once Time.time reaches
            // Interval; an Interval of 0 toggles every frame.
            if (_lastBlinkTime + Interval <= Time.time)
            {
                var c = _image.color;
                c.a = c.a == 0 ? 1 : 0;
                _image.color = c;
                _lastBlinkTime = Time.time;
            }
        }
    }
}
