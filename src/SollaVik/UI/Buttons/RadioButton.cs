using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;

using Sirenix.OdinInspector;

namespace SollaVik.UI.Buttons
{
	/// <summary>
	/// A button that belongs to a group.
	/// It will act as a radio button then as it will highlight itself
	/// while de-selecting all other buttons in the group.
	/// It can only be in one group at any given time.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class RadioButton : BasicButton
	{
		public string groupID { get { return _groupID; } }
		public bool isSelected { get { return _isSelected; } }



		[SerializeField] Image _background;
		[SerializeField] string _groupID;
        
		/// Use default animation when the button is selected. uses _background field. The value is ignored
        /// if this is set to false.
		[SerializeField] bool _isUsingDefaultSelectAnimation = true;




		/// Dictionary of RadioButtons that can be accessed later through the GroupID
		static Dictionary<string, List<RadioButton>> _groups = new Dictionary<string, List<RadioButton>>();
		/// States if the button is selected or not
		protected bool _isSelected;
		Vector3 _labelOrgScale;




		public override void Initialise()
		{
			if( _isInitialised )
				return;

			base.Initialise();

			if( string.IsNullOrEmpty( groupID ) == false )
				SetGroupID( groupID );

			// Applied without animation so the starting look is set at once. The flag is flipped
			// first, so SetSelected does not return early and applies the starting state.
			_isSelected = !_isSelected;
			SetSelected( !_isSelected, false );
		}

        /// <summary>
		/// Sets the selected variable
		/// </summary>
		/// <param name="isSelected"></param>
		/// <param name="isAnimating">if set to true isAnimating.</param>
		public virtual void SetSelected( bool isSelected, bool isAnimating = true )
		{
			// Re-selecting an already selected button does nothing, which also stops the group
			// loop from recursing back into this button.
			if( _isSelected == isSelected )
				return;

			_isSelected = isSelected;

			// A selected button cannot be clicked again; the user changes selection by clicking
			// another one.
			button.interactable = !isSelected;


			// Get groups list
			var groups = new List<RadioButton>(); 

			// A button with no registered group gets an empty list, so selecting it affects no
			// other buttons.
			if( _groups.ContainsKey( groupID ) )
				groups = _groups[ groupID ];
			

			// Perform the highlight when the button is selected
			if( _isUsingDefaultSelectAnimation )
			{
				// Killing the running colour tween prevents an earlier fade from overriding the
				// new state.
				_background.DOKill();
				
				if( isAnimating )
					_background.DOColor( isSelected ? Color.gray : Color.white, 0.4f ).SetEase( Ease.InOutQuart );
				else
					_background.color = isSelected ? Color.gray : Color.white;
			}


			// Disable all other buttons in the group
			if( _isSelected )
			{
				var count = groups.Count;

				for( int i = 0; i < count; i++ )
				{
					// Sets the selected state of the objects in group
					var radio = groups[ i ];

					// Each other button is deselected; ones already deselected return early.
					if( radio != this )
						radio.SetSelected( false, isAnimating );
				}
			}
		}



		/// <summary>
		/// Adds the element to the group of its group ID
		/// </summary>
		/// <param name="id">Identifier.</param>
		public void SetGroupID( string id )
		{
			// Leaves its old group first, as a button is in one group at a time.
			if( _groups.ContainsKey( groupID ) )
				_groups[ groupID ].Remove( this );

			_groupID = id;

			if( _groups.ContainsKey( groupID ) )
				_groups[ groupID ].Add( this );

			else
			{
				var list = new List<RadioButton>{ this };
				_groups.Add( groupID, list ); 
			}
		}



		/// <summary>
		/// A destroyed button leaves its group, so the group's other buttons no longer touch it.
		/// </summary>
		void OnDestroy()
		{
			if( _groups.ContainsKey( groupID ) )
				_groups[ groupID ].Remove( this );
		}



		#region Animations
		/// <summary>
		/// Animates the button upon pressing by scaling its base transform.
		/// </summary>
		protected override void OnClickHandler()
		{
			// Clicks on the selected button, which is non-interactable, get no selection or scale
			// animation.
			if( !this.button.interactable )
				return;

			SetSelected( true );
			
			_animTarget.DOKill();
			// Scales to 110% of the original only when _isUsingBaseScale is set, otherwise back to
			// the original scale.
			_animTarget.DOScale( _orgTargetScale * ( _isUsingBaseScale ? 1.1f : 1 ), 0.4f )
				.SetEase( Ease.OutElastic )
				.SetUpdate( _isTimescaleIndependent )
				.OnComplete( OnClickAnimationComplete );

			StartCoroutine( WaitOneFrame() );
		}
		#endregion
	}
}
