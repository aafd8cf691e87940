/*
 * Builds the two scenes the player runs, Splash and Game, in code. Register hands the builders to
 * Host. Each builder creates GameObjects and components through small helpers and wires their
 * public fields, plus a few private fields by reflection. Splash holds only a filled loading bar
 * given to SplashScreen. Game sets up the camera, a stage of twelve steps with two blocks each,
 * the GUI panels, the customization screen and the tweet art. Sprites are one-colour textures made
 * on demand and cached by name in _art, while audio clips are empty clips that carry only a name.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.GUI;
using Assets.Code.Other;
using IxveRio.DigDig.Assets.Code.CharCustomization;
using IxveRio.DigDig.Assets.Code.GUI;
using IxveRio.DigDig.Assets.Code.Gameplay;
using IxveRio.DigDig.Assets.Code.Other;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace IxveRio.DigDig.Player
{
    public static class Scenes
    {
        /// <summary>
        /// Cache of generated sprites keyed by name. It is static, so it is shared by both scenes
        /// and by every build. The first request for a name fixes that sprite's size and colour.
        /// </summary>
        private static Dictionary<string, Sprite> _art = new Dictionary<string, Sprite>();

        public static void Register()
        {
            // Player.Start loads Splash first and then waits until the scene name is Game.
            Host.RegisterScene("Splash", BuildSplash);
            Host.RegisterScene("Game", BuildGame);
        }

        private static void BuildSplash()
        {
            // The canvas is created active so the bar shows. Its fill starts at 0, so Player lists
            // it with " fill 0.00" until the fill reaches 1.
            var bar = Picture("LoadingBar", Group("Canvas", null, true), "LoadingBar");
            bar.type = Image.Type.Filled;
            bar.fillAmount = 0;
            new GameObject("SplashScreen", typeof(SplashScreen)).GetComponent<SplashScreen>().LoadingBar = bar;
        }

        private static void BuildGame()
        {
            // The camera Animator gets a TitleScreenStateExit behaviour through Host. The same
            // Animator is handed to TitleScreenScript as CameraAnimator below.
            var camera = new GameObject("Main Camera", typeof(Camera), typeof(Animator));
            camera.transform.position = new Vector3(0, 1.5f, -10);
            var cameraAnimator = camera.GetComponent<Animator>();
            Host.AddBehaviour(cameraAnimator, new TitleScreenStateExit());

            var engine = World<StageEngine>("StageEngine", null, new Vector3(0, 0, 0));
            // The digger starts at y 4.5, one unit above the top step at 3.5. Player's Screen uses
            // this height to pick the rows below it.
            var character = World<GameplayCharacter>("Digger", null, new Vector3(0, 4.5f, 0));
            var gui = World<GuiManager>("GuiManager", null, new Vector3(0, 0, 0));
            var customization = World<CharCustomizationManager>("CharCustomizationManager", null, new Vector3(0, 0, 0));
            var tweets = World<TweetImageFactory>("TweetImageFactory", null, new Vector3(0, 0, 0));
            var tests = World<testButtons>("TestButtons", null, new Vector3(0, 0, 0));
            // The ad manager gets only a game id here.
            World<AdManager>("AdManager", null, new Vector3(0, 0, 0)).UnityAdsGameID = "DigDig";

            BuildStage(engine, character);

            // The canvas is active, but every group under it is created inactive and the two dig
            // buttons are deactivated below. Until something activates more, only the title
            // picture and the prompt show.
            var canvas = Group("Canvas", null, true);
            var title = Picture("Title", canvas, "Title");
            var prompt = Label("PressSpace", canvas, "Press space to dig");
            prompt.gameObject.AddComponent<BlinkingText>().Interval = 0.5f;
            var titleScreen = World<TitleScreenScript>("TitleScreen", null, new Vector3(0, 0, 0));
            titleScreen.CameraAnimator = cameraAnimator;
            titleScreen.TitleScreenObjects = new[] { title.gameObject, prompt.gameObject };

            var preGame = Group("PreGame", canvas, false);
            // Each panel goes into GuiManager as a one-element array in the field for its state.
            gui.PreGameplayObjects = new[] { preGame.gameObject };
            gui.PregameplayGoldCounter = Label("PreGameGold", preGame, "0");
            gui.BestRun = Label("BestRun", preGame, "");
            Click("CustomizeButton", preGame, "Customize", gui.ShowCustomization);
            // The music button gets no action of its own. Its ToggleButton's Toggle becomes the
            // click listener, and the toggle's private fields are filled by reflection further
            // down.
            var music = Click("MusicButton", preGame, "MusicOn", null);
            var toggle = music.gameObject.AddComponent<ToggleButton>();
            music.onClick.AddListener(toggle.Toggle);
            Click("TestButton", preGame, "Test", tests.Test);
            gui.TapArrows = new[] { Picture("LeftArrow", preGame, "TapLeft").gameObject, Picture("RightArrow", preGame, "TapRight").gameObject };
            foreach (GameObject arrow in gui.TapArrows)
            {
                arrow.AddComponent<BlinkingSprite>().Interval = 0.5f;
            }

            // The left button passes -1 and the right button 1 to TapDigButton. Both sit directly
            // on the canvas, outside any group, and start inactive.
            gui.LeftButton = Click("LeftButton", canvas, "Left", () => engine.TapDigButton(-1));
            gui.RightButton = Click("RightButton", canvas, "Right", () => engine.TapDigButton(1));
            gui.LeftButton.gameObject.SetActive(false);
            gui.RightButton.gameObject.SetActive(false);

            var gameplay = Group("Gameplay", canvas, false);
            gui.GameplayObjects = new[] { gameplay.gameObject };
            // Names come from the cache, so gui.HeartFull and all three hearts share one Sprite. A
            // heart switched to HeartEmpty shows up in Player's output as a changed sprite name.
            gui.HeartFull = Art("HeartFull");
            gui.HeartEmpty = Art("HeartEmpty");
            gui.Hearts = new[] { Picture("Heart1", gameplay, "HeartFull"), Picture("Heart2", gameplay, "HeartFull"), Picture("Heart3", gameplay, "HeartFull") };
            gui.FuelIndicator = Picture("FuelBar", gameplay, "Fuel");
            // The Filled type makes Player print the fuel level whenever fillAmount is below 1.
            gui.FuelIndicator.type = Image.Type.Filled;
            gui.GameplayGoldCounter = Label("GoldCounter", gameplay, "0");
            gui.DepthCounter = Label("DepthCounter", gameplay, "0");
            gui.PickUp = PickUp("PickUp", gameplay);
            // The pick-up and trophy popups are built the same way, by PickUp.
            gui.TrophyPopup = PickUp("TrophyPopup", gameplay);
            gui.TrophyAudioClip = Clip("Trophy");

            var gameOver = Group("GameOver", canvas, false);
            gui.GameOverObjects = new[] { gameOver.gameObject };
            gui.GameoverScore = Label("Score", gameOver, "0");
            gui.GameoverGold = Label("Gold", gameOver, "0");
            gui.GameoverTrophies = new[] { Label("GoldTrophy", gameOver, "0"), Label("SilverTrophy", gameOver, "0"), Label("BronzeTrophy", gameOver, "0") };
            gui.VideoAdButton = Click("VideoAdButton", gameOver, "Video", gui.ShowVideoAd);
            gui.TweetButton = Click("TweetButton", gameOver, "Tweet", gui.Tweet);
            Click("RetryButton", gameOver, "Retry", engine.Reset);
            Click("MoreGamesButton", gameOver, "MoreGames", gui.ShowMoreGames);
            gui.MoreGamesURL = "http://ludumdare.com/compo/";

            gui.BonusGoldPanel = Group("BonusGold", canvas, false);
            gui.BonusGoldText = Label("BonusGoldText", gui.BonusGoldPanel, "");
            // The Animator is created disabled; the customization BuyCharacterAnimator below gets
            // the same treatment.
            gui.BonusGoldAnimator = gui.BonusGoldPanel.gameObject.AddComponent<Animator>();
            gui.BonusGoldAnimator.enabled = false;
            gui.BonusGoldClip = Clip("BonusGold");

            gui.TwitterPanel = Group("TwitterPanel", canvas, false);
            // Created without a sprite, so Player's Screen leaves it out until one is set.
            gui.TwitterImage = Picture("TwitterImage", gui.TwitterPanel, null);
            gui.TwitterInputField = Ui<InputField>("TwitterInputField", gui.TwitterPanel);
            gui.TwitterOkButton = Click("TwitterOkButton", gui.TwitterPanel, "Ok", gui.ConfirmTweet);
            gui.TutorialScreen = Group("Tutorial", canvas, false);

            // A bare AudioSource on the GUI object itself, besides the two music sources created
            // as its children.
            gui.gameObject.AddComponent<AudioSource>();
            gui.MenuMusic = Sound("MenuMusic", gui.transform, "Menu");
            gui.GameplayMusic = Sound("GameplayMusic", gui.transform, "Gameplay");
            // Only the menu music is started here.
            gui.MenuMusic.Play();
            // Private ToggleButton fields are set by name. These calls run after the button and
            // the gameplay music source exist. _isOn starts true to match the MusicOn sprite the
            // button was given.
            Serialize(toggle, "_toggleOnSprite", Art("MusicOn"));
            Serialize(toggle, "_toggleOffSprite", Art("MusicOff"));
            Serialize(toggle, "_isOn", true);
            Serialize(toggle, "_buttonImage", music.image);
            Serialize(toggle, "_gameplayMusicAudioSource", gui.GameplayMusic);

            var custom = Group("Customization", canvas, false);
            gui.CustomizationObjects = new[] { custom.gameObject };
            // Player's drag command needs this Panel active in the hierarchy, which requires the
            // Customization group to be shown first.
            customization.Panel = Picture("Panel", custom, "Panel");
            customization.CurrentImage = Slot("CurrentImage", custom);
            customization.BuyCharacterAnimator = customization.CurrentImage.gameObject.AddComponent<Animator>();
            customization.BuyCharacterAnimator.enabled = false;
            customization.CharacterNameText = Label("CharacterName", custom, "");
            customization.NormalButtonSprite = Art("Button");
            customization.DisabledButtonSprite = Art("ButtonDisabled");
            customization.GoldButton = Art("GoldButton");
            customization.Hands = Art("Hands");
            customization.HandsGrey = Art("HandsGrey");
            customization.SelectButton = Click("SelectButton", custom, "Button", customization.ButtonClick);
            // The text and content picture are children of the select button, so they share its
            // active state.
            customization.ButtonText = Label("ButtonText", customization.SelectButton.transform, "");
            customization.ButtonContentImage = Picture("ButtonContent", customization.SelectButton.transform, "Hands");
            customization.GoldCount = Label("GoldCount", custom, "0");
            customization.CharCounterText = Label("CharCounter", custom, "");
            customization.Particles = Ui<ParticleSystem>("Particles", custom);
            customization.FanfaraAudioSource = Sound("Fanfare", customization.transform, "Fanfare");
            customization.CheerAudioSource = Sound("Cheer", customization.transform, "Cheer");
            // Gives the customization manager the same digger that BuildStage wired.
            customization._gameplayCharacter = character;
            // SlotPrefab is a root-level slot with a CanvasGroup, handed to Host.MakePrefab. Slot
            // also gives it a child named "Image".
            customization.SlotPrefab = Slot("Slot", null);
            customization.SlotPrefab.gameObject.AddComponent<CanvasGroup>();
            Host.MakePrefab(customization.SlotPrefab.gameObject);

            // Tweet art uses its own sizes and colours. Because _art caches by name, these take
            // effect only if no earlier call created these names.
            tweets.Hands = Art("TweetHands", 32, 8, Color.white);
            tweets.BackgroundSprite = Art("TweetBackground", 880, 440, new Color(0.5f, 0.8f, 1f));
            // Ten sprites, Digit0 to Digit9, each 60x93 with a grey level of d/10. Digit0 is black
            // and Digit9 is grey 0.9.
            tweets.Digits = Enumerable.Range(0, 10).Select(d => Art("Digit" + d, 60, 93, new Color(d / 10f, d / 10f, d / 10f))).ToArray();
        }

        /// <summary>
        /// Wires the engine's clips, sprites and particle materials, the hidden toxic fumes, the
        /// digger's drill and skull, twelve steps and four backgrounds.
        /// </summary>
        private static void BuildStage(StageEngine engine, GameplayCharacter character)
        {
            engine.DigClips = new[] { Clip("Dig1"), Clip("Dig2"), Clip("Dig3") };
            engine.LoseLife = Clip("LoseLife");
            engine.DigDiamond = Clip("DigDiamond");
            engine.DigGold = Clip("DigGold");
            engine.DigChest = Clip("DigChest");
            engine.DigFuel = Clip("DigFuel");
            engine.DigDebuff = Clip("DigToxic");
            engine.DigClay = Clip("DigClay");
            engine.DeathClip = Clip("Death");
            // Both sources start without a clip.
            engine.DiggingAudioSource = Sound("DiggingAudio", engine.transform, null);
            engine.PickupAudioSource = Sound("PickupAudio", engine.transform, null);
            engine.Dirt = Art("Dirt");
            engine.TopDirt = Art("TopDirt");
            engine.Gold = Art("Gold");
            engine.Diamond = Art("Diamond");
            engine.Stone = Art("Stone");
            engine.TopStone = Art("TopStone");
            engine.Clay = Art("Clay");
            engine.Obsidian = Art("Obsidian");
            engine.TopClay = Art("TopClay");
            engine.StoneBg = Art("StoneBg");
            engine.ClayBg = Art("ClayBg");
            // TimeBonus gets the cached Fuel sprite, the same Sprite object as the GUI fuel bar.
            engine.TimeBonus = Art("Fuel");
            engine.Chest = Art("Chest");
            engine.Debuff = Art("Toxic");
            engine.ParticleDirt = new Material { name = "ParticleDirt" };
            engine.ParticleGold = new Material { name = "ParticleGold" };
            engine.ParticleDiamond = new Material { name = "ParticleDiamond" };
            // The stone and clay materials are not stored on the engine; only the blocks receive
            // them.
            var stone = new Material { name = "ParticleStone" };
            var clay = new Material { name = "ParticleClay" };

            // The fumes get two sprite halves at x -0.5 and 0.5 and are then deactivated. Player's
            // Screen finds only active objects, so it reports no fumes until ToxicFumes is set
            // active.
            var fumes = World<ToxicFumes>("ToxicFumes", null, new Vector3(0, 0, 0));
            fumes.Alpha = 0.6f;
            World<SpriteRenderer>("FumesLeft", fumes.transform, new Vector3(-0.5f, 0, 0)).sprite = Art("ToxicFumes");
            World<SpriteRenderer>("FumesRight", fumes.transform, new Vector3(0.5f, 0, 0)).sprite = Art("ToxicFumes");
            fumes.gameObject.SetActive(false);
            engine.ToxicFumes = fumes.gameObject;

            // The digger's own SpriteRenderer has no sprite, so Player prints an empty look until
            // one is set. The skull starts hidden.
            character.gameObject.AddComponent<SpriteRenderer>();
            character.Drill = World<SpriteRenderer>("Drill", character.transform, new Vector3(0, -0.5f, 0)).gameObject;
            character.Skull = World<SpriteRenderer>("Skull", character.transform, new Vector3(0, 0, 0)).gameObject;
            character.Drill.GetComponent<SpriteRenderer>().sprite = Art("Drill");
            character.Skull.GetComponent<SpriteRenderer>().sprite = Art("Skull");
            character.Skull.SetActive(false);

            // Twelve steps from y 3.5 down to -7.5, one unit apart. Each has a left block at x
            // -0.5 and a right block at 0.5, both starting as Dirt with dirt particles.
            for (int i = 0; i < 12; i++)
            {
                var step = World<Step>("Step" + i, null, new Vector3(0, 3.5f - i, 0));
                foreach (string side in new[] { "left", "right" })
                {
                    var look = World<SpriteRenderer>(side, step.transform, new Vector3(side == "left" ? -0.5f : 0.5f, 0, 0));
                    look.sprite = engine.Dirt;
                    look.gameObject.AddComponent<ParticleSystem>();
                    look.gameObject.AddComponent<ParticleSystemRenderer>().material = engine.ParticleDirt;
                    var block = look.gameObject.AddComponent<Block>();
                    block.DirtMaterial = engine.ParticleDirt;
                    block.GoldMaterial = engine.ParticleGold;
                    block.DiamondMaterial = engine.ParticleDiamond;
                    block.StoneMaterial = stone;
                    block.ClayMaterial = clay;
                }
            }

            // Four backgrounds three units apart, at y 3.5, 0.5, -2.5 and -5.5, all starting as
            // StoneBg.
            for (int i = 0; i < 4; i++)
            {
                var background = World<StepBackground>("StepBackground" + i, null, new Vector3(0, 3.5f - 3 * i, 0));
                background.gameObject.AddComponent<SpriteRenderer>().sprite = engine.StoneBg;
            }
        }

        /// <summary>
        /// A scene object holding its Transform and one component. The position is set as local,
        /// which equals world position when parent is null.
        /// </summary>
        private static T World<T>(string name, Transform parent, Vector3 position) where T : Component
        {
            var gameObject = new GameObject(name, typeof(T));
            gameObject.transform.SetParent(parent);
            gameObject.transform.localPosition = position;
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// A UI object with a RectTransform; no position is set.
        /// </summary>
        private static T Ui<T>(string name, Transform parent) where T : Component
        {
            var gameObject = new GameObject(name, typeof(RectTransform), typeof(T));
            gameObject.transform.SetParent(parent);
            return gameObject.GetComponent<T>();
        }

        /// <summary>
        /// A container with only a RectTransform. Its active flag decides whether its whole subtree
        /// counts as active in the hierarchy.
        /// </summary>
        private static RectTransform Group(string name, Transform parent, bool active)
        {
            var gameObject = new GameObject(name, typeof(RectTransform));
            gameObject.transform.SetParent(parent);
            gameObject.SetActive(active);
            return (RectTransform)gameObject.transform;
        }

        private static Text Label(string name, Transform parent, string text)
        {
            var label = Ui<Text>(name, parent);
            label.text = text;
            return label;
        }

        private static Image Picture(string name, Transform parent, string sprite)
        {
            var image = Ui<Image>(name, parent);
            // A null name gives an image with no sprite.
            image.sprite = sprite == null ? null : Art(sprite);
            return image;
        }

        private static Button Click(string name, Transform parent, string sprite, UnityAction action)
        {
            var button = Ui<Button>(name, parent);
            // The added Image becomes the button's image, which Player's Screen reads for the
            // sprite name. A null action adds no listener.
            button.image = button.gameObject.AddComponent<Image>();
            button.image.sprite = Art(sprite);
            if (action != null)
            {
                button.onClick.AddListener(action);
            }
            return button;
        }

        private static IndexedImage Slot(string name, Transform parent)
        {
            var slot = Ui<IndexedImage>(name, parent);
            // The child is named "Image" and shows Hands, so Player prints it as "<slot
            // name>/Image".
            Picture("Image", slot.transform, "Hands");
            return slot;
        }

        /// <summary>
        /// The popup gets its own Animator, an image without a sprite and an empty text, named
        /// after the popup, as in "PickUpImage" and "PickUpText".
        /// </summary>
        private static ShowPickUp PickUp(string name, Transform parent)
        {
            var pickUp = Ui<ShowPickUp>(name, parent);
            pickUp.gameObject.AddComponent<Animator>();
            pickUp.PickUpImage = Picture(name + "Image", pickUp.transform, null);
            pickUp.PickUpText = Label(name + "Text", pickUp.transform, "");
            pickUp.Gold = Art("GoldCoin");
            pickUp.Fuel = Art("FuelCan");
            pickUp.Trophies = new[] { Art("GoldTrophy"), Art("SilverTrophy"), Art("BronzeTrophy") };
            return pickUp;
        }

        private static AudioSource Sound(string name, Transform parent, string clip)
        {
            var source = World<AudioSource>(name, parent, new Vector3(0, 0, 0));
            source.clip = clip == null ? null : Clip(clip);
            return source;
        }

        /// <summary>
        /// Clips are not cached: each call returns a new clip, so two calls to Clip("Dig1") give
        /// different objects.
        /// </summary>
        private static AudioClip Clip(string name)
        {
            return new AudioClip { name = name };
        }

        private static Sprite Art(string name)
        {
            return Art(name, 32, 32, Color.white);
        }

        /// <summary>
        /// Returns the cached sprite for a name. Otherwise it fills a width-by-height texture with
        /// one colour, wraps it in a sprite with a centre pivot and caches it. Art("Fuel") first
        /// makes a 32x32 white sprite, and later calls return that same sprite.
        /// </summary>
        private static Sprite Art(string name, int width, int height, Color color)
        {
            Sprite sprite;
            if (!_art.TryGetValue(name, out sprite))
            {
                var texture = new Texture2D(width, height);
                texture.SetPixels(Enumerable.Repeat(color, width * height).ToArray());
                texture.Apply();
                sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
                sprite.name = name;
                _art[name] = sprite;
            }
            return sprite;
        }

        private static void Serialize(object target, string field, object value)
        {
            // Sets a non-public instance field by reflection. An unknown field name makes GetField
            // return null, and SetValue then throws NullReferenceException at run time.
            target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
