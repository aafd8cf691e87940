/*
 * A Scrollable background strip carrying dark-stone renderers and side sprites set in the
 * Inspector.
 */
using UnityEngine;

namespace IxveRio.DigDig.Assets.Code.Gameplay
{
    public class StepBackground : Scrollable
    {
        public SpriteRenderer[] DarkStoneRenderers;
        public Sprite[] SideSprites;

        public void ShowDarkStone()
        {
        }
    }
}
