/*
 * Declares MainMenu, a MonoBehaviour with no fields or methods.
 */
using UnityEngine;

namespace IxveRio.DigDig.Assets.Code.Other
{
    public class MainMenu : MonoBehaviour
    {
     
    }
}
