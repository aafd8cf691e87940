/*
 * Generates the block pair for each new row of a two-column dig shaft, one GetCellPair call per
 * row. Each call first reads the previous pair to reset or adjust a set of chance counters. It
 * then either rolls obstacles, diamonds and chests or, while an event is running, fills the row
 * with gold, clay or obsidian. InsertObstacle puts a block in one column and dirt or gold in the
 * other, and may swap plain stone for debuff, obsidian or clay. Afterwards the counters grow,
 * Depth advances and the new pair is kept for the next call.
 */
using UnityEngine;

namespace IxveRio.DigDig.Assets.Code.Gameplay
{
    public class ShuffleBag
    {
        /// <summary>
        /// Pair built by the last call; most rules below react to what the preceding row held.
        /// </summary>
        private BlockTypePair _previousPair = new BlockTypePair();
        /// <summary>
        /// Every chance field is tested against Random.Range(min, 1000), whose int form returns min
        /// to 999. A value of 1000 or more makes that roll certain, and a value below min makes it
        /// impossible. Obstacle chance starts at 500, so 500 of 999 outcomes pass.
        /// </summary>
        private int _obstacleChance = 500;
        private int _clayChance = 0;
        private int _obsidianChance = 0;
        private int _debuffChance = 0;
        private int _goldChance = 0;
        private int _diamondChance = 0;
        private int _chestChance = 0;
        private int _fuelChance = 0;
        private int _eventCounter = 0;
        private int _eventChance = 0;
        /// <summary>
        /// Lean of position-0 obstacles: minus one for each obstacle put left, plus one for each
        /// obstacle put right. InsertObstacle forces the other side once it reaches plus or minus
        /// 2.
        /// </summary>
        private int _centerScale = 0;

        /// <summary>
        /// Starts at 1 and rises by one per generated row; it feeds GetDifficulty and gates clay,
        /// obsidian and events.
        /// </summary>
        public int Depth { get; private set; }

        /// <summary>
        /// When set, GetCellPair returns dirt on both sides and leaves every counter and Depth
        /// untouched.
        /// </summary>
        public bool DirtOnly = false;

        /// <summary>
        /// While this is not None, GetCellPair builds rows from the event instead of the normal
        /// rolls.
        /// </summary>
        private EventType _currentEvent = EventType.None;

        public ShuffleBag()
        {
            _previousPair = new BlockTypePair();
            // Starting from a dirt pair means no previous-row rule fires on the first call.
            _previousPair.Left = BlockType.Dirt;
            _previousPair.Right = BlockType.Dirt;
            Depth = 1;
        }

