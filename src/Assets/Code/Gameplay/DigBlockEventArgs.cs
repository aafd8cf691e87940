/*
 * Carries the type of the dug block and optional extra values. The one-argument constructor leaves
 * Args null, while chest handling reads Args[0].
 */
using System;

namespace IxveRio.DigDig.Assets.Code.Gameplay
{
    public class DigBlockEventArgs : EventArgs
    {
        public DigBlockEventArgs(BlockType blockType)
        {
            BlockType = blockType;
        }

        public DigBlockEventArgs(BlockType blockType, object[] args)
        {
            BlockType = blockType;
            Args = args;
        }

        public BlockType BlockType { get; private set; }
        public object[] Args { get; private set; }
    }
}
