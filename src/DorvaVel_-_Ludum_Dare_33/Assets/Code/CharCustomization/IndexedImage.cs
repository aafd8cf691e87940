/*
 * Extends Image with an Index into the character list and caches the CanvasGroup and the child
 * named "Image" in Awake, so the object must have that child and, for alpha changes, a
 * CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace IxveRio.DigDig.Assets.Code.CharCustomization
{
    public class IndexedImage : Image
    {
        public int Index { get; set; }
        public CanvasGroup CanvasGroup { get; private set; }
        public GameObject ChildImageGameObject { get; private set; }
        public Image ChildImage { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            CanvasGroup = GetComponent<CanvasGroup>();
            ChildImageGameObject = transform.FindChild("Image").gameObject;
            ChildImage = transform.FindChild("Image").GetComponent<Image>();

        }
    }
}
