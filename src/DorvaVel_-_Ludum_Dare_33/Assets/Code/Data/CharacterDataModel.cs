/*
 * Holds one character's data as read by CharacterDataRepository; Bought is later changed in memory
 * when the manager buys a character.
 */
using UnityEngine;

namespace IxveRio.DigDig.Assets.Code.Data
{
    public class CharacterDataModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public Sprite Sprite { get; set; }
        public int Price { get; set; }        
        public bool Bought { get; set; }
        public string Filename { get; set; }
        public Sprite SpriteBW { get; set; }
        
    }
}
