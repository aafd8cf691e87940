/*
 * Rule checks fall into four groups. The shuffle bag's row generator is driven directly after
 * seeding Unity's random, with many rows drawn per seed over twenty seeds for ordering, spacing
 * and frequency assertions. Stage, character and game-over rules mostly go through the scripted
 * player from Stage: they seed PlayerPrefs, act, then read prefs and scene objects back.
 */
using System.Collections.Generic;
using System.Linq;
using IxveRio.DigDig.Assets.Code.CharCustomization;
using IxveRio.DigDig.Assets.Code.Data;
using IxveRio.DigDig.Assets.Code.GUI;
using IxveRio.DigDig.Assets.Code.Gameplay;
using Assets.Code.Other;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static IxveRio.DigDig.Tests.Stage;

namespace IxveRio.DigDig.Tests
{
    public class ShuffleBagRules
    {
        private static bool IsObstacle(BlockType type)
        {
            // Debuff counts as an obstacle for frequency, but it is excluded where treasure
            // placement is checked.
            return type == BlockType.Stone || type == BlockType.Clay || type == BlockType.Obsidian || type == BlockType.Debuff;
        }

        private static List<BlockTypePair> Rows(int seed, int count)
        {
            // The seed is set before the bag is created, so the same seed always yields the same
            // rows.
            UnityEngine.Random.InitState(seed);
            var bag = new ShuffleBag();
            return Enumerable.Range(0, count).Select(i => bag.GetCellPair()).ToList();
        }

        [Fact]
        public void DirtOnlyGivesDirtRows()
        {
            var bag = new ShuffleBag { DirtOnly = true };

            Assert.All(Enumerable.Range(0, 50).Select(i => bag.GetCellPair()), p => Assert.Equal(BlockType.Dirt, p.Left | p.Right));
        }

        [Fact]
        public void AFuelRowComesEachTimeFuelIsDue()
        {
            // With seed 3, fuel rows fall at indexes 80, 161 and 242, which are 81 rows apart.
            var rows = Rows(3, 250);

            var fuelRows = Enumerable.Range(0, rows.Count).Where(i => rows[i].Left == BlockType.TimeBonus || rows[i].Right == BlockType.TimeBonus);

            Assert.Equal(new[] { 80, 161, 242 }, fuelRows);
        }

        [Fact]
        public void RowsPastDepthSeventyFiveHoldMoreObstacles()
        {
            // Twenty seeds of 300 rows each; the first 75 rows are compared with the last 75,
            // taken by Skip(225), and the late count must exceed the early count by more than 20
            // percent.
            var runs = Enumerable.Range(1, 20).Select(seed => Rows(seed, 300)).ToList();

            var early = runs.Sum(r => r.Take(75).Count(p => IsObstacle(p.Left) || IsObstacle(p.Right)));
            var late = runs.Sum(r => r.Skip(225).Count(p => IsObstacle(p.Left) || IsObstacle(p.Right)));

            Assert.True(late > early * 1.2, late + " obstacle rows past depth 225, " + early + " before 75");
        }

        [Fact]
        public void GoldAndObsidianRunsComeOnlyPastDepthHundred()
        {
            var runs = Enumerable.Range(1, 20).Select(seed => Rows(seed, 400)).ToList();

            // Take(99) covers indexes 0 to 98, where no all-gold row and no obsidian may appear;
            // past them, both must show up somewhere across the twenty runs.
            Assert.DoesNotContain(runs.SelectMany(r => r.Take(99)), p => p.Left == BlockType.Gold && p.Right == BlockType.Gold);
            Assert.DoesNotContain(runs.SelectMany(r => r.Take(99)), p => p.Left == BlockType.Obsidian || p.Right == BlockType.Obsidian);
            Assert.Contains(runs.SelectMany(r => r.Skip(99)), p => p.Left == BlockType.Gold && p.Right == BlockType.Gold);
            Assert.Contains(runs.SelectMany(r => r.Skip(99)), p => p.Left == BlockType.Obsidian || p.Right == BlockType.Obsidian);
        }

