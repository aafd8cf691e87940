/*
 * Toggles an on/off flag on a button, swaps the button sprite to match, and plays or stops the
 * linked music source.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.GUI
{
    [RequireComponent(typeof(Button))]
    public class ToggleButton : MonoBehaviour
    {
        [SerializeField]
        private Sprite _toggleOnSprite;

        [SerializeField]
        private Sprite _toggleOffSprite;

        /// <summary>
        /// This starting value comes from the inspector. The sprite and music are only set on the
        /// first Toggle, so the scene must start with them matching this value.
        /// </summary>
        [SerializeField]
        private bool _isOn;

        [SerializeField]
        private Image _buttonImage;

        [SerializeField]
        private AudioSource _gameplayMusicAudioSource;

        public bool IsOn { get { return _isOn; } }

        public void Toggle()
        {
            _isOn = !_isOn;
            _buttonImage.sprite = _isOn ? _toggleOnSprite : _toggleOffSprite;
            if (_isOn)
            {
                _gameplayMusicAudioSource.Play();
            }
            else
            {
                _gameplayMusicAudioSource.Stop();
            }
        }
    }
}
