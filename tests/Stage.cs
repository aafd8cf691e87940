/*
 * Shared helpers give every test the same start: a reset host, Unity random seeded with 1,
 * PlayerPrefs from key and value pairs, and a scripted player writing nowhere. Find, Digger and
 * Next locate scene objects, while Dig and Printed combine them with player commands and console
 * capture.
 */
using System;
using System.IO;
using System.Linq;
using IxveRio.DigDig.Assets.Code.Gameplay;
using IxveRio.DigDig.Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IxveRio.DigDig.Tests
{
    internal static class Stage
    {
        public static Player.Player Start(params object[] prefs)
        {
            Host.Reset();
            UnityEngine.Random.InitState(1);
            // prefs alternate a string key and an int value; any other type fails the cast.
            for (int i = 0; i < prefs.Length; i += 2)
            {
                PlayerPrefs.SetInt((string)prefs[i], (int)prefs[i + 1]);
            }
            var player = new Player.Player(TextWriter.Null);
            player.Start();
            return player;
        }

        public static Player.Player Playing(params object[] prefs)
        {
            var player = Start(prefs);
            player.Do("space");
            return player;
        }

        public static T Find<T>() where T : Object
        {
            return Object.FindObjectOfType<T>();
        }

        public static GameplayCharacter Digger
        {
            get { return Find<GameplayCharacter>(); }
        }

        public static Step Next()
        {
            // Returns the highest step lying more than a quarter unit below the digger; First
            // throws if none exists.
            return Object.FindObjectsOfType<Step>().Where(s => s.transform.position.y < Digger.transform.position.y - 0.25f)
                .OrderByDescending(s => s.transform.position.y).First();
        }

        public static void Dig(Player.Player player, BlockType type)
        {
            Next().UpdateBlocks(new BlockTypePair { Left = type, Right = type });
            player.Do("left");
        }

        public static string Printed(Action action)
        {
            // The finally block puts Console.Out back even when the action throws.
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(original);
            }
            return output.ToString();
        }
    }
}