        [Fact]
        public void DiamondsAndChestsLieUnderAnObstacle()
        {
            var treasures = 0;
            foreach (List<BlockTypePair> rows in Enumerable.Range(1, 20).Select(seed => Rows(seed, 300)))
            {
                // Starting at 1 means each row has a row above it; a treasure in row 0 is not
                // checked.
                for (int i = 1; i < rows.Count; i++)
                {
                    if (rows[i].Left == BlockType.Diamond || rows[i].Left == BlockType.Chest)
                    {
                        // The block directly above a treasure, on the same side, must be an
                        // obstacle other than debuff.
                        Assert.True(IsObstacle(rows[i - 1].Left) && rows[i - 1].Left != BlockType.Debuff);
                        treasures++;
                    }
                    if (rows[i].Right == BlockType.Diamond || rows[i].Right == BlockType.Chest)
                    {
                        Assert.True(IsObstacle(rows[i - 1].Right) && rows[i - 1].Right != BlockType.Debuff);
                        treasures++;
                    }
                }
            }

            // Requiring at least one treasure keeps the per-row checks from passing when no
            // treasure appears at all.
            Assert.True(treasures > 0);
        }
    }

    public class StageRules
    {
        [Fact]
        public void AChestHoldsFiveTenOrFiftyGold()
        {
            var player = Playing();
            var found = new HashSet<int>();

            // The random seed fixed by Start makes these 40 chests the same each run; each gain
            // must match its "+NG" pickup text.
            for (int i = 0; i < 40; i++)
            {
                var gold = Digger.Gold;
                Dig(player, BlockType.Chest);
                found.Add(Digger.Gold - gold);
                Assert.Equal("+" + (Digger.Gold - gold) + "G", Find<GuiManager>().PickUp.PickUpText.text);
            }

            // Exactly the amounts 5, 10 and 50 must appear, and no others.
            Assert.Equal(new[] { 5, 10, 50 }, found.OrderBy(g => g));
        }

        [Fact]
        public void AResetWhileTheRowsScrollPutsThemBack()
        {
            var player = Playing();
            player.Do("left");
            // A direct click right after the first dig starts a second scroll, so Reset lands
            // while the rows are moving. The one-second wait lets them settle.
            Find<GuiManager>().LeftButton.onClick.Invoke();

            Find<StageEngine>().Reset();
            player.Do("wait 1");

            // After the reset, the four backgrounds stand 3 units apart, from 3.5 down to -5.5.
            Assert.Equal(new[] { 3.5f, 0.5f, -2.5f, -5.5f }, UnityEngine.Object.FindObjectsOfType<StepBackground>().Select(b => b.transform.position.y));
        }

        [Fact]
        public void DeathIsToldOnce()
        {
            var player = Playing();
            var deaths = 0;
            Digger.OnPlayerDeath += (s, e) => deaths++;

            // Obsidian already ends the run; setting fuel to 0 afterwards offers a second cause of
            // death that must not raise the event again.
            Dig(player, BlockType.Obsidian);
            Digger.Fuel = 0;
            player.Do("wait 1");

            Assert.Equal(1, deaths);
        }

        [Theory]
        [InlineData(9, 9)]
        [InlineData(2, 4)]
        public void ADeathDepthTakesItsPlaceAmongTheTrophies(int bestRun, int newBestRun)
        {
            // Trophies start at 6, 3 and 1, and four digs die at depth 4. The expected 6, 4, 3
            // puts 4 between 6 and 3 and drops 1. The best run keeps the larger of the old value
            // and 4, so 9 stays 9 and 2 becomes 4.
            var player = Playing("GoldTrophy", 6, "SilverTrophy", 3, "BronzeTrophy", 1, "BestRun", bestRun);
            player.Do("left");
            player.Do("left");
            player.Do("left");

            Dig(player, BlockType.Obsidian);

            Assert.Equal(new[] { 6, 4, 3 }, new[] { PlayerPrefs.GetInt("GoldTrophy"), PlayerPrefs.GetInt("SilverTrophy"), PlayerPrefs.GetInt("BronzeTrophy") });
            Assert.Equal(newBestRun, PlayerPrefs.GetInt("BestRun"));
        }
    }

