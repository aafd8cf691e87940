/*
 * Drives the game's HUD and screen switching by subscribing in Awake to events from the
 * title-screen animator behaviour, StageEngine and GameplayCharacter, and to the customization
 * manager only while customization is open. Each event switches whole groups of GameObjects on or
 * off: leaving the title shows the pre-gameplay group, starting a run swaps it for the gameplay
 * group, a death records best run and trophy thresholds in PlayerPrefs and shows the game-over
 * group 1.5 s later, and a reset returns to the pre-gameplay group. Every dug block raises the
 * depth counter, may show a pickup popup and checks the trophy thresholds. Update polls fuel and
 * gold while a run is on, and watches for Escape on the tweet panel and Space on the game-over
 * screen. The public methods are button handlers for the rewarded ad, the tweet panel,
 * customization and the more-games link.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using Assets.Code.Other;
using IxveRio.DigDig.Assets.Code.CharCustomization;
using IxveRio.DigDig.Assets.Code.Gameplay;
using IxveRio.DigDig.Assets.Code.Gameplay.Controls;
using IxveRio.DigDig.Assets.Code.Other;

namespace IxveRio.DigDig.Assets.Code.GUI
{
    public class GuiManager : MonoBehaviour
    {
        #region Public Fields

        /// <summary>
        /// Pre-gameplay group: shown when the title screen exits and on reset, and hidden when a
        /// run starts.
        /// </summary>
        public GameObject[] PreGameplayObjects;
        public GameObject[] GameplayObjects;
        public GameObject[] GameOverObjects;
        public GameObject[] CustomizationObjects;

        /// <summary>
        /// Heart i shows full while i is less than the character's Lives, so this array needs at
        /// least as many entries as lives can reach (3 after a character reset).
        /// </summary>
        public Image[] Hearts;
        public Image FuelIndicator;
        public Text GameplayGoldCounter;
        public Text PregameplayGoldCounter;
        public Text DepthCounter;

        public Sprite HeartFull;
        public Sprite HeartEmpty;
        public Text BestRun;
        public Button LeftButton;
        public Button RightButton;

        public Text GameoverScore;
        public Text GameoverGold;
        /// <summary>
        /// Filled from the first three Trophies entries, so it needs three elements.
        /// </summary>
        public Text[] GameoverTrophies;

        public ShowPickUp PickUp;
        public ShowPickUp TrophyPopup;
        public Button VideoAdButton;
        public Button TweetButton;

        /// <summary>
        /// Hidden while customization is open and shown again when it closes.
        /// </summary>
        public GameObject[] TapArrows;
        public Text BonusGoldText;
        public RectTransform BonusGoldPanel;
        public AudioClip BonusGoldClip;
        public Animator BonusGoldAnimator;
        public AudioClip TrophyAudioClip;

        public RectTransform TwitterPanel;
        public InputField TwitterInputField;
        public Button TwitterOkButton;
        public Image TwitterImage;

        public RectTransform TutorialScreen;

        public string MoreGamesURL;

        #endregion

        #region Event Handlers

        private void OnBlockDig(object sender, DigBlockEventArgs e)
        {
            // Only Gold, Diamond, TimeBonus and Chest show a popup. The chest amount comes from
            // e.Args[0], so chest events must be raised with the args constructor.
            switch (e.BlockType)
            {
                case BlockType.Dirt:
                    break;
                case BlockType.Gold:
                    PickUp.ShowGold("+1G");
                    break;
                case BlockType.Diamond:
                    PickUp.ShowGold("+5G");
                    break;
                case BlockType.Stone:
                    break;
                case BlockType.TimeBonus:
                    PickUp.ShowFuel("+30 Fuel");
                    break;
                case BlockType.Obsidian:
                    break;
                case BlockType.Clay:
                    break;
                case BlockType.Chest:
                    PickUp.ShowGold("+" + e.Args[0].ToString() + "G");
                    break;
                case BlockType.Debuff:
                    break;
                default:
                    break;
            }

            // The fuel indicator flashes on every dig, whatever the block type.
            StartCoroutine(FlashFuel());

            // Depth counts dug blocks, one per event. The trophy check uses the new value, so the
            // dig that brings depth to 10 pops a trophy whose threshold is 10.
            _depth++;
            CheckTrophyPopup();
            DepthCounter.text = _depth.ToString();
        }

        private void OnGameReset(object sender, EventArgs e)
        {
            // Hides the game-over and gameplay groups and shows the pre-gameplay group, putting
            // the UI back to its pre-run state.
            foreach (GameObject GameOverObject in GameOverObjects)
            {
                GameOverObject.SetActive(false);
            }

            foreach (GameObject gameplayObject in GameplayObjects)
            {
                gameplayObject.gameObject.SetActive(false);
            }

            foreach (GameObject preGameplayObject in PreGameplayObjects)
            {
                preGameplayObject.gameObject.SetActive(true);
            }

            _depth = 0;
            DepthCounter.text = _depth.ToString();

            LeftButton.gameObject.SetActive(true);
            RightButton.gameObject.SetActive(true);

            BestRun.text = "best " + _character.BestRun.ToString();

            _character.gameObject.SetActive(true);

            PregameplayGoldCounter.text = _character.Gold.ToString();

            // Clearing this flag stops Update from calling _engine.Reset again on Space.
            _gameoverScreen = false;
        }

        private void OnPlayerDeath(object sender, EventArgs e)
        {
            PregameplayGoldCounter.text = _character.Gold.ToString();

            LeftButton.gameObject.SetActive(false);
            RightButton.gameObject.SetActive(false);

            // Strictly greater, so equalling the best run does not rewrite it. DepthCounter.text
            // already holds _depth as a string.
            if (_depth > _character.BestRun)
            {
                BestRun.text = "best " + DepthCounter.text;

                _character.BestRun = _depth;
                PlayerPrefs.SetInt("BestRun", _depth);
            }

            // Keeps the three highest values in descending order. Example: [100,50,10] with depth
            // 30 becomes [100,50,10,30], sorts to [10,30,50,100], reverses to [100,50,30,10], and
            // removing the last value leaves [100,50,30]. With a duplicate such as depth 10,
            // Remove drops an equal value, so the result is still [100,50,10].
            _character.Trophies.Add(_depth);
            _character.Trophies.Sort();
            _character.Trophies.Reverse();
            _character.Trophies.Remove(_character.Trophies.Last());

            PlayerPrefs.SetInt("GoldTrophy", _character.Trophies[0]);
            PlayerPrefs.SetInt("SilverTrophy", _character.Trophies[1]);
            PlayerPrefs.SetInt("BronzeTrophy", _character.Trophies[2]);

            PlayerPrefs.Save();

            // Invoke calls LateShowGameover by its name string, so renaming that method silently
            // stops the game-over screen.
            Invoke("LateShowGameover", 1.5f);
        }

        private void OnPlayerLivesCountChanged(object sender, EventArgs e)
        {
            // Clears every heart first, so losing a life leaves no stale full heart. Example:
            // Lives 2 sets Hearts[0] and Hearts[1] full and leaves the rest empty.
            foreach (Image heart in Hearts)
            {
                heart.sprite = HeartEmpty;
            }

            for (int i = 0; i < _character.Lives; i++)
            {
                Hearts[i].sprite = HeartFull;
            }
        }

        private void OnGameStarted(object sender, EventArgs e)
        {
            foreach (GameObject preGameplayObject in PreGameplayObjects)
            {
                preGameplayObject.gameObject.SetActive(false);
            }

            foreach (GameObject gameplayObject in GameplayObjects)
            {
                gameplayObject.gameObject.SetActive(true);
            }

            // Turns on HUD polling in Update. Nothing in this class sets it back to false.
            _gameplay = true;
        }

        private void OnTitleScreenExited(object sender, EventArgs e)
        {
            foreach (GameObject preGameplayObject in PreGameplayObjects)
            {
                preGameplayObject.gameObject.SetActive(true);
            }

            PregameplayGoldCounter.text = _character.Gold.ToString();

            LeftButton.gameObject.SetActive(true);
            RightButton.gameObject.SetActive(true);

            // Switches from menu music to gameplay music once the title screen is left.
            MenuMusic.Stop();
            GameplayMusic.Play();
        }

        private void OnCustomizationEnded(object sender, EventArgs e)
        {
            // Unsubscribes itself, because ShowCustomization subscribes again every time it opens.
            // Without this, handlers would pile up and run several times per close.
            _customizationManager.OnCustomizationClose -= OnCustomizationEnded;

            foreach (GameObject customizationObject in CustomizationObjects)
            {
                customizationObject.gameObject.SetActive(false);
            }

            _character.gameObject.SetActive(true);
            LeftButton.gameObject.SetActive(true);
            RightButton.gameObject.SetActive(true);
            // Gold is read back from PlayerPrefs rather than from _character, and both counters
            // show the same value.
            GameplayGoldCounter.text = PlayerPrefs.GetInt("PlayerGold").ToString();
            PregameplayGoldCounter.text = GameplayGoldCounter.text;

            foreach (GameObject tapArrow in TapArrows)
                tapArrow.SetActive(true);
        }

        #endregion


        #region Private Fields

        private TitleScreenStateExit _titleState;
        private StageEngine _engine;
        private GameplayCharacter _character;
        private GameplayInput _input;
        private CharCustomizationManager _customizationManager;
        /// <summary>
        /// True from the first game start on; gates fuel and gold polling in Update.
        /// </summary>
        private bool _gameplay;
        /// <summary>
        /// Blocks dug in the current run; zeroed on reset.
        /// </summary>
        private int _depth;
        private AdManager _adManager;
        private TweetImageFactory _tweetImg;
        private List<string> _tweets;
        private AudioSource _audioSource;
        /// <summary>
        /// Kept so the previous texture and its sprite can be destroyed before Tweet builds a new
        /// one.
        /// </summary>
        private Texture2D _currentTwitterTexture;
        private string _currentTwitterText;
        /// <summary>
        /// Set when the tweet panel opens, which lets Escape close it.
        /// </summary>
        private bool _twitter;
        public AudioSource MenuMusic; 
        public AudioSource GameplayMusic; 
        /// <summary>
        /// True only while the game-over screen is up, which lets Space reset the stage.
        /// </summary>
        private bool _gameoverScreen;

        #endregion

        #region Unity Functions


        private void Awake()
        {
            // The title behaviour lives on the main camera's Animator; GetBehaviour returns the
            // first matching behaviour.
            _titleState = Camera.main.GetComponent<Animator>().GetBehaviour<TitleScreenStateExit>();
            _titleState.OnTitleScreenStateExit += OnTitleScreenExited;

            // These lookups need StageEngine, GameplayCharacter, CharCustomizationManager,
            // AdManager and TweetImageFactory to exist in the scene when Awake runs.
            _engine = FindObjectOfType<StageEngine>();
            _engine.OnGameStarted += OnGameStarted;
            _engine.OnGameReset += OnGameReset;
            _engine.OnBlockDigged += OnBlockDig;

            _character = FindObjectOfType<GameplayCharacter>();
            _character.OnPlayerLivesCountChanged += OnPlayerLivesCountChanged;
            _character.OnPlayerDeath += OnPlayerDeath;

            _customizationManager = FindObjectOfType<CharCustomizationManager>();
            _adManager = FindObjectOfType<AdManager>();
            _tweetImg = FindObjectOfType<TweetImageFactory>();

            // Candidate tweet texts; Tweet picks one at random.
            _tweets = new List<string>();
            _tweets.Add("I'm deep. Getting hot.");
            _tweets.Add("We have to go deeper");
            _tweets.Add("Smells like sulfur");
            _tweets.Add("Beat my score");
            _tweets.Add("What am I doing here?");
            _tweets.Add("Amazing what people bury in their backyard");
            _tweets.Add("Can you get deeper?");
            _tweets.Add("This game is so deep");

            _audioSource = GetComponent<AudioSource>();
        }

        /// <summary>
        /// Tints the fuel bar green for two frames and then back to white.
        /// </summary>
        private IEnumerator FlashFuel()
        {
            FuelIndicator.color = Color.green;
            yield return null;
            yield return null;
            FuelIndicator.color = Color.white;
            yield return null;
        }

        /// <summary>
        /// Called only by name through Invoke from OnPlayerDeath.
        /// </summary>
        void LateShowGameover()
        {
            foreach (GameObject gameplayObject in GameplayObjects)
            {
                gameplayObject.SetActive(false);
            }

            foreach (GameObject gameoverObject in GameOverObjects)
            {
                gameoverObject.SetActive(true);
            }

            _character.gameObject.SetActive(false);

            GameoverGold.text = _character.Gold.ToString();
            GameoverScore.text = _depth.ToString();

            // Shows the three trophy thresholds as they stand after OnPlayerDeath reordered them.
            for (int i = 0; i < 3; i++)
            {
                GameoverTrophies[i].text = _character.Trophies[i].ToString();
            }

            _gameoverScreen = true;
        }

        void Update()
        {
            if (_gameplay)
            {
                // Fuel runs up to 100, so scaling by 0.01 gives the 0–1 fill range. Example: Fuel
                // 45 fills the bar to 0.45.
                FuelIndicator.fillAmount = _character.Fuel * 0.01f;
                GameplayGoldCounter.text = _character.Gold.ToString();
            }

            // Escape only hides the panel; _twitter stays true.
            if (_twitter)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    TwitterPanel.gameObject.SetActive(false);
                }
            }

            if (_gameoverScreen)
            {
                if (Input.GetKeyDown(KeyCode.Space))
                {
                    _engine.Reset();
                }
            }

        }

        /// <summary>
        /// Plays the bonus animation and sound, then hides the panel after 3 s through Invoke by
        /// name. HideBonusGold also disables the animator, and this method enables it again.
        /// </summary>
        private void ShowBonusGold(string text)
        {
            BonusGoldText.text = text;
            BonusGoldPanel.gameObject.SetActive(true);
            BonusGoldAnimator.enabled = true;
            BonusGoldAnimator.SetTrigger("Show");
            _audioSource.clip = BonusGoldClip;
            _audioSource.Play();
            Invoke("HideBonusGold", 3f);
        }

        private void HideBonusGold()
        {
            BonusGoldAnimator.enabled = false;
            BonusGoldPanel.gameObject.SetActive(false);
        }

        #endregion


        #region Public Methods

        public void ShowVideoAd()
        {
            // Only a Finished result pays out. The 30 gold is saved to PlayerPrefs at once, and
            // the button is hidden so the reward cannot be claimed again from this screen.
            Action<ShowResult> onResult = result =>
            {
                if (result == ShowResult.Finished)
                {
                    _character.Gold += 30;
                    GameoverGold.text = _character.Gold.ToString();
                    PlayerPrefs.SetInt("PlayerGold", _character.Gold);
                    PlayerPrefs.Save();
                    VideoAdButton.gameObject.SetActive(false);
                    ShowBonusGold("+30");
                }
            };

            _adManager.ShowRewardedVideo(onResult);
        }

        public void Tweet()
        {
            _twitter = true;
            // The int overload of Random.Range excludes the maximum, so the index falls between 0
            // and Count-1.
            var tweetIndex = UnityEngine.Random.Range(0, _tweets.Count);

            TwitterPanel.gameObject.SetActive(true);
            // The sprite and texture from the previous tweet are destroyed before new ones are
            // made, so repeated tweets do not pile up textures.
            if (_currentTwitterTexture != null)
            {
                Destroy(TwitterImage.sprite);
                Destroy(_currentTwitterTexture);
            }
            _currentTwitterTexture = _tweetImg.CreateImage(_character.CurrentSprite, _depth);

            // The sprite covers the whole generated texture, with its pivot at the centre.
            TwitterImage.sprite = Sprite.Create(_currentTwitterTexture, new Rect(0f, 0f, _currentTwitterTexture.width, _currentTwitterTexture.height),
                            new Vector2(0.5f, 0.5f));

            _currentTwitterText = _tweets[tweetIndex] + " #DigDig";

            TwitterInputField.text = _currentTwitterText;
            TwitterInputField.Select();
        }

        public void ConfirmTweet()
        {
            // The edited field text, not _currentTwitterText, is escaped so it can be used as a
            // query value.
            Application.OpenURL("https://twitter.com/intent/tweet?text=" + Uri.EscapeDataString(TwitterInputField.text));
            TwitterPanel.gameObject.SetActive(false);
        }

        public void ShowCustomization()
        {
            // The stage is reset before the customization objects are shown.
            _engine.Reset();

            foreach (GameObject customizationObject in CustomizationObjects)
            {
                customizationObject.gameObject.SetActive(true);
            }

            _character.gameObject.SetActive(false);

            // Paired with the unsubscribe in OnCustomizationEnded.
            _customizationManager.OnCustomizationClose += OnCustomizationEnded;
            LeftButton.gameObject.SetActive(false);
            RightButton.gameObject.SetActive(false);

            foreach (GameObject tapArrow in TapArrows)
                tapArrow.SetActive(false);

            _customizationManager.Show();
        }

        public void ShowMoreGames()
        {
            Application.OpenURL(MoreGamesURL);
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// Exact equality makes the popup show only on the dig that reaches a threshold. The
        /// else-if chain plays at most one popup, and the higher rank wins when two thresholds are
        /// equal.
        /// </summary>
        private void CheckTrophyPopup()
        {
            if (_depth == _character.Trophies[0])
            {
                TrophyPopup.ShowTrophy(0);
                _audioSource.clip = TrophyAudioClip;
                _audioSource.Play();
            }
            else if (_depth == _character.Trophies[1])
            {
                TrophyPopup.ShowTrophy(1);
                _audioSource.clip = TrophyAudioClip;
                _audioSource.Play();
            }
            else if (_depth == _character.Trophies[2])
            {
                TrophyPopup.ShowTrophy(2);
                _audioSource.clip = TrophyAudioClip;
                _audioSource.Play();
            }
        }

        #endregion
    }
}
