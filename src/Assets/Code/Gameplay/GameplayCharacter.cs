/*
 * Holds the player's run state: fuel, lives, gold, best run and trophy thresholds, loaded from and
 * saved to PlayerPrefs. Awake writes default keys when missing, loads the values, applies the
 * saved character model and calls Reset. Update notices when fuel or lives reach zero and raises
 * OnPlayerDeath once, until Reset clears the flag. Changes to Lives raise
 * OnPlayerLivesCountChanged, and Dig shakes the main camera.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using IxveRio.DigDig.Assets.Code.Data;
using UnityEngine;

namespace IxveRio.DigDig.Assets.Code.Gameplay
{
    public class GameplayCharacter : MonoBehaviour
    {
        public GameObject Drill;

        public GameObject Skull;

        private SpriteRenderer _spriteRenderer;

        private int _lives;

        private float _fuel;

        private bool _deathEventNotified;

        private CharacterDataModel _data;

        /// <summary>
        /// Flips on every shake step and persists between shakes, making the camera jitter back and
        /// forth.
        /// </summary>
        private int _cameraShakeSign = -1;

        /// <summary>
        /// The camera's rest position, restored at the end of every shake.
        /// </summary>
        private Vector3 _cameraPosition;

        private Sprite _currentSprite;

        public event EventHandler OnPlayerDeath;
        public event EventHandler OnPlayerLivesCountChanged;

        public int BestRun { get; set; }

        public int Gold { get; set; }

        /// <summary>
        /// Trophy thresholds in descending order, highest first, as they are loaded and as
        /// GuiManager keeps them.
        /// </summary>
        public List<int> Trophies { get; set; }

        public Sprite CurrentSprite
        {
            get
            {
                return _currentSprite;
            }
        }

        public float Fuel
        {
            get
            {
                return _fuel;
            }
            set
            {
                // Only the top is clamped to 100; a value below zero is kept, and the death check
                // uses <= 0.
                _fuel = value;

                if (_fuel > 100)
                {
                    _fuel = 100;
                }
            }
        }

        public int Lives
        {
            get
            {
                return _lives;
            }

            set
            {
                // Setting the same value does nothing. Only a drop starts the red Hurt flash, so
                // Reset raising lives to 3 does not flash. The event fires after assignment, so
                // listeners read the new count.
                if (value != _lives)
                {
                    if (value < _lives)
                    {
                        StartCoroutine(Hurt());
                    }
                    _lives = value;
                    NotifyLifeCountChanged();
                }
            }
        }

        public bool IsDead { get; set; }

        public string Name { get; private set; }

        private void Awake()
        {
            if (!PlayerPrefs.HasKey("PlayerGold"))
            {
                PlayerPrefs.SetInt("PlayerGold", 0);
            }

            if (!PlayerPrefs.HasKey("BestRun"))
            {
                PlayerPrefs.SetInt("BestRun", 0);
            }

            if (!PlayerPrefs.HasKey("GoldTrophy"))
            {
                // The defaults 100, 50 and 10 are written only when GoldTrophy is missing.
                PlayerPrefs.SetInt("GoldTrophy", 100);
                PlayerPrefs.SetInt("SilverTrophy", 50);
                PlayerPrefs.SetInt("BronzeTrophy", 10);
            }

            Trophies = new List<int>();

            Trophies.Add(PlayerPrefs.GetInt("GoldTrophy"));
            Trophies.Add(PlayerPrefs.GetInt("SilverTrophy"));
            Trophies.Add(PlayerPrefs.GetInt("BronzeTrophy"));

            BestRun = PlayerPrefs.GetInt("BestRun");
            Gold = PlayerPrefs.GetInt("PlayerGold");

            _spriteRenderer = GetComponent<SpriteRenderer>();
            var characterRepository = new CharacterDataRepository();
            ChangeModel(characterRepository.GetCharacter(PlayerPrefs.GetString("CurrentCharacter")));

            _cameraPosition = new Vector3(0, 1.5f, -10);

            _currentSprite = _spriteRenderer.sprite;

            Reset();
        }

        public void Dig(BlockType blockType)
        {
            // Stone shakes three times as hard as other blocks: 0.09 against 0.03.
            StartCoroutine(Shake(blockType == BlockType.Stone ? 0.09f : 0.03f));
        }

        private IEnumerator Shake(float amplitude)
        {
            // Over four frames it moves the camera by ±amplitude on x and y. Starting with sign -1
            // it goes 0.03 off, back, off, back, and then snaps to _cameraPosition.
            for (int i = 0; i < 4; i++)
            {
                Camera.main.transform.position += new Vector3(amplitude * _cameraShakeSign,
                                                            amplitude * _cameraShakeSign,
                                                            0f);
                _cameraShakeSign *= -1;
                yield return null;
            }
            Camera.main.transform.position = _cameraPosition;

        }

        public void ChangeModel(CharacterDataModel model)
        {
            _data = model;
            Name = _data.Name;
            _spriteRenderer.sprite = _data.Sprite;
            _currentSprite = _data.Sprite;
            PlayerPrefs.SetString("CurrentCharacter", _data.Name);
            PlayerPrefs.Save();
        }

        public void Reset()
        {
            Fuel = 100;
            Lives = 3;
            _deathEventNotified = false;

            // Reapplying the model restores the sprite that Update cleared on death.
            if(_data != null)
            {
                ChangeModel(_data);
            }

            Drill.SetActive(true);
            Skull.SetActive(false);
        }

        private IEnumerator Hurt()
        {
            _spriteRenderer.color = Color.red;
            yield return null;
            yield return null;
            yield return null;
            yield return null;
            _spriteRenderer.color = Color.white;
            yield return null;
        }

        private void Update()
        {
            // Fuel or lives at zero or below ends the run. _deathEventNotified keeps the death
            // handling from running again every frame until Reset.
            if (Fuel <= 0 || Lives <= 0)
            {
                if (!_deathEventNotified)
                {
                    IsDead = true;
                    Drill.SetActive(false);
                    _spriteRenderer.sprite = null;
                    Skull.gameObject.SetActive(true);

                    var handler = OnPlayerDeath;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }

                    _deathEventNotified = true;

                    // Gold is saved at death, so it is kept even if the game closes on the
                    // game-over screen.
                    PlayerPrefs.SetInt("PlayerGold", Gold);
                    PlayerPrefs.Save();
                }
            }
        }

        private void NotifyLifeCountChanged()
        {
            var handler = OnPlayerLivesCountChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
