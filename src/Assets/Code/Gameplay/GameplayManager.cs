/*
 * Exposes one Difficulty value for the Unity inspector to set.
 */
using UnityEngine;

namespace IxveRio.DigDig.Assets.Code.Gameplay
{
    public class GameplayManager : MonoBehaviour
    {
        public Difficulty Difficulty;
    }
}
