/*
 * Journal button that raises OnDeletePhoto when clicked with the book tool, and shows the book
 * pointer. EnableDelete toggles both its image and its collider, so a hidden button also can't be
 * clicked. These components are fetched in Start, so EnableDelete must not be called before then.
 */
using Flutter.Interaction;
using Flutter.Enums;
using UnityEngine.UI;
using UnityEngine;

namespace Flutter.Objects.Custom
{
    public class DeleteJournalPhotoButton : ClickableObject
    {
        public delegate void DeletePhoto();
        public event DeletePhoto OnDeletePhoto;

        private Image _deleteImage;
        private Collider _collider;

        public override bool ToolCanInteract(UITool tool)
        {
            return tool == UITool.Book;
        }

        public override UIPointerType PointerType
        {
            get { return UIPointerType.Book; }
        }

        protected override void Start()
        {
            base.Start();
            _deleteImage = GetComponent<Image>();
            _collider = GetComponent<Collider>();
        }

        public void EnableDelete(bool enable)
        {
            _deleteImage.enabled = enable;
            _collider.enabled = enable;
        }

        public override void OnTargetClick()
        {
            // Listeners are optional; with none subscribed, the click still reaches the base
            // class.
            if (OnDeletePhoto != null)
                OnDeletePhoto();

            base.OnTargetClick();
        }
    }
}
