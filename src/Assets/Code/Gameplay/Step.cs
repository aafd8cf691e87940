/*
 * One row of the shaft: a Scrollable holding a left and a right Block, found by child name in
 * Start. Their target positions follow the row as it scrolls, and UpdateBlocks sets their types
 * from a BlockTypePair.
 */
using UnityEngine;

namespace IxveRio.DigDig.Assets.Code.Gameplay
{
	public class Step : Scrollable
	{
        public Block Left { get; set; }
        public Block Right { get; set; }

        public override void MoveUp(float distance, float speed)
        {
            base.MoveUp(distance, speed);

            // Targets are the blocks' current positions raised by distance, so each block aims one
            // scroll ahead of where it is.
            Left.TargetPosition = new Vector3(Left.transform.position.x, Left.transform.position.y + distance, 0);
            Right.TargetPosition = new Vector3(Right.transform.position.x, Right.transform.position.y + distance, 0);
        }

        public override void Reset()
        {
 	         base.Reset();

             Left.TargetPosition = Left.transform.position;
             Right.TargetPosition = Right.transform.position;
        }

        void Start()
        {
            Left = this.transform.FindChild("left").GetComponent<Block>();
            Right = this.transform.FindChild("right").GetComponent<Block>();
        }

        public void UpdateBlocks(BlockTypePair pair)
        {
            Left.ChangeType(pair.Left);
            Right.ChangeType(pair.Right);
        }
	}
}
