/*
 * Drives a Player from the console: each line read is echoed after "> " and passed to Do, until
 * input ends or Do returns false.
 */
using System;
using System.IO;
using UnityEngine;

namespace IxveRio.DigDig.Player
{
    public static class Program
    {
        public static void Main()
        {
            // Prefs load before the Player is built, so any pref it reads comes from this file.
            Host.UsePrefs(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "DigDig", "PlayerPrefs.txt"));
            var player = new Player(Console.Out);
            player.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Console.WriteLine("> " + line);
                if (!player.Do(line))
                {
                    break;
                }
            }
        }
    }
}
