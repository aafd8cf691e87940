/*
 * Runs the character selection and purchase screen. Start builds a horizontal strip of slots from
 * the repository's characters. Dragging, and the glide after it, scroll the strip, and the slot
 * nearest x = 0 becomes the current one, shown large with its name and button. ButtonClick either
 * switches the gameplay model to an owned character and raises OnCustomizationClose, or, when gold
 * suffices, buys it, saves ownership and gold to PlayerPrefs and plays the ShakeImage celebration
 * before closing. Start must run before Show, the drag handlers or ButtonClick, since they all
 * read _currentImage.
 */
using Assets.Code.GUI;
using IxveRio.DigDig.Assets.Code.Data;
using IxveRio.DigDig.Assets.Code.Gameplay;
using IxveRio.DigDig.Assets.Code.GUI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IxveRio.DigDig.Assets.Code.CharCustomization
{
    public class CharCustomizationManager : MonoBehaviour
    {        
        public IndexedImage SlotPrefab;
        public Image Panel;
        public IndexedImage CurrentImage;

        public Text CharacterNameText;
        public Text ButtonText;
        public Image ButtonContentImage;
        public Button SelectButton;

        public GameplayCharacter _gameplayCharacter;

        public Text GoldCount;

        public Sprite NormalButtonSprite;
        public Sprite DisabledButtonSprite;

        public Sprite Hands;
        public Sprite HandsGrey;

        public Sprite GoldButton;

        /// <summary>
        /// Slots in the same order as _characters, so a slot's Index is also its position in both
        /// lists.
        /// </summary>
        private List<IndexedImage> _images = new List<IndexedImage>();
        private List<CharacterDataModel> _characters = new List<CharacterDataModel>();

        /// <summary>
        /// Pointer positions in screen pixels; OnDrag and OnDragEnd measure movement against
        /// _dragLastFramePosition.
        /// </summary>
        private Vector2 _dragBegin;
        private Vector2 _dragLastFramePosition;

        

        public ParticleSystem Particles;

        public Text CharCounterText;

        public event EventHandler OnCustomizationClose;

        private void Start()
        {
            var repo = new CharacterDataRepository();
            _characters = new List<CharacterDataModel>(repo.GetCharacters());
            // Slots are laid out 128 units apart from x = 0, so the first character starts centred
            // and becomes the current one.
            for (int i = 0; i < _characters.Count; i++)
            {
                var newImage = Instantiate(SlotPrefab);
                newImage.transform.SetParent(Panel.rectTransform);
                newImage.rectTransform.anchoredPosition3D = new Vector3(i * 128, 0, 0);
                newImage.rectTransform.localScale = new Vector3(1f, 1f, 1f);
                _images.Add(newImage);
                // Owned characters get the colour sprite and their child image shown; others get
                // the "_bw" sprite with the child hidden.
                if (_characters[i].Bought)
				{
                    newImage.sprite = _characters[i].Sprite;
                    newImage.ChildImageGameObject.SetActive(true);
                }
                else
				{
                    newImage.sprite = _characters[i].SpriteBW;
                    newImage.ChildImageGameObject.SetActive(false);
                }
                
                // Appending the index keeps object names distinct even when two characters share a
                // sprite.
                newImage.name = newImage.sprite.name + i.ToString();
                newImage.Index = i;
            }
            // Needs at least one character; the repository's constructor already reads
            // _characters[0].
            _currentImage = _images[0];
            CurrentImage.sprite = _currentImage.sprite;

            CharacterNameText.text = _characters[_currentImage.Index].Name;
            CurrentImage.transform.FindChild("Image").gameObject.SetActive(_characters[_currentImage.Index].Bought);

            // GetInt returns 0 when no gold has been stored yet.
            _gold = PlayerPrefs.GetInt("PlayerGold");
            GoldCount.text = _gold.ToString();

            // Shows owned over total, e.g. 3 of 8 bought gives "3/8".
            CharCounterText.text = _characters.Count(c => c.Bought).ToString() + "/" + _characters.Count();

            UpdateButton();
        }

        /// <summary>
        /// Re-reads stored gold so the count and the button's enabled or disabled sprite match the
        /// current balance each time the screen opens.
        /// </summary>
        public void Show()
        {
            _gold = PlayerPrefs.GetInt("PlayerGold");
            GoldCount.text = _gold.ToString();
            UpdateButton();
        }

        /// <summary>
        /// An owned character is equipped and the screen closes at once; an unowned one is bought
        /// only if Price &lt;= gold, and nothing happens otherwise.
        /// </summary>
        public void ButtonClick()
        {
            if (_characters[_currentImage.Index].Bought)
            {
                _gameplayCharacter.ChangeModel(_characters[_currentImage.Index]);
                NotifyCustomizationClose();
            }
            else
            {
                if (_characters[_currentImage.Index].Price <= _gold)
                {
                    _gameplayCharacter.ChangeModel(_characters[_currentImage.Index]);
                    _characters[_currentImage.Index].Bought = true;
                    _currentImage.sprite = _characters[_currentImage.Index].Sprite;
                    _currentImage.ChildImageGameObject.SetActive(true);
                    _gold -= _characters[_currentImage.Index].Price;
                    GoldCount.text = _gold.ToString();
                    // Writing 1 under the character's name is how CharacterDataRepository reads
                    // Bought on the next load.
                    PlayerPrefs.SetInt(_characters[_currentImage.Index].Name, 1);
                    PlayerPrefs.SetInt("PlayerGold", _gold);
                    PlayerPrefs.Save();
                    _gameplayCharacter.Gold = _gold;
                    // The screen closes at the end of ShakeImage, not here.
                    StartCoroutine(ShakeImage());
                    
                    CharCounterText.text = _characters.Count(c => c.Bought).ToString() + "/" + _characters.Count();
                }
            }
        }

        /// <summary>
        /// Hides the strip, jitters the large image for about 1.5 seconds, then switches it to the
        /// colour sprite, starts the "Dancing" animation and schedules reset and close 2.5 seconds
        /// later.
        /// </summary>
        private IEnumerator ShakeImage()
        {
            FanfaraAudioSource.Play();
            SelectButton.image.sprite = GoldButton;
            foreach (var i in _images)
            {
                i.gameObject.SetActive(false);
            }

            var scaleX = 1f;
            var scaleY = 1f;
            var t = 0f;
            Vector3 pos = CurrentImage.rectTransform.anchoredPosition;
            int sign = 1;
            // Each frame the offset flips sign, so the image shakes back and forth around pos
            // instead of drifting.
            while (t < 1.5f)
            {
                CurrentImage.rectTransform.rotation = Quaternion.identity;
                var offset = UnityEngine.Random.Range(-3f, 3);
                CurrentImage.rectTransform.anchoredPosition = pos + new Vector3(offset * sign, offset * sign);
                CurrentImage.rectTransform.Rotate(new Vector3(0, 0, 1), offset * sign);
                // Grows 0.2% per frame, clamped to 1.68, so about 260 frames are needed to reach
                // full size.
                scaleX *= 1.002f;
                scaleY *= 1.002f;
                scaleX = Mathf.Clamp(scaleX, 1f, 1.68f);
                scaleY = Mathf.Clamp(scaleY, 1f, 1.68f);
                CurrentImage.rectTransform.localScale = new Vector3(scaleX, scaleY, 1f);
                t += Time.deltaTime;
                sign *= -1;
                yield return null;
            }
            CheerAudioSource.Play();
            CurrentImage.sprite = _characters[_currentImage.Index].Sprite;
            CurrentImage.rectTransform.localScale = new Vector3(1.68f, 1.68f, 1f);
            BuyCharacterAnimator.enabled = true;
            BuyCharacterAnimator.SetBool("Dancing", true);
            foreach (var i in _images)
            {
                i.gameObject.SetActive(true);
            }
            CurrentImage.transform.FindChild("Image").gameObject.SetActive(_characters[_currentImage.Index].Bought);
            CurrentImage.rectTransform.rotation = Quaternion.identity;
            CurrentImage.rectTransform.anchoredPosition = pos;
            CurrentImage.rectTransform.localScale = new Vector3(1f, 1f, 1f);
            
            // Invoke looks methods up by name, so renaming either target breaks these calls
            // silently.
            Invoke("ResetDancingCharPositionScale", 2.5f);
            Invoke("NotifyCustomizationClose", 2.5f);
        }

        /// <summary>
        /// Undoes the purchase celebration; Update also calls it on Escape.
        /// </summary>
        private void ResetDancingCharPositionScale()
        {
            BuyCharacterAnimator.SetBool("Dancing", false);
            CurrentImage.rectTransform.localScale = new Vector3(1f, 1f, 1f);
            CurrentImage.rectTransform.localRotation = Quaternion.identity;
            SelectButton.image.sprite = NormalButtonSprite;
        }

        private void NotifyCustomizationClose()
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null call.
            var e = OnCustomizationClose;
            if (e != null)
            {
                e(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Owned characters show the content image and no text; unowned ones show the price, e.g.
        /// 150 as "150G".
        /// </summary>
        private void UpdateButton()
        {
            if (_characters[_currentImage.Index].Bought)
            {
                ButtonText.text = string.Empty;
                ButtonContentImage.gameObject.SetActive(true);
                SelectButton.image.sprite = NormalButtonSprite;
            }
            else
            {
                ButtonText.text = _characters[_currentImage.Index].Price.ToString() + "G";
                ButtonContentImage.gameObject.SetActive(false);
                // The disabled sprite is only visual; ButtonClick makes its own price check.
                if (_characters[_currentImage.Index].Price > _gold)
                {
                    SelectButton.image.sprite = DisabledButtonSprite;
                }
                else
                {
                    SelectButton.image.sprite = NormalButtonSprite;
                }
            }
        }


        public void OnBeginDrag(BaseEventData eventData)
        {
            // Assumes pointer input, since the cast yields null for any other event data.
            _dragBegin = (eventData as PointerEventData).position;
            _dragLastFramePosition = _dragBegin;
        }

        public void OnDrag(BaseEventData eventData)
        {
            var e = eventData as PointerEventData;
            // Positive when the pointer moves left. For example, 30 px in a 0.016 s frame gives
            // 0.48.
            var velocity = (_dragLastFramePosition.x - e.position.x) * Time.deltaTime;
            // Any value past 0.25 is replaced by 0.5 with the same sign, so 0.48 becomes 0.5.
            if (Mathf.Abs(velocity) > 0.25)
            {
                velocity = 0.5f * Mathf.Sign(velocity);
            }
            
            foreach (var image in _images)
            {
                // Lerping halfway toward x - 100 * velocity moves each slot by 50 * velocity,
                // about 25 units at the 0.5 cap, and pulls y halfway to 0.
                image.rectTransform.anchoredPosition = Vector2.Lerp(image.rectTransform.anchoredPosition, new Vector2(image.rectTransform.anchoredPosition.x - (100 * velocity), 0), 0.5f);
                // Keeps whichever slot is closest to x = 0 as current, remembering the one it
                // replaces so its alpha can be restored.
                if (Mathf.Abs(image.rectTransform.anchoredPosition.x) < Mathf.Abs(_currentImage.rectTransform.anchoredPosition.x))
                {
                    _previous = _currentImage;
                    _currentImage = image;
                }
            }
            _dragLastFramePosition = e.position;

            ShowCurrentImage();
            UpdateButton();
        }

        public void OnDragEnd(BaseEventData eventData)
        {
            var e = eventData as PointerEventData;

            // Raw pixel difference of the last frame, not scaled by time, used as a per-frame
            // shift in Lerp.
            var velocity = new Vector2((_dragLastFramePosition.x - e.position.x), 0);
            
            var min = _images.First().rectTransform.anchoredPosition.x;
            var max = _images.Last().rectTransform.anchoredPosition.x;
            // Past the ends the glide is replaced by a push back. For example, a first slot at x =
            // 160 gives Clamp(60, 25, 40) = 40, negated in Lerp to move everything left.
            if (velocity.x < 0 && min > 100)
            {
                velocity = new Vector2(Mathf.Clamp(min - 100, 25, 40), 0);
            }
            if (velocity.x > 0 && max < -100)
            {
                velocity = new Vector2(Mathf.Clamp(max + 100, -40, -25), 0);
            }

            foreach (var i in _images)
            {
                // Each slot gets its own glide, all started with the same velocity so the spacing
                // is kept.
                StartCoroutine(Lerp(i.rectTransform, velocity * -1));
            }
        }

        private IndexedImage _currentImage;
        private IndexedImage _previous;
        private int _gold;
        public Animator BuyCharacterAnimator;
        public AudioSource FanfaraAudioSource;
        public AudioSource CheerAudioSource;

        /// <summary>
        /// Shows the current character large and hides its slot in the strip through alpha 0,
        /// showing the previously current slot again.
        /// </summary>
        private void ShowCurrentImage()
        {
            var sprite = _characters[_currentImage.Index].Bought
                ? _characters[_currentImage.Index].Sprite
                : _characters[_currentImage.Index].SpriteBW;
            CurrentImage.sprite = sprite;

            CharacterNameText.text = _characters[_currentImage.Index].Name;
            CurrentImage.transform.FindChild("Image").gameObject.SetActive(_characters[_currentImage.Index].Bought);

            // If no change happened since the last call, _previous is the same slot and ends at
            // alpha 1.
            _currentImage.CanvasGroup.alpha = 0;
            if (_previous != null)
            {
                _previous.CanvasGroup.alpha = 1;
            }
        }

        /// <summary>
        /// Shifts one slot by velocity each frame for about 0.2 seconds while velocity decays
        /// toward zero, faster as time grows.
        /// </summary>
        private IEnumerator Lerp(RectTransform rect, Vector2 velocity)
        {
            var time = 0f;
            while (time < 0.2f)
            {                
                rect.anchoredPosition += velocity;
                velocity = Vector2.Lerp(velocity, Vector2.zero, time);
                time += Time.smoothDeltaTime;
                foreach (var img in _images)
                {

                    // Every running glide rescans all slots, so the current slot stays the one
                    // nearest x = 0 throughout the motion.
                    if (Mathf.Abs(img.rectTransform.anchoredPosition.x) < Mathf.Abs(_currentImage.rectTransform.anchoredPosition.x))
                    {
                        _previous = _currentImage;
                        _currentImage = img;
                    }
                }
                ShowCurrentImage();
                yield return null;
            }
            UpdateButton();
        }

        /// <summary>
        /// Escape closes the screen from any state, including during the purchase celebration.
        /// </summary>
        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ResetDancingCharPositionScale();
                NotifyCustomizationClose();
            }
        }
    }
}
