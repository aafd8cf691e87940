/*
 * Names three difficulty levels, numbered 0 to 2 in declared order.
 */
namespace IxveRio.DigDig.Assets.Code.Gameplay
{
    public enum Difficulty
    {
        Easy,
        Medium,
        Hard
    }
}
