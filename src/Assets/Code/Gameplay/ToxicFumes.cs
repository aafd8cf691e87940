/*
 * Every frame, tints all child sprite renderers, inactive ones included, white at the current
 * Alpha.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

namespace IxveRio.DigDig.Assets.Code.Gameplay
{
    [ExecuteInEditMode]
    public class ToxicFumes : MonoBehaviour {
        public float Alpha;

        private List<SpriteRenderer> _spriteRenderers;

        void Start()
        {
            // ExecuteInEditMode makes Start and Update run in the editor too, so Alpha changes
            // show there as well.
            _spriteRenderers = GetComponentsInChildren<SpriteRenderer>(true).ToList();
        }

	    void Update ()
	    {
            foreach (SpriteRenderer spriteRenderer in _spriteRenderers)
            {
                spriteRenderer.color = new Color(1f, 1f, 1f, Alpha);
            }
	    }
    }
}
