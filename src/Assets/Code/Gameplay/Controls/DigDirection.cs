/*
 * Names the two dig directions, cast to -1 for Left and 1 for Right.
 */
namespace IxveRio.DigDig.Assets.Code.Gameplay.Controls
{
    public enum DigDirection
    {
        Left = -1,
        Right = 1
    }
}