        public BlockTypePair GetCellPair()
        {
            BlockTypePair ret = new BlockTypePair();

            if (DirtOnly)
            {
                ret.Left = BlockType.Dirt;
                ret.Right = BlockType.Dirt;
                _previousPair = ret;
                return ret;
            }
            
            // Gold chance climbs 25 per row and drops to 0 after any row with gold. InsertObstacle
            // reads it for the free cell: at 250, Random.Range(25, 1000) <= 250 passes 226 times
            // in 975.
            if (_previousPair.Left == BlockType.Gold || _previousPair.Right == BlockType.Gold)
            {
                _goldChance = 0;
            }
            else
            {
               _goldChance += 25;
            }

            // Default row is dirt on one side and dirt or gold on the other; any branch below may
            // replace it.
            ret = InsertObstacle(BlockType.Dirt, 0);

            // Difficulty for the current depth, used later to reset obstacle chance and to grow
            // the clay and obsidian chances.
            int diff = GetDifficulty(Depth);

            // Resets run before the rolls, so a counter cleared here cannot fire this row. After a
            // diamond row, obstacle chance 1000 makes the obstacle roll certain, and that stone
            // goes into the diamond's column.
            if (_previousPair.Left == BlockType.Diamond || _previousPair.Right == BlockType.Diamond)
            {
                _diamondChance = 0;
                _obstacleChance = 1000;
            }

            if (_previousPair.Left == BlockType.TimeBonus || _previousPair.Right == BlockType.TimeBonus)
            {
                _fuelChance = 0;
            }

            // A clay row outside a clay event cuts clay chance by 250; during a clay event the
            // chance is left as is.
            if (_previousPair.Left == BlockType.Clay || _previousPair.Right == BlockType.Clay)
            {
                if (_currentEvent != EventType.Clay)
                {
                    _clayChance -= 250;
                }
            }

            // Same rule for obsidian, with a cut of 300.
            if (_previousPair.Left == BlockType.Obsidian || _previousPair.Right == BlockType.Obsidian)
            {
                if (_currentEvent != EventType.Obsidian)
                {
                    _obsidianChance -= 300;
                }
            }

            // Chests get the same treatment as diamonds: the next row is certain to get an
            // obstacle.
            if (_previousPair.Left == BlockType.Chest || _previousPair.Right == BlockType.Chest)
            {
                _chestChance = 0;
                _obstacleChance = 1000;
            }

             if (_previousPair.Left == BlockType.Debuff || _previousPair.Right == BlockType.Debuff)
            {
                _debuffChance = 0;
            }

            // In normal rows each successful roll below reassigns ret, so a later roll wins: a
            // chest beats a diamond, and a diamond beats an obstacle.
            if (_currentEvent == EventType.None)
            {
                // Event chance is capped at 150, and only then can this pass. With 100 to 999
                // drawn, 51 of 900 outcomes succeed, about 5.7% per row. NewRandomEvent only sets
                // state, so this row is still built normally.
                if (Random.Range(100, 1000) <= _eventChance && _eventChance >= 150)
                {
                    NewRandomEvent(diff);
                }

                // Random.Range(1, 1000) yields 1 to 999. If the previous row had a diamond or
                // chest, the obstacle goes to that same column: position 1 for Left, 2 for Right.
                if (Random.Range(1, 1000) <= _obstacleChance)
                {
                    if (_previousPair.Left == BlockType.Diamond || _previousPair.Left == BlockType.Chest)
                    {
                        ret = InsertObstacle(BlockType.Stone, 1);
                    }
                    else if (_previousPair.Right == BlockType.Diamond || _previousPair.Right == BlockType.Chest)
                    {
                        ret = InsertObstacle(BlockType.Stone, 2);
                    }
                    else
                    {
                        ret = InsertObstacle(BlockType.Stone, 0);
                    }
                }

                // Diamond chance grows 3 per row, so it needs about 100 rows to reach the 300
                // floor. The diamond goes in a column where the previous row had stone, clay or
                // obsidian. If no such block exists, the chance is set to 1000 so the next normal
                // row is sure to try again.
                if (Random.Range(300, 1000) <= _diamondChance)
                {
                    if (_previousPair.Left == BlockType.Stone || _previousPair.Left == BlockType.Clay || _previousPair.Left == BlockType.Obsidian)
                    {
                        ret = InsertObstacle(BlockType.Diamond, 1);
                    }
                    else if (_previousPair.Right == BlockType.Stone || _previousPair.Right == BlockType.Clay || _previousPair.Right == BlockType.Obsidian)
                    {
                        ret = InsertObstacle(BlockType.Diamond, 2);
                    }
                    else
                    {
                        _diamondChance = 1000;
                    }
                }

                // Chests use the same rule with a 400 floor and growth of 2 per row, about 200
                // rows.
                if (Random.Range(400, 1000) <= _chestChance)
                {
                    if (_previousPair.Left == BlockType.Stone || _previousPair.Left == BlockType.Clay || _previousPair.Left == BlockType.Obsidian)
                    {
                        ret = InsertObstacle(BlockType.Chest, 1);
                    }
                    else if (_previousPair.Right == BlockType.Stone || _previousPair.Right == BlockType.Clay || _previousPair.Right == BlockType.Obsidian)
                    {
                        ret = InsertObstacle(BlockType.Chest, 2);
                    }
                    else
                    {
                        _chestChance = 1000;
                    }
                }
            }
            else
            {
                // During an event the row comes only from the event type, and the obstacle,
                // diamond and chest rolls are skipped.
                switch (_currentEvent)
                {
                    case EventType.Gold:
                        // Random.Range(1, 11) yields 1 to 10: 1-3 puts gold only on the left, 4-6
                        // only on the right and 7-10 on both, that is 30%, 30% and 40%.
                        int rand = Random.Range(1, 11);

                        if (rand <= 3)
                        {
                            ret.Left = BlockType.Gold;
                            ret.Right = BlockType.Dirt;
                        }
                        else if (rand <= 6)
                        {
                             ret.Left = BlockType.Dirt;
                             ret.Right = BlockType.Gold;
                        }
                        else
                        {
                            ret.Left = BlockType.Gold;
                            ret.Right = BlockType.Gold;
                        }

                        break;
                    case EventType.Clay:
                        // Clay is not stone, so InsertObstacle skips the debuff, obsidian and clay
                        // swap. Every event row then has clay on one side, placed by the lean
                        // rule.
                        ret = InsertObstacle(BlockType.Clay, 0);
                        break;
                    case EventType.Obsidian:
                        ret = InsertObstacle(BlockType.Obsidian, 0);
                        break;
                }

                // When the counter hits zero the event ends and event chance restarts at 0, so
                // about 150 rows pass before another event can roll.
                _eventCounter--;

                if (_eventCounter <= 0)
                {
                    _currentEvent = EventType.None;
                    _eventChance = 0;
                }
            }

            //If we need fuel, override whatever came before
            if (_fuelChance >= 800)
            {
                // Fuel chance grows 10 per row and resets after a time-bonus row, so this forced
                // row comes after 80 rows without one. It replaces events, diamonds and chests
                // alike.
                ret = InsertObstacle(BlockType.TimeBonus, 0);
            }

            //Change the respective difficulties if we have applicable obstacles
            if (_previousPair.Left == BlockType.Stone || _previousPair.Left == BlockType.Clay || _previousPair.Left == BlockType.Obsidian || _previousPair.Right == BlockType.Stone || _previousPair.Right == BlockType.Clay || _previousPair.Right == BlockType.Obsidian)
            {
                 // This checks the previous pair, not the row just built, so the reset lags one
                 // row. After a stone, clay or obsidian row the chance falls back to the
                 // difficulty, for example 500 up to depth 75. Otherwise it rises by 100, so each
                 // obstacle-free row makes the next obstacle likelier until it passes 999 and is
                 // certain.
                 _obstacleChance = diff;
            }
            else
            {
                _obstacleChance += 100;
            }

            _chestChance += 2;

            //Increase our chances of having an obstacle or obstacle row
            _debuffChance += 10;
            // Capped at 150, the only value at which the event roll may pass.
            _eventChance++;
            if (_eventChance >= 150)
            {
                _eventChance = 150;
            }

            _fuelChance += 10;
            _diamondChance += 3;

            if (Depth >= 50)
            {
                // From depth 50, clay chance grows by ceil((diff - 200) / 10) + 1 per row. At
                // difficulty 500 that is 31, which already clears the lowest clay roll of 20.
                _clayChance += (int)Mathf.Ceil((diff - 200) / 10f) + 1;
            }

            if (Depth >= 100)
            {
                // From depth 100, obsidian chance grows by ceil((diff - 200) / 10). At depth 100
                // the difficulty is 556, giving 36 per row.
                _obsidianChance += (int)Mathf.Ceil((diff - 200) / 10f);
            }

            Depth++;

            _previousPair = ret;

            return ret;
        }

