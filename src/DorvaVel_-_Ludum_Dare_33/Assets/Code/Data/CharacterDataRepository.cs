/*
 * Loads the character list from the "char_data" text resource and syncs each character's owned
 * flag with PlayerPrefs, keyed by the character's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IxveRio.DigDig.Assets.Code.Data
{
    public class CharacterDataRepository
    {
        private List<CharacterDataModel> _characters = new List<CharacterDataModel>();

        /// <summary>
        /// Each row must be "id;name;price;sprite path" with integer id and price; any row,
        /// including a trailing empty one, that fails to parse throws.
        /// </summary>
        public CharacterDataRepository()
        {
            var data = Resources.Load<TextAsset>("char_data");
            // Rows are split on the platform's newline, so the file's line endings must match it.
            var rows = data.text.Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            foreach (var row in rows)
            {
                var character = new CharacterDataModel();
                var values = row.Split(';');
                character.Id = int.Parse(values[0]);
                character.Name = values[1];
                character.Price = int.Parse(values[2]);
                character.Sprite = Resources.Load<Sprite>(values[3].Trim());
                character.Filename = values[3].Trim();
                // The grey variant must be a resource at the same path with "_bw" appended.
                character.SpriteBW = Resources.Load<Sprite>(character.Filename + "_bw");
                // A missing key is written as 0 and the character stays unowned; otherwise only a
                // stored 1 means owned.
                if (!PlayerPrefs.HasKey(character.Name))
                {
                    PlayerPrefs.SetInt(character.Name, 0);
                }
                else
                {
                    character.Bought = PlayerPrefs.GetInt(character.Name) == 1;
                }

                _characters.Add(character);
            }
            // The first row is always owned and, when no choice is stored yet, becomes the current
            // character.
            PlayerPrefs.SetInt(_characters[0].Name, 1);
            _characters[0].Bought = true;

            if (!PlayerPrefs.HasKey("CurrentCharacter"))
            {
                PlayerPrefs.SetString("CurrentCharacter", _characters[0].Name);
            }
            PlayerPrefs.Save();
        }

        public CharacterDataModel GetCharacter(int id)
        {
            // Returns null when no character matches, or the first one if ids repeat.
            return _characters.FirstOrDefault(c => c.Id == id);
        }

        public CharacterDataModel GetCharacter(string name)
        {
            return _characters.FirstOrDefault(c => c.Name == name);
        }

        public List<CharacterDataModel> GetCharacters()
        {
            // Returns the internal list itself, not a copy.
            return _characters;
        }
    }
}
