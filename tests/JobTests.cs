/*
 * End-to-end checks drive the game through a scripted player and assert on scene objects,
 * PlayerPrefs and console output. Most tests start through the Stage helpers, which reset the
 * host, seed prefs and reach the title or gameplay. The tests then issue commands such as key
 * presses, button names, drags and timed waits. Timed behaviour is usually bracketed by two waits,
 * one just before a deadline and one just after, so a changed duration fails one side. Some tests
 * invoke a button's onClick directly, so the state can be read before any frame runs.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.GUI;
using IxveRio.DigDig.Assets.Code.CharCustomization;
using IxveRio.DigDig.Assets.Code.GUI;
using IxveRio.DigDig.Assets.Code.Gameplay;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static IxveRio.DigDig.Tests.Stage;

namespace IxveRio.DigDig.Tests
{
    public class JobTests
    {
        [Fact]
        public void SplashFillsItsBarAndLoadsTheGame()
        {
            Host.Reset();
            Player.Scenes.Register();
            Host.LoadScene("Splash");
            var bar = Find<Image>();
            var fills = new List<float>();
            // Samples the bar once per frame until the scene name leaves the splash, so the loop
            // ends only when the next scene has loaded.
            while (Host.SceneName == "Splash")
            {
                fills.Add(bar.fillAmount);
                Host.Frame();
            }
            // Distinct keeps first-occurrence order, so this checks both that the fill rises in
            // quarter steps and that no other value was ever shown.
            Assert.Equal(new[] { 0f, 0.25f, 0.5f, 0.75f, 1f }, fills.Distinct());
            Assert.True(Find<TitleScreenScript>().TitleScreenObjects.All(o => o.activeSelf));
            // The player is built inside the lambda, so Console.Out is already the capturing
            // writer when it is passed in; the expected line shows the bar half filled.
            Assert.Contains("image  LoadingBar: LoadingBar fill 0.50", Printed(() => new Player.Player(System.Console.Out).Start()));
        }

        [Fact]
        public void SpaceLeavesTheTitle()
        {
            // Seven gold is stored before the start so that the pregameplay counter can be checked
            // for "7".
            var player = Start("PlayerGold", 7);
            var gui = Find<GuiManager>();
            var prompt = Find<BlinkingText>().GetComponent<Text>();
            // Reading alpha, waiting 0.6 seconds and reading again only checks that the prompt
            // blinks; any change of alpha passes.
            var alpha = prompt.color.a;
            player.Do("wait 0.6");
            Assert.NotEqual(alpha, prompt.color.a);

            player.Do("space");

            Assert.True(Find<TitleScreenScript>().TitleScreenObjects.All(o => !o.activeSelf));
            Assert.True(gui.LeftButton.gameObject.activeInHierarchy && gui.RightButton.gameObject.activeInHierarchy);
            Assert.True(gui.PreGameplayObjects[0].activeSelf);
            Assert.Equal("7", gui.PregameplayGoldCounter.text);
            Assert.False(gui.MenuMusic.isPlaying);
            Assert.True(gui.GameplayMusic.isPlaying);
            // The same alpha-before-and-after check as for the title prompt, here applied to the
            // first tap arrow.
            var arrow = gui.TapArrows[0].GetComponent<Image>();
            alpha = arrow.color.a;
            player.Do("wait 0.6");
            Assert.NotEqual(alpha, arrow.color.a);
        }

        [Fact]
        public void ArrowsDigTheNextRow()
        {
            var player = Playing();
            var gui = Find<GuiManager>();
            var engine = Find<StageEngine>();
            var block = Next().Left;
            // below is one unit under the first row. After the second dig, the row that was second
            // is expected at below + 1, which is where the first row stood, so each dig scrolls
            // the rows up by one unit.
            var below = Next().transform.position.y - 1;

            player.Do("left");

            Assert.True(gui.GameplayObjects[0].activeSelf);
            Assert.Equal("1", gui.DepthCounter.text);
            // The dug block is expected to hide its sprite, emit 10 dust particles and play one of
            // the dig clips, while the digger moves onto it.
            Assert.False(block.GetComponent<SpriteRenderer>().enabled);
            Assert.Equal(10, block.GetComponent<ParticleSystem>().particleCount);
            Assert.Contains(engine.DiggingAudioSource.clip, engine.DigClips);
            Assert.Equal(block.transform.position, Digger.transform.position);

            var right = Next().Right;
            // Invoking onClick directly digs without running a frame, so the camera is first seen
            // away from its rest position and then back at rest after half a second.
            gui.RightButton.onClick.Invoke();
            Assert.NotEqual(new Vector3(0, 1.5f, -10), Camera.main.transform.position);
            player.Do("wait 0.5");
            Assert.Equal(new Vector3(0, 1.5f, -10), Camera.main.transform.position);
            Assert.Equal("2", gui.DepthCounter.text);
            // Three decimal places of tolerance absorb float drift in the scroll.
            Assert.Equal(below + 1, right.transform.position.y, 3);
            Assert.Equal(right.transform.position, Digger.transform.position);
        }

        [Theory]
        [InlineData(BlockType.Gold, 1, 50, 3, "+1G")]
        [InlineData(BlockType.Diamond, 5, 50, 3, "+5G")]
        [InlineData(BlockType.TimeBonus, 0, 80, 3, "+30 Fuel")]
        [InlineData(BlockType.Stone, 0, 50, 2, "")]
        [InlineData(BlockType.Clay, 0, 40, 3, "")]
        [InlineData(BlockType.Obsidian, 0, 50, 0, "")]
        [InlineData(BlockType.TimeBonus, 0, 100, 3, "+30 Fuel", 90)]
        public void EachBlockHasItsEffect(BlockType type, int gold, int fuel, int lives, string pickUp, int fuelBefore = 50)
        {
            // Ten stored gold is the base for the expected gold of 10 plus the reward. The fuel
            // band lets up to 2 units burn while the dig plays. For example, TimeBonus from 90
            // expects 100, not 120, so fuel is capped; clay takes 10 from 50; stone costs one life
            // and obsidian all three.
            var player = Playing("PlayerGold", 10);
            Digger.Fuel = fuelBefore;

            Dig(player, type);

            Assert.Equal(10 + gold, Digger.Gold);
            Assert.InRange(Digger.Fuel, fuel - 2, fuel);
            Assert.Equal(lives, Digger.Lives);
            // The pickup text may be null when nothing was picked up; ?? maps that to "" so the
            // cases with no pickup compare equal.
            Assert.Equal(pickUp, Find<GuiManager>().PickUp.PickUpText.text ?? "");
        }

        [Fact]
        public void AFuelBlockDustsLikeDirtWhateverItWasBefore()
        {
            var player = Playing();
            var step = Next();
            // Making the row gold first means the block held another type before it is turned into
            // fuel, which the dust material must ignore.
            step.UpdateBlocks(new BlockTypePair { Left = BlockType.Gold, Right = BlockType.Gold });

            Dig(player, BlockType.TimeBonus);

            Assert.Same(step.Left.DirtMaterial, step.Left.GetComponent<ParticleSystemRenderer>().material);
        }

        [Fact]
        public void StoneEmptiesAHeartAndFlashesTheDiggerRed()
        {
            var player = Playing();
            var gui = Find<GuiManager>();
            Next().UpdateBlocks(new BlockTypePair { Left = BlockType.Stone, Right = BlockType.Stone });

            // A direct click lets the red tint be read before any frame could fade it; half a
            // second later the digger is expected to be white again.
            gui.LeftButton.onClick.Invoke();

            Assert.Equal(Color.red, Digger.GetComponent<SpriteRenderer>().color);
            // Three hearts in order, with only the last emptied by the one stone.
            Assert.Equal(new[] { "HeartFull", "HeartFull", "HeartEmpty" }, gui.Hearts.Select(h => h.sprite.name));
            player.Do("wait 0.5");
            Assert.Equal(Color.white, Digger.GetComponent<SpriteRenderer>().color);
        }

        [Fact]
        public void ToxicBlockShowsFumesForFourSeconds()
        {
            var player = Playing();
            var fumes = Find<StageEngine>().ToxicFumes;

            Dig(player, BlockType.Debuff);

            Assert.True(fumes.activeSelf);
            // true includes inactive children, so every fume sprite must have alpha 0.6, not just
            // the visible ones.
            Assert.All(fumes.transform.GetComponentsInChildren<SpriteRenderer>(true), r => Assert.Equal(0.6f, r.color.a));
            // Waiting 3.5 and then 0.5 seconds brackets the four-second lifetime of the fumes.
            player.Do("wait 3.5");
            Assert.True(fumes.activeSelf);
            player.Do("wait 0.5");
            Assert.False(fumes.activeSelf);
        }

        [Fact]
        public void RowsThatScrollOffComeBackFromTheBag()
        {
            var player = Playing();
            var first = Next();

            // Five digs alternating left and right scroll the first row off the top.
            for (int i = 0; i < 5; i++)
            {
                player.Do(i % 2 == 0 ? "left" : "right");
            }

            // No Step lies below the first row any more, so the first row has been moved to the
            // bottom; its sprites must be re-enabled with a freshly drawn block type.
            Assert.True(Object.FindObjectsOfType<Step>().All(s => s.transform.position.y >= first.transform.position.y));
            Assert.True(first.Left.GetComponent<SpriteRenderer>().enabled && first.Right.GetComponent<SpriteRenderer>().enabled);
            Assert.Contains(first.Left.GetComponent<SpriteRenderer>().sprite.name, new[] { "Dirt", "Stone", "Gold", "Clay", "Toxic" });
        }

        [Theory]
        [InlineData(30)]
        [InlineData(60)]
        public void FuelRunsOutAndTheGameIsOver(int frameRate)
        {
            // Four gold and two digs give a run of depth 2.
            var player = Playing("PlayerGold", 4);
            // The theory runs at 30 and 60 fps with the same 27 and 28 second bracket, so fuel
            // must drain by time and not by frame count.
            Application.targetFrameRate = frameRate;
            var gui = Find<GuiManager>();
            var engine = Find<StageEngine>();
            player.Do("left");
            player.Do("left");

            player.Do("wait 27");
            Assert.False(Digger.Skull.activeSelf);
            player.Do("wait 1");

            Assert.True(Digger.Skull.activeSelf);
            Assert.Equal(engine.DeathClip, engine.PickupAudioSource.clip);
            Assert.Equal(2, PlayerPrefs.GetInt("BestRun"));
            // With no trophy prefs set beforehand, 100, 50 and 10 are expected to be stored, and
            // depth 2 reaches none of them.
            Assert.Equal(new[] { 100, 50, 10 }, new[] { PlayerPrefs.GetInt("GoldTrophy"), PlayerPrefs.GetInt("SilverTrophy"), PlayerPrefs.GetInt("BronzeTrophy") });
            Assert.Equal(4, PlayerPrefs.GetInt("PlayerGold"));
            Assert.False(gui.GameOverObjects[0].activeSelf);
            // The game-over panel is expected only after a further 1.5 seconds.
            player.Do("wait 1.5");
            Assert.True(gui.GameOverObjects[0].activeSelf);
            Assert.Equal("2", gui.GameoverScore.text);
            Assert.Equal("4", gui.GameoverGold.text);
            Assert.Equal(new[] { "100", "50", "10" }, gui.GameoverTrophies.Select(t => t.text));
        }

        [Fact]
        public void ReachingATrophyDepthPopsItUp()
        {
            // Bronze sits at depth 2, so the second dig is the one that must raise its popup and
            // sound.
            var player = Playing("GoldTrophy", 100, "SilverTrophy", 50, "BronzeTrophy", 2);
            var gui = Find<GuiManager>();
            player.Do("left");

            player.Do("right");

            Assert.Equal("BronzeTrophy", gui.TrophyPopup.PickUpImage.sprite.name);
            Assert.Equal(gui.TrophyAudioClip, gui.GetComponent<AudioSource>().clip);
        }

        [Fact]
        public void SpaceOnTheGameOverScreenStartsAgain()
        {
            var player = Playing();
            var gui = Find<GuiManager>();
            // top is the first row below the digger before play starts; after the restart the same
            // Step object must again be next.
            var top = Next();
            player.Do("left");
            // The left dig and the obsidian dig make a run of depth 2, and the two-second wait
            // lets the game-over screen appear before space is pressed.
            Dig(player, BlockType.Obsidian);
            player.Do("wait 2");

            player.Do("space");

            Assert.False(gui.GameOverObjects[0].activeSelf);
            Assert.True(gui.PreGameplayObjects[0].activeSelf);
            Assert.Equal("best 2", gui.BestRun.text);
            Assert.Equal("0", gui.DepthCounter.text);
            Assert.Equal(3, Digger.Lives);
            Assert.All(gui.Hearts, h => Assert.Equal("HeartFull", h.sprite.name));
            Assert.Equal(new Vector3(0, 4.5f, 0), Digger.transform.position);
            Assert.Same(top, Next());
            Assert.True(Object.FindObjectsOfType<Block>().All(b => b.BlockType == BlockType.Dirt));
        }

        [Fact]
        public void GoldBuysTheNextCharacterAndItDigsNextTime()
        {
            var player = Playing("PlayerGold", 35);
            var customization = Find<CharCustomizationManager>();
            player.Do("CustomizeButton");
            // The counter starts at "1/4". Passing true includes inactive images, so all four
            // sprites are listed in panel order.
            Assert.Equal("1/4", customization.CharCounterText.text);
            Assert.Equal(new[] { "mole", "worm_bw", "robot_bw", "dragon_bw" }, customization.Panel.GetComponentsInChildren<IndexedImage>(true).Select(i => i.sprite.name));

            // A leftward drag of 60 moves the panel to the second character.
            player.Do("drag -60");
            Assert.Equal("Worm", customization.CharacterNameText.text);
            // The image position is saved to check that it is back in the same place during the
            // dance.
            var place = customization.CurrentImage.rectTransform.anchoredPosition;
            player.Do("SelectButton");

            Assert.True(customization.FanfaraAudioSource.isPlaying);
            // 35 minus 5 left means the worm costs 30.
            Assert.Equal(5, PlayerPrefs.GetInt("PlayerGold"));
            Assert.Equal(1, PlayerPrefs.GetInt("Worm"));
            Assert.Equal("2/4", customization.CharCounterText.text);
            // 1.5 seconds later the dance flag is set, and 4 seconds after the purchase the panel
            // has closed.
            player.Do("wait 1.5");
            Assert.True(customization.BuyCharacterAnimator.GetBool("Dancing"));
            Assert.Equal(place, customization.CurrentImage.rectTransform.anchoredPosition);
            player.Do("wait 2.5");
            Assert.False(customization.Panel.gameObject.activeInHierarchy);

            // After the scene is reloaded, the digger is expected to use the worm sprite.
            Host.LoadScene("Game");
            Assert.Equal("worm", Digger.GetComponent<SpriteRenderer>().sprite.name);
        }

        [Fact]
        public void AFinishedVideoGivesThirtyGold()
        {
            // Four gold plus the 30 reward is the expected 34, both in prefs and on the game-over
            // label. The ad button is then hidden.
            var player = Playing("PlayerGold", 4);
            var gui = Find<GuiManager>();
            Dig(player, BlockType.Obsidian);
            player.Do("wait 2");

            player.Do("VideoAdButton");

            Assert.Equal(34, PlayerPrefs.GetInt("PlayerGold"));
            Assert.Equal("34", gui.GameoverGold.text);
            Assert.Equal("+30", gui.BonusGoldText.text);
            Assert.True(gui.BonusGoldPanel.gameObject.activeSelf);
            Assert.False(gui.VideoAdButton.gameObject.activeSelf);
        }

        [Fact]
        public void TweetMakesTheScorePictureAndPostsIt()
        {
            var player = Playing();
            var gui = Find<GuiManager>();
            player.Do("left");
            Dig(player, BlockType.Obsidian);
            // The left dig and the obsidian dig give a score of 2, and the wait lets the game-over
            // screen appear before the tweet.
            player.Do("wait 2");

            player.Do("TweetButton");

            Assert.True(gui.TwitterPanel.gameObject.activeSelf);
            Assert.EndsWith(" #DigDig", gui.TwitterInputField.text);
            var picture = gui.TwitterImage.sprite.texture;
            Assert.Equal(880, picture.width);
            // Red of 0.2 at this spot matches score 2, in the same way that score 37 gives 0.7
            // there in the rule tests.
            Assert.Equal(0.2f, picture.GetPixel(630, 80).r, 2);
            Assert.Equal((Color)new Color32(120, 80, 40, 255), picture.GetPixel(500, 250));
            // The text is read before OK, so the expected OpenURL line uses exactly that text
            // escaped by EscapeDataString.
            var text = gui.TwitterInputField.text;
            var printed = Printed(() => player.Do("TwitterOkButton"));
            Assert.Contains("OpenURL https://twitter.com/intent/tweet?text=" + System.Uri.EscapeDataString(text), printed);
            Assert.False(gui.TwitterPanel.gameObject.activeSelf);

            // Escape must also close a reopened panel without posting.
            player.Do("TweetButton");
            player.Do("escape");
            Assert.False(gui.TwitterPanel.gameObject.activeSelf);
        }

        [Fact]
        public void MusicButtonStopsAndPlaysTheGameMusic()
        {
            var player = Playing();
            var gui = Find<GuiManager>();

            // The toggle's sprite name follows the music state and is checked after each press.
            var button = Find<ToggleButton>().GetComponent<Button>();

            player.Do("MusicButton");
            Assert.False(gui.GameplayMusic.isPlaying);
            Assert.Equal("MusicOff", button.image.sprite.name);
            player.Do("MusicButton");
            Assert.True(gui.GameplayMusic.isPlaying);
            Assert.Equal("MusicOn", button.image.sprite.name);
        }

        [Fact]
        public void MoreGamesOpensTheGamesPage()
        {
            var player = Playing();
            // The obsidian dig ends the run, and the wait brings up the game-over screen where the
            // button lives.
            Dig(player, BlockType.Obsidian);
            player.Do("wait 2");

            Assert.Contains("OpenURL http://ludumdare.com/compo/", Printed(() => player.Do("MoreGamesButton")));
        }

        [Fact]
        public void LerpableUIGlidesInOneSecond()
        {
            Host.Reset();
            var ui = new GameObject("Panel", typeof(RectTransform)).AddComponent<LerpableUI>();

            // Half a second into the move, x is expected between 40 and 60 of the target 100.
            // After 1.1 seconds in all, the panel sits exactly on the target.
            ui.MoveTo(new Vector2(100, 50));
            Host.Run(0.5f);
            Assert.InRange(((RectTransform)ui.transform).anchoredPosition.x, 40, 60);
            Host.Run(0.6f);
            Assert.Equal(new Vector2(100, 50), ((RectTransform)ui.transform).anchoredPosition);
        }

        [Fact]
        public void TestButtonLogsClick()
        {
            var player = Playing();

            // The test button's printed output is expected to start with "Click".
            Assert.StartsWith("Click", Printed(() => player.Do("TestButton")));
        }
    }
}
