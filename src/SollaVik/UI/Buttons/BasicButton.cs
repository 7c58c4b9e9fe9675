using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace SollaVik.UI.Buttons
{
	/// <summary>
	/// A button that plays a small press animation on its target and raises OnClick when the
	/// animation is done.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class BasicButton : MonoBehaviour
	{
		public event Action<BasicButton> OnClick;

		public Button button { get { return _button; } }



		/// The transform that is scaled when pressed. Uses its own transform when not set.
		[SerializeField] protected Transform _animTarget;
		[SerializeField] protected bool _isUsingBaseScale;
		[SerializeField] protected bool _isTimescaleIndependent;

		protected bool _isInitialised;
		protected Vector3 _orgTargetScale;
		Button _button;
		bool _isEnabled = true;
		int _waitFrame = -1;




		protected virtual void Awake()
		{
			Initialise();
		}

		public virtual void Initialise()
		{
			if( _isInitialised )
				return;

			_isInitialised = true;
			_button = GetComponent<Button>();
			_button.onClick.AddListener( OnButtonClicked );

			if( _animTarget == null )
				_animTarget = transform;

			_orgTargetScale = _animTarget.localScale;
		}

		/// <summary>
		/// A disabled button is not interactable and ignores taps.
		/// </summary>
		public virtual void SetEnabled( bool isEnabled )
		{
			Initialise();

			_isEnabled = isEnabled;
			_button.interactable = isEnabled;
		}



		void OnButtonClicked()
		{
			// A second tap in the same frame is ignored.
			if( !_isEnabled || _waitFrame == Time.frameCount )
				return;

			OnClickHandler();
		}

		#region Animations
		/// <summary>
		/// Animates the button upon pressing by scaling its base transform down and back.
		/// </summary>
		protected virtual void OnClickHandler()
		{
			// Completing a running press first raises its click, so a quick second tap loses none.
			_animTarget.DOKill( true );
			_animTarget.localScale = _orgTargetScale * 0.9f;
			_animTarget.DOScale( _orgTargetScale, 0.2f )
				.SetEase( Ease.OutElastic )
				.SetUpdate( _isTimescaleIndependent )
				.OnComplete( OnClickAnimationComplete );

			StartCoroutine( WaitOneFrame() );
		}

		protected void OnClickAnimationComplete()
		{
			if( OnClick != null )
				OnClick( this );
		}

		protected IEnumerator WaitOneFrame()
		{
			_waitFrame = Time.frameCount;
			yield return null;
		}
		#endregion
	}
}
