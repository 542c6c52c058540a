/*
 * A clickable journal region that runs an action supplied by the caller and then hides itself. The
 * factory parents it, records whether it stands for an image, which switches the pointer to
 * ViewEnlarged, and then sets the action, collider size, optional delayed hint and particle state.
 * Initialise must have run before those steps, because they use the injected hint factory, the
 * collider and the particle system found on a child named "InBookParticle".
 */
using System;
using Flutter.Enums;
using Flutter.Extensions;
using Flutter.Interaction;
using UnityEngine;
using Zenject;

namespace Flutter.UI.Journal
{
	[RequireComponent(typeof(BoxCollider))]
	public class ClickableJournalField : ClickableObject
	{
		private Action _actionOnClick;
		private BoxCollider _collider;
		private HintText.Factory _hintTextFactory;
		private HintText _hintText;
		private ParticleSystem _particleSystem;
		private bool _isImage;
		public bool Clicked;

		public class Factory : Factory<ClickableJournalField>
		{
			public ClickableJournalField Create(Vector3 colliderDimensions, Transform newParent,
				Action actionOnClick, bool image, bool playParticleSystem, string hintText = null)
			{
				var clickableField = base.Create();

				if (newParent != null)
				{
					clickableField.transform.SetParent(newParent);
					clickableField.transform.localScale = Vector3.one;
					clickableField.transform.localRotation = Quaternion.identity;
					clickableField.transform.localPosition = Vector3.zero;
				}

				clickableField._isImage = image;
				clickableField.SetActionOnClick(actionOnClick);
				clickableField.SetColliderDimensions(colliderDimensions);
				clickableField.AddHintText(hintText);
				clickableField.PlayParticleSystem(playParticleSystem);
				return clickableField;
			}
		}

		[Inject]
		public void Initialise(HintText.Factory hintTextFactory)
		{
			_hintTextFactory = hintTextFactory;
			_particleSystem = transform.SearchForNamedChild<ParticleSystem>("InBookParticle");
			_collider = GetComponent<BoxCollider>();
		}

		public override UIPointerType PointerType
		{
			get { return _isImage ? UIPointerType.ViewEnlarged : UIPointerType.NoTool; }
		}

		public override bool ToolCanInteract(UITool tool)
		{
			return tool == UITool.Book;
		}

		public void SetActionOnClick(Action actionToSet)
		{
			_actionOnClick = actionToSet;
		}

		public void AddHintText(string hintText)
		{
			if (string.IsNullOrEmpty(hintText))
			{
				return;
			}

			_hintText = _hintTextFactory.CreateBookHint(hintText, transform, new Vector3(0, 50, 0));
			// The hint starts hidden, and the coroutine shows it with its text after five seconds.
			_hintText.EnableText(false, null, null, true);
			StartCoroutine(ShowHintText(hintText));
		}

		private System.Collections.IEnumerator ShowHintText(string hintText)
		{
			yield return new WaitForSeconds(5f);

			_hintText.EnableText(true, hintText, null, false);
		}

		public override void OnTargetClick()
		{
			// The action and the base click run only when an action exists and Clicked is false.
			// The field is hidden in every case.
			if (_actionOnClick != null && !Clicked)
			{
				_actionOnClick();
				base.OnTargetClick();
			}

			gameObject.SetActive(false);
		}

		private void SetColliderDimensions(Vector3 colliderDimensions)
		{
			if (_collider == null)
			{
				_collider = GetComponent<BoxCollider>();
			}

			// The depth is fixed at 200; only x and y come from the caller.
			_collider.size = new Vector3(colliderDimensions.x, colliderDimensions.y, 200f);
		}

		private void PlayParticleSystem(bool start)
		{
			if (start)
			{
				_particleSystem.Play();
			}
			else
			{
				_particleSystem.Stop();
			}
		}

		public void Destroy()
		{
			// Unity's overloaded equality makes this false once the object has been destroyed, so
			// repeated calls do nothing.
			if (this != null)
			{
				Destroy(gameObject);
			}
		}
	}
}