        //Difficulty is defined as number out of 1000 (prob)
        private int GetDifficulty(int depth)
        {
            // Flat 500 up to depth 75, then a rise of 500 over the next 225 depths, rounded up.
            // Depth 120 gives 45/225*500 + 500 = 600 and depth 300 gives 1000. Deeper rows keep
            // climbing past 1000 because nothing caps the value.
            int diff = 0;

            if (depth <= 75)
            {
                diff = 500;
            }
            else
            {
               diff = (int)Mathf.Ceil((((depth - 75) / 225f) * 500) + 500);
            }

            return diff;
        }

        private void NewRandomEvent(int diff)
        {
            // Below depth 100 no case sets an event, so _currentEvent stays None. Event chance
            // stays at 150, so the event roll repeats every row.
            _eventCounter = 0;
            // Random.Range(0, 6) yields 0 to 5: gold 1 in 6, clay 3 in 6, obsidian 2 in 6.
            int randEvent = Random.Range(0, 6);

            switch (randEvent)
            {
                //Gold
                case 0:
                    if (Depth >= 100) 
                    {
                        _currentEvent = EventType.Gold;
                        // Gold events last 3 rows; clay and obsidian events last 4 to 6 rows,
                        // because Random.Range(4, 7) excludes 7.
                        _eventCounter = 3;
                    }
                    break;
                //Clay
                case 1:
                case 2:
                case 3:
                    if (Depth >= 100)
                    {
                        _currentEvent = EventType.Clay;
                        _eventCounter = Random.Range(4, 7);
                    }
                    break;
                //Obsidian
                case 4:
                case 5:
                    if (Depth >= 100)
                    {
                        _currentEvent = EventType.Obsidian;
                        _eventCounter = Random.Range(4, 7);
                    }
                    break;
            }
        }

