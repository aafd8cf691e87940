/*
 * Blinks the required Text component by switching its alpha between 0 and 1 every Interval
 * seconds. It has the same timing as BlinkingSprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.DigDig.Assets.Code.GUI
{
    [RequireComponent(typeof(Text))]
    public class BlinkingText : MonoBehaviour
    {
        public float Interval;
        private Text _textComponent;
        private float _lastBlinkTime;
        
        private void Awake()
        {
            _textComponent = GetComponent<Text>();
        }

        private void Update()
        {
            if (_lastBlinkTime + Interval <= Time.time)
            {
                var c = _textComponent.color;
                // Only an alpha of exactly 0 turns to 1; for example, a partly transparent 0.5
                // first becomes 0.
                c.a = c.a == 0 ? 1 : 0;
                _textComponent.color = c;
                _lastBlinkTime = Time.time;
            }
        }
    }
}
