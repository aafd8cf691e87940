/*
 * Builds an 880×440 share image. It copies a background, pastes a 4× upscaled character sprite
 * with hands on top, then draws the score with digit sprites and returns the texture to the
 * caller. Layer copies pixels onto a base texture and Upscale enlarges by repeating pixels.
 * Temporary textures are destroyed once layered.
 */
using System;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.IO;

namespace Assets.Code.Other
{
    public class TweetImageFactory : MonoBehaviour
    {
        public Sprite Hands;
        public Sprite BackgroundSprite;
        public Sprite[] Digits;

        public Texture2D CreateImage(Sprite characterSprite, int score)
        {
            // GetPixel and GetPixels need readable textures, so these sprites' textures must allow
            // read access.
            var characterTexture = Upscale(characterSprite.texture, 4);
            var handsTexture = Upscale(Hands.texture, 4);
            var backgroundTexture = new Texture2D(880, 440, TextureFormat.ARGB32, false);

            // The background sprite's texture must hold exactly 880×440 pixels for this copy.
            backgroundTexture.SetPixels32(BackgroundSprite.texture.GetPixels32());

            //Layering
            Layer(backgroundTexture, characterTexture, 440, 140);
            // Hands go on after the character at the same spot, so they cover it.
            Layer(backgroundTexture, handsTexture, 440, 140);
            Destroy(characterTexture);
            Destroy(handsTexture);
            
            string scoreText = score.ToString();
            List<int> scoreDigits = new List<int>();

            foreach (char c in scoreText)
            {
                scoreDigits.Add(Int32.Parse(c.ToString()));
            }

            // Reversed so index 0 is the ones digit, drawn at x = 600 - 60i: for 123, the 3 goes
            // at 600, the 2 at 540 and the 1 at 480.
            scoreDigits.Reverse();

            var scoreCount = scoreDigits.Count();
            for (int i = 0; i < scoreCount; i++)
            {
                var texture = new Texture2D(60, 93);
                int scoreDigit = scoreDigits[i];
                
                // Digits must hold ten sprites indexed by value; each is read as a 60×93 block
                // from its atlas rect corner.
                var rect = Digits[scoreDigit].textureRect;
                texture.SetPixels(
                    Digits[scoreDigit].texture.GetPixels((int)rect.x, (int)rect.y, 60, 93));
                
                texture.Apply();

                Layer(backgroundTexture, texture, 600 - (i * 60), 35);
                Destroy(texture);
            }

            return backgroundTexture;
        }

        private void SaveFile(Texture2D tex)
        {
            const string path = "e:\\text.png";

            using (FileStream fileStream = File.Create(path))
            {
                var bytes = tex.EncodeToPNG();
                fileStream.Write(bytes, 0, bytes.Count());
            }
        }

        private void Layer(Texture2D bottom, Texture2D top, int x, int y)
        {
            Color[] topColors = top.GetPixels();

            for (int i = 0; i < topColors.Count(); i++)
            {
                // Fully transparent pixels are skipped; any other pixel replaces the base pixel
                // without blending. Index i maps to column i % width and row i / width, offset by
                // x and y.
                if (topColors[i].a > 0)
                    bottom.SetPixel(i % top.width + x, i / top.width + y, topColors[i]);
            }

            bottom.Apply();
        }

        private Texture2D Upscale(Texture2D texture, int scale)
        {
            Texture2D newTexture = new Texture2D(scale * texture.width, scale * texture.height, TextureFormat.ARGB32, false);

            for (int x = 0; x < texture.width; x++)
            {
                for (int y = 0; y < texture.height; y++)
                {
                    //New pixels soon to be colored!
                    Color oldPixel = texture.GetPixel(x, y);
                    // Each source pixel fills a scale×scale block: with scale 4, pixel (2, 3)
                    // covers (8, 12) through (11, 15).
                    Color[] newPixels = new Color[scale * scale];

                    for (var i = 0; i < scale * scale; ++i)
                    {
                        newPixels[i] = oldPixel;
                    }

                    newTexture.SetPixels(x * scale, y * scale, scale, scale, newPixels);
                }
            }

            newTexture.Apply();
            return newTexture;
        }
    }
}