    public class CharacterRules
    {
        [Fact]
        public void TheFirstCharacterIsAlwaysBoughtAndChosenFirst()
        {
            Host.Reset();
            // Even with its pref stored as 0, the first character is expected to come back bought
            // and to be the current character.
            PlayerPrefs.SetInt("Mole", 0);

            var characters = new CharacterDataRepository().GetCharacters();

            Assert.Equal(new[] { true, false, false, false }, characters.Select(c => c.Bought));
            Assert.Equal("Mole", PlayerPrefs.GetString("CurrentCharacter"));
        }

        [Fact]
        public void SelectingABoughtCharacterTakesItAtOnce()
        {
            // A Worm pref of 1 marks it as owned, so selecting it must close the panel and switch
            // the sprite without spending gold.
            var player = Playing("PlayerGold", 50, "Worm", 1);
            player.Do("CustomizeButton");
            player.Do("drag -60");

            player.Do("SelectButton");

            Assert.False(Find<CharCustomizationManager>().Panel.gameObject.activeInHierarchy);
            Assert.Equal("worm", Digger.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal(50, PlayerPrefs.GetInt("PlayerGold"));
        }

        [Fact]
        public void TooLittleGoldBuysNothingAndEscapeCloses()
        {
            // Ten gold is below the price of 30 seen in the buy test, so the selection must change
            // nothing and leave the panel open.
            var player = Playing("PlayerGold", 10);
            var customization = Find<CharCustomizationManager>();
            player.Do("CustomizeButton");
            player.Do("drag -60");

            player.Do("SelectButton");

            Assert.Equal(10, PlayerPrefs.GetInt("PlayerGold"));
            Assert.Equal(0, PlayerPrefs.GetInt("Worm"));
            Assert.Equal("Mole", PlayerPrefs.GetString("CurrentCharacter"));
            Assert.True(customization.Panel.gameObject.activeInHierarchy);
            player.Do("escape");
            Assert.False(customization.Panel.gameObject.activeInHierarchy);
            Assert.True(Digger.gameObject.activeSelf);
        }
    }

    public class GameOverRules
    {
        [Fact]
        public void AnUnfinishedVideoGivesNothing()
        {
            var player = Playing("PlayerGold", 4);
            Dig(player, BlockType.Obsidian);
            player.Do("wait 2");
            // The result is set after the game-over screen appears and before the button is
            // pressed; a skipped video pays nothing and leaves the button visible.
            Advertisement.NextResult = ShowResult.Skipped;

            player.Do("VideoAdButton");

            Assert.Equal(4, PlayerPrefs.GetInt("PlayerGold"));
            Assert.True(Find<GuiManager>().VideoAdButton.gameObject.activeSelf);
        }

        [Fact]
        public void TheScoreDigitsStandRightToLeftOverTheBackground()
        {
            // Start without space stays on the title, where the image factory is found. The
            // character texture is all red except one transparent pixel, and the background colour
            // is the first pixel of the background sprite.
            Start();
            var texture = new Texture2D(16, 16);
            texture.SetPixels(Enumerable.Repeat(Color.red, 256).ToArray());
            texture.SetPixel(0, 15, new Color(0, 0, 0, 0));
            var factory = Find<TweetImageFactory>();
            Color background = factory.BackgroundSprite.texture.GetPixels32()[0];

            var picture = factory.CreateImage(Sprite.Create(texture, new Rect(0, 0, 16, 16), new Vector2(0.5f, 0.5f)), 37);

            // For score 37 the rightmost digit spot reads 0.7, the spot 60 pixels left reads 0.3,
            // and 60 further left shows only the background.
            Assert.Equal(0.7f, picture.GetPixel(630, 80).r, 2);
            Assert.Equal(0.3f, picture.GetPixel(570, 80).r, 2);
            Assert.Equal(background, picture.GetPixel(510, 80));
            // Red is expected at one point inside the drawn character and the background colour
            // just left of it.
            Assert.Equal(Color.red, picture.GetPixel(444, 201));
            Assert.Equal(background, picture.GetPixel(441, 201));
            Assert.Equal(Color.white, picture.GetPixel(500, 150));
        }
    }
}
