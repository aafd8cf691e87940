/*
 * Represents one diggable tile. ChangeType sets its type, takes the matching sprite from
 * StageEngine and picks a particle material, and DigUp hides the sprite and emits debris. A block
 * is reused by calling ChangeType again after DigUp.
 */
using UnityEngine;

namespace IxveRio.DigDig.Assets.Code.Gameplay
{
    public class Block : MonoBehaviour
    {
        public Material DirtMaterial;
        public Material StoneMaterial;
        public Material GoldMaterial;
        public Material ClayMaterial;
        public Material DiamondMaterial;
        private ParticleSystemRenderer _particleSystemRenderer;
        private SpriteRenderer _spriteRenderer;
        private StageEngine _engine;
        public Vector3 TargetPosition { get; set; }
        public BlockType BlockType { get; private set; }
        private ParticleSystem _particleSystem;

        private void Awake()
        {
            _spriteRenderer = GetComponent<SpriteRenderer>();
            _engine = FindObjectOfType<StageEngine>();
            _particleSystem = GetComponent<ParticleSystem>();
            _particleSystemRenderer = GetComponent<ParticleSystemRenderer>();
            // TargetPosition starts at the spawn position.
            TargetPosition = transform.position;
        }

        public void ChangeSprite(Sprite sprite)
        {
            _spriteRenderer.sprite = sprite;
        }

        public void DigUp()
        {
            _spriteRenderer.enabled = false;

            // Obsidian, Chest and Debuff blocks vanish without debris; every other type emits 10
            // particles.
            if (BlockType != BlockType.Obsidian && BlockType != BlockType.Chest && BlockType != BlockType.Debuff)
            {
                _particleSystem.Emit(10);
            }

        }

        public void ChangeType(BlockType type)
        {
            // Turns the renderer back on after DigUp hid it, so a dug block can be recycled as a
            // new type.
            _spriteRenderer.enabled = true;

            BlockType = type;

            switch (type)
            {
                case BlockType.Dirt:
                    _spriteRenderer.sprite = _engine.Dirt;
                    _particleSystemRenderer.material = DirtMaterial;
                    break;
                case BlockType.Gold:
                    _spriteRenderer.sprite = _engine.Gold;
                    _particleSystemRenderer.material = GoldMaterial;
                    break;
                case BlockType.Diamond:
                    _spriteRenderer.sprite = _engine.Diamond;
                    _particleSystemRenderer.material = DiamondMaterial;
                    break;
                case BlockType.Stone:
                    _spriteRenderer.sprite = _engine.Stone;
                    _particleSystemRenderer.material = StoneMaterial;
                    break;
                // TimeBonus blocks use the dirt particles.
                case BlockType.TimeBonus:
                    _spriteRenderer.sprite = _engine.TimeBonus;
                    _particleSystemRenderer.material = DirtMaterial;
                    break;
                case BlockType.Clay:
                    _spriteRenderer.sprite = _engine.Clay;
                    _particleSystemRenderer.material = ClayMaterial;
                    break;
                // Obsidian, Chest and Debuff keep whatever particle material they had before,
                // because DigUp never emits for them.
                case BlockType.Obsidian:
                    _spriteRenderer.sprite = _engine.Obsidian;
                    break;
                case BlockType.Chest:
                    _spriteRenderer.sprite = _engine.Chest;
                    break;
                case BlockType.Debuff:
                    _spriteRenderer.sprite = _engine.Debuff;
                    break;
            }
        }
    }
}
