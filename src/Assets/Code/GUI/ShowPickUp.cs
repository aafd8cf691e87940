/*
 * Shows one animated pickup popup with a gold, fuel or trophy sprite and a short text. Each Show
 * method sets the image and text, then resets and sets the "Show" trigger, so a trigger not yet
 * used cannot stack up. It needs an Animator on the same object.
 */
using IxveRio.DigDig.Assets.Code.Gameplay;
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.DigDig.Assets.Code.GUI
{
    public class ShowPickUp : MonoBehaviour
    {
        public Text PickUpText;
        public Image PickUpImage;
        public Sprite Gold;
        public Sprite Fuel;

        /// <summary>
        /// Indexed by trophy rank: 0, 1 or 2 as passed from GuiManager.
        /// </summary>
        public Sprite[] Trophies;

        private Animator _animator;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        public void ShowGold(string text)
        {
            PickUpImage.sprite = Gold;
            PickUpText.text = text;
            _animator.ResetTrigger("Show");
            _animator.SetTrigger("Show");
        }

        public void ShowFuel(string text)
        {
            PickUpImage.sprite = Fuel;
            PickUpText.text = text;
            _animator.ResetTrigger("Show");
            _animator.SetTrigger("Show");
        }

        public void ShowTrophy(int index)
        {
            PickUpImage.sprite = Trophies[index];
            // Trophy popups show only the sprite, with no text.
            PickUpText.text = string.Empty;
            _animator.ResetTrigger("Show");
            _animator.SetTrigger("Show");
        }

    }
}
