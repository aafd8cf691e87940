/*
 * Runs the dig loop of the game scene. Each horizontal press or TapDigButton call reaches
 * HandleOnDig, which scrolls the step rows and backgrounds up and picks the step the character
 * stands on. It then digs the left or right block, applies that block's effect to the character
 * and raises OnBlockDigged. Steps that scroll past the top move to the bottom and are refilled
 * from a ShuffleBag, so a fixed set of Step objects forms an endless shaft. Update drains fuel
 * during play; death stops input and replaces the bag, and Reset restores the opening layout.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;
using Random = UnityEngine.Random;
using IxveRio.DigDig.Assets.Code.Gameplay.Controls;

namespace IxveRio.DigDig.Assets.Code.Gameplay
{
    public class StageEngine : MonoBehaviour
    {
        /// <summary>
        /// One clip is picked at random for each dirt dig, so the array must hold at least one.
        /// </summary>
        public AudioClip[] DigClips;
        public AudioClip LoseLife;
        public AudioClip DigDiamond;
        public AudioClip DigGold;
        public AudioClip DigChest;
        public AudioClip DigFuel;
        public AudioClip DigDebuff;
        public AudioClip DigClay;
        public AudioClip DeathClip;
        public AudioSource DiggingAudioSource;
        public AudioSource PickupAudioSource;
        public Sprite Dirt;
        public Sprite TopDirt;
        public Sprite Gold;
        public Sprite Diamond;
        public Sprite Stone;
        public Sprite TopStone;
        public Sprite Clay;
        public Sprite Obsidian;
        public Sprite TopClay;
        public Sprite StoneBg;
        public Sprite ClayBg;
        public Sprite TimeBonus;
        public Sprite Chest;
        public Sprite Debuff;
        public Material ParticleDirt;
        public Material ParticleGold;
        public Material ParticleDiamond;
        public GameObject ToxicFumes;
        public event EventHandler OnGameStarted;
        public event EventHandler OnGameReset;
        /// <summary>
        /// Raised after every dig with the block type; for chests the args array holds the gold
        /// amount.
        /// </summary>
        public event EventHandler<DigBlockEventArgs> OnBlockDigged;

        /// <summary>
        /// Replaced on death so the next run starts with fresh chances and depth 1.
        /// </summary>
        private ShuffleBag _bag;
        private GameplayInput _input;
        private List<Step> _steps;
        private List<StepBackground> _stepBackgrounds;
        /// <summary>
        /// Seconds after a dig before fuel starts to drain.
        /// </summary>
        private float _tick = 0.1f;
        private Step _currentStep;
        private bool _scrollStarted;
        /// <summary>
        /// Digs since the last reset. At 0 the next dig starts the game, and values 1 to 4 drive
        /// the opening moves in HandleOnDig.
        /// </summary>
        private int _digCount;
        private GameplayCharacter _character;
        private bool _diggingStarted;
        private float _lastDigTime;
        private bool _isGameplay = false;
        private long _updateCount;
        /// <summary>
        /// Off until the title screen exit fires, off again on death, and back on in Reset.
        /// </summary>
        private bool _controlsEnabled = false;
        private TitleScreenStateExit _titleState;
        /// <summary>
        /// Horizontal axis value from the previous frame, used for edge detection in Update.
        /// </summary>
        private float _lastFrameInput;

        private void Awake()
        {
            _bag = new ShuffleBag();
            // Steps are found and ordered here, so _steps is ready before any dig.
            PrepareStage();
            _character = FindObjectOfType<GameplayCharacter>();
            _character.OnPlayerDeath += _character_OnPlayerDeath;
            // Requires the main camera to have an Animator whose controller contains a
            // TitleScreenStateExit behaviour.
            _titleState = Camera.main.GetComponent<Animator>().GetBehaviour<TitleScreenStateExit>();
            _titleState.OnTitleScreenStateExit += (s, e) => _controlsEnabled = true;
        }

        void _character_OnPlayerDeath(object sender, EventArgs e)
        {
            _controlsEnabled = false;
            PickupAudioSource.clip = DeathClip;
            PickupAudioSource.Play();
            _isGameplay = false;
            // A new bag resets depth and all chances; steps already on screen keep their blocks
            // until they wrap or Reset runs.
            _bag = new ShuffleBag();
            ToxicFumes.gameObject.SetActive(false);
        }

        private void PrepareStage()
        {
            // Sorting by y and then reversing puts the highest step at index 0 and runs the list
            // downward. HandleOnDig's fixed indices and the wrap in AdvanceSteps both rely on this
            // order.
            _steps = FindObjectsOfType<Step>().ToList();
            _steps = _steps.OrderBy(o => o.transform.position.y).ToList();

            _steps.Reverse();

            _stepBackgrounds = FindObjectsOfType<StepBackground>().ToList();
            _stepBackgrounds = _stepBackgrounds.OrderBy(o => o.transform.position.y).ToList();
            _stepBackgrounds.Reverse();

            _currentStep = _steps[0];
        }

        private AudioClip GetDigClip()
        {
            // Random.Range with int bounds excludes the max, so every index from 0 to Count - 1
            // can come up.
            return DigClips[Random.Range(0, DigClips.Count())];
        }

        public void TapDigButton(int dir)
        {
            // Only -1 means left; 1 and any other value dig right.
            if (dir == -1)
            {
                HandleOnDig(null, new GameplayInputEventArgs(DigDirection.Left));
            }
            else
            {
                HandleOnDig(null, new GameplayInputEventArgs(DigDirection.Right));
            }
        }

        /// <summary>
        /// Refills every step with dirt and resets steps, backgrounds and character. With _digCount
        /// back at 0, the next dig runs the first-dig logic again.
        /// </summary>
        public void Reset()
        {
            foreach (Step step in _steps)
            {
                step.UpdateBlocks(new BlockTypePair()
                {
                    Left = BlockType.Dirt,
                    Right = BlockType.Dirt
                });
                step.Reset();
            }

            foreach (StepBackground background in _stepBackgrounds)
            {
                background.Reset();
            }

            _character.transform.position = new Vector3(0, 4.5f, 0f);
            _character.Reset();
            _digCount = 0;
            _currentStep = _steps[0];

            if (OnGameReset != null)
            {
                OnGameReset(this, EventArgs.Empty);
            }

            // Re-sorts the lists by current height, since wrapping has rotated them, and points
            // _currentStep at the new top step.
            PrepareStage();
            _controlsEnabled = true;
        }

        public void Init()
        {
            //Nothing to do right here
        }

        private void Update()
        {
            
            if (_isGameplay)
            {
                // Drains 3.6 fuel per second once 0.1 s have passed since the last dig; the 30
                // fuel from a time bonus lasts about 8.3 s without digging.
                if (_tick + _lastDigTime <= Time.time)
                {
                    _character.Fuel -= 3.6f * Time.deltaTime;
                }
            }

            if (_controlsEnabled)
            {
                float currentAxisInput = Input.GetAxisRaw("Horizontal");
                // Digs only when the axis leaves zero, so holding a key digs once. For keys
                // GetAxisRaw gives -1, 0 or 1, which passes straight into TapDigButton as the
                // direction.
                if (_lastFrameInput == 0 && currentAxisInput != 0)
                {
                    TapDigButton((int)currentAxisInput);
                }
                _lastFrameInput = currentAxisInput;
            }
        }

        private void NotifyGameStarted()
        {
            if (OnGameStarted != null)
            {
                OnGameStarted(this, EventArgs.Empty);
            }

            // Fuel drain in Update starts only after this.
            _isGameplay = true;
        }

        private void HandleDugUpBlock(Block block)
        {
            // Extra payload for OnBlockDigged; only chests add to it, with the gold amount.
            List<object> eventArgs = new List<object>();

            switch (block.BlockType)
            {
                case BlockType.Dirt:
                    DiggingAudioSource.clip = GetDigClip();
                    DiggingAudioSource.Play();
                break;

                case BlockType.Gold:
                    PickupAudioSource.clip = DigGold;
                    PickupAudioSource.Play();
                    _character.Gold++;
                break;

                case BlockType.Diamond:
                    PickupAudioSource.clip = DigDiamond;
                    PickupAudioSource.Play();
                    _character.Gold += 5;
                break;

                case BlockType.Stone:
                    PickupAudioSource.clip = LoseLife;
                    PickupAudioSource.Play();
                    _character.Lives--;
                break;

                case BlockType.TimeBonus:
                    PickupAudioSource.clip = DigFuel;
                    PickupAudioSource.Play();
                    _character.Fuel += 30;
                break;

                case BlockType.Obsidian:
                    PickupAudioSource.clip = LoseLife;
                    PickupAudioSource.Play();
                    // Obsidian takes all lives at once, unlike stone's single life.
                    _character.Lives = 0;
                break;

                case BlockType.Clay:
                    PickupAudioSource.clip = DigClay;
                    PickupAudioSource.Play();
                    _character.Fuel -= 10;
                break;

                case BlockType.Chest:
                    PickupAudioSource.clip = DigChest;
                    PickupAudioSource.Play();
                    int gold = GetRandomGoldFromChest();
                    eventArgs.Add(gold);
                    _character.Gold += gold;
                break;

                case BlockType.Debuff:
                    PickupAudioSource.clip = DigDebuff;
                    PickupAudioSource.Play();
                    ToxicFumes.SetActive(true);
                    // Invoke finds the method by name, so the string must match
                    // DeactivateToxicFumes. A second debuff within 4 s queues another call, and
                    // the first call still hides the fumes on its own schedule.
                    Invoke("DeactivateToxicFumes", 4f);
                break;
            }

            if (OnBlockDigged != null)
            {
                OnBlockDigged(this, new DigBlockEventArgs(block.BlockType, eventArgs.ToArray()));
            }
        }

        private void DeactivateToxicFumes()
        {
            ToxicFumes.SetActive(false);
        }

        private int GetRandomGoldFromChest()
        {
            // num is 0 to 99: 81-99 gives 50 gold (19%), 51-80 gives 10 (30%) and 0-50 gives 5
            // (51%).
            var num = Random.Range(0, 100);

            if (num > 80)
            {
                return 50;
            }
            else if (num > 50)
            {
                return 10;
            }
            else
            {
                return 5;
            }
        }

        /// <summary>
        /// The first dig only starts the game and digs steps[0] in place; later digs scroll
        /// everything up one unit before choosing the step.
        /// </summary>
        private void HandleOnDig(object sender, GameplayInputEventArgs e)
        {
            if (_digCount == 0)
            {
                NotifyGameStarted();
                _currentStep = _steps[0];
                
            }

            if (_digCount > 0)
            {
                // Scrolling runs before _currentStep is picked, because AdvanceSteps may move the
                // top step to the end and the fixed indices below must see the new order.
                // Backgrounds move half as far and more slowly.
                AdvanceSteps(1f, 1f);
                AdvanceBackground(0.5f, 0.2f);

                // On the second and third digs, the block opposite the new dig direction is hidden
                // on the step the character just left. The fifth dig (count 4) shows every block
                // again.
                if (_digCount < 3)
                {
                    if (e.DigDirection == DigDirection.Right)
                    {
                        _currentStep.Left.gameObject.SetActive(false);
                    }
                    else
                    {
                        _currentStep.Right.gameObject.SetActive(false);
                    }
                }
            }

            // The character moves down to steps[1] and steps[2], then stays at index 3 while rows
            // scroll past it.
            if (_digCount == 1)
            {
                 _currentStep = _steps[1];
            }
            else if (_digCount == 2)
            {
                _currentStep = _steps[2];
            }
            else if (_digCount > 0)
            {
                _currentStep = _steps[3];
                if (_digCount == 4)
                {
                    foreach (Step step in _steps)
                    {
                        step.Left.gameObject.SetActive(true);
                        step.Right.gameObject.SetActive(true);
                    }
                }
            }
            
            // MakeTop reads the step after _currentStep, so _steps needs at least five entries
            // once index 3 is in use.
            MakeTop(e.DigDirection);

            if (e.DigDirection == DigDirection.Left)
            {
                _currentStep.Left.DigUp();
                HandleDugUpBlock(_currentStep.Left);
            }
            else
            {
                _currentStep.Right.DigUp();
                HandleDugUpBlock(_currentStep.Right);
            }

            _digCount++;
            // Moves the character onto the dug block's TargetPosition; on later digs, Step.MoveUp
            // has already shifted it by the scroll distance.
            UpdatePlayerPosition(e.DigDirection);
            // Restarts the delay before fuel drains.
            _lastDigTime = Time.time;

            _character.Dig(e.DigDirection == DigDirection.Left ? _currentStep.Left.BlockType : _currentStep.Right.BlockType);
        }

        private void MakeTop(DigDirection digDirection)
        {
            // Gives the block below the dug side its top-edge sprite when it is dirt, stone or
            // clay; other types keep their sprite.
            int index = _steps.IndexOf(_currentStep) + 1;

            Block targetedBlock = (digDirection == DigDirection.Left) ? _steps[index].Left : _steps[index].Right;

            switch (targetedBlock.BlockType)
            {
                case BlockType.Dirt:
                    targetedBlock.ChangeSprite(TopDirt);
                    break;
                case BlockType.Stone:
                    targetedBlock.ChangeSprite(TopStone);
                    break;
                case BlockType.Clay:
                    targetedBlock.ChangeSprite(TopClay);
                    break;
            }
        }

        private void UpdatePlayerPosition(DigDirection playerAction)
        {
            if (playerAction == DigDirection.Left)
            {
                _character.transform.position = _currentStep.Left.TargetPosition;
            }
            else
            {
                _character.transform.position = _currentStep.Right.TargetPosition;
            }
        }

        private void AdvanceBackground(float distance, float speed)
        {
            foreach (StepBackground background in _stepBackgrounds)
            {
                background.MoveUp(distance, speed);
            }

            // A background that reaches y 6.5 jumps to -4.5 and moves to the back of the list,
            // which keeps the list in top-down order.
            var first = _stepBackgrounds.First();
            if (first.transform.position.y >= 6.5f)
            {
                first.Snap();
                first.transform.position = new Vector3(0, -4.5f, 0);
                _stepBackgrounds.Remove(first);
                _stepBackgrounds.Add(first);
            }
        }

        private void AdvanceSteps(float distance, float speed)
        {
            foreach(Step step in _steps)
            {
                step.MoveUp(distance, speed);
            }

            // Only the first, highest step is checked per call, so at most one step wraps per
            // scroll. It moves to y -4.5, becomes the last entry and gets a new pair.
            var first = _steps.First();
            if (first.transform.position.y >= 6.5f)
            {
                first.Snap();
                first.transform.position = new Vector3(0, -4.5f, 0);
                _steps.Remove(first);
                _steps.Add(first);
                // Each wrap uses one ShuffleBag row, so the bag's depth counts wrapped steps.
                first.UpdateBlocks(_bag.GetCellPair());
            }
        }
    }
}