        private BlockTypePair InsertObstacle(BlockType block, int position)
        {
            BlockTypePair ret = new BlockTypePair();

            // Only stone requests are upgraded, in a fixed order: debuff, then obsidian, then
            // clay, and the first roll that passes wins. Debuff chance grows 10 per row, so
            // reaching the 500 floor takes about 50 rows.
            if (block == BlockType.Stone)
            {
                if (Random.Range(500, 1000) <= _debuffChance)
                {
                    block = BlockType.Debuff;
                }
                else if (Random.Range(30, 1000) <= _obsidianChance)
                {
                    block = BlockType.Obsidian;
                }
                else if (Random.Range(20, 1000) <= _clayChance)
                {
                    block = BlockType.Clay;
                }
            }

            // Position 0 picks a side, 1 puts the block in Left and 2 in Right. The other cell
            // becomes gold if Random.Range(25, 1000) <= _goldChance, else dirt.
            switch(position)
            {
                //Create weighted lean
                case 0:
                    // Once right-side obstacles lead by two, the next obstacle is forced left and
                    // the lean resets; -2 forces right. For example, two random rights raise the
                    // scale to 2, so the third obstacle lands left. Non-obstacle blocks fall
                    // through to the coin flip.
                    if (_centerScale >= 2)
                    {
                        if (block == BlockType.Stone || block == BlockType.Clay || block == BlockType.Obsidian || block == BlockType.Debuff)
                        {
                            ret.Left = block;
                            ret.Right = (Random.Range(25, 1000) <= _goldChance) ? BlockType.Gold : BlockType.Dirt;
                            _centerScale = 0;
                            break;
                        }
                    }
                    else if (_centerScale <= -2)
                    {
                        if (block == BlockType.Stone || block == BlockType.Clay || block == BlockType.Obsidian || block == BlockType.Debuff)
                        {
                            ret.Left = (Random.Range(25, 1000) <= _goldChance) ? BlockType.Gold : BlockType.Dirt;
                            ret.Right = block;
                            _centerScale = 0;
                            break;
                        }
                    }

                    // Coin flip for the side; only stone, clay, obsidian and debuff shift the
                    // lean.
                    if (Random.Range(0, 2) == 0)
                    {
                        ret.Left = block;
                        ret.Right = (Random.Range(25, 1000) <= _goldChance) ? BlockType.Gold : BlockType.Dirt;
                        if (block == BlockType.Stone || block == BlockType.Clay || block == BlockType.Obsidian || block == BlockType.Debuff)
                        {
                            _centerScale--;
                        }
                    }
                    else
                    {
                        ret.Left = (Random.Range(25, 1000) <= _goldChance) ? BlockType.Gold : BlockType.Dirt;
                        ret.Right = block;
                        if (block == BlockType.Stone || block == BlockType.Clay || block == BlockType.Obsidian || block == BlockType.Debuff)
                        {
                            _centerScale++;
                        }
                    }

                    break;
                //Right
                case 1:
                    ret.Left = block;
                    ret.Right = (Random.Range(25, 1000) <= _goldChance) ? BlockType.Gold : BlockType.Dirt;
                    break;
                //Left
                case 2:
                    ret.Left = (Random.Range(25, 1000) <= _goldChance) ? BlockType.Gold : BlockType.Dirt;
                    ret.Right = block;
                    break;
            }

            return ret;
        }

        private enum EventType
        {
            //None means obstacles
            None,
            /// <summary>
            /// Each value names a multi-row event handled in the event branch of GetCellPair.
            /// </summary>
            Gold,
            Clay,
            Obsidian
        }
    }
}
