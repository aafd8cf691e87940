/*
 * Names nine block kinds, numbered from 0 in declared order, and pairs two kinds as Left and
 * Right.
 */
namespace IxveRio.DigDig.Assets.Code.Gameplay
{
    public enum BlockType
    {
        Dirt,
        Gold,
        Diamond,
        Stone,
        TimeBonus,
        Obsidian,
        Clay,
        Chest,
        Debuff
    }

    public struct BlockTypePair
    {
        public BlockType Left;
        public BlockType Right;
    }
}
