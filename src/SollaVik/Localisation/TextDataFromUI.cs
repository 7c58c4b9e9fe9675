using SollaVik;

using Sirenix.OdinInspector;

using System;
using System.Collections.Generic;

using Text = UnityEngine.UI.Text;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;

namespace SollaVik.Localisation
{
    /// <summary>
    /// This component will be able to be put on any UI element with a text field and it will try
    /// to populate it with a proper translation from the current language.
    /// </summary>
    public class TextDataFromUI : MonoBehaviour
    {
        /// <summary>
        /// Protected reference to the 'Text' component this translations component is attached
        /// to, used to change the 'Text' of the component when the main language file is loaded.
        /// </summary>
        protected Text _textfield;
        /// <summary>
        /// Only one text component is filled, checked in the order Text, TextMeshPro,
        /// TextMeshProUGUI.
        /// </summary>
        protected TextMeshPro _textfieldPro;
        protected TextMeshProUGUI _textfieldProUGUI;

        /// <summary>
        /// The ID of the text in the CSV document
        /// </summary>
        [Tooltip("An array of names for JSON nodes to specify where the text being populated live in the JSON file.")]
        public List<string> jsonNodeIds;

        /// <summary>
        /// If this is true, the script will randomise an JSON array of entries for the given JSON node
        /// </summary>
        [Tooltip("If set to true, the script will randomise an JSON array of entries for the given JSON node.")]
        public bool isRandomising;

        /// <summary>
        /// When the text is updated and trying to find the textfield, we'll invoke this to
        /// allow custom resizing to happen on the element
        /// </summary>
        public Action<int> OnTextUpdate = _nullAction;
        
        /// <summary>
        /// In awake, initialising the component and fetching the text component.
        /// If the localisation system hasn't loaded by then, will try to load it with
        /// default system language.
        /// </summary>
        protected virtual void Awake()
        {
            _textfield = this.GetComponent<Text>();
            _textfieldPro = this.GetComponent<TMPro.TextMeshPro>();
            _textfieldProUGUI = this.GetComponent<TMPro.TextMeshProUGUI>();

            // Subscribed in Awake. When loading ends, the change message drives the first
            // Populate.
            Messenger.AddListener<LocalisationMessages.NLocalisationChange>(OnLocalisationChange);

            if (LocalisationManager.hasLoaded)
            {
                Populate();
            }
            else
            {
                // Initialise sends the change message on success, and that repopulates this field
                // through the listener.
                LocalisationManager.Initialise("en-US");
            }
        }

        /// <summary>
        /// Public method to repopulate the text field with the current translation.
        /// </summary>
        public void TriggerPopulate()
        {
            Populate();
        }

        /// <summary>
        /// Populates the children with translations.
        /// </summary>
		[Button]
        protected virtual void Populate()
        {
            // Check to see if we find the text that should be populated
            string textToPopulate = LocalisationManager.GetTextDataFromUI(jsonNodeIds, isRandomising);
			// GetTextData returns an empty string for missing nodes, so this branch runs only if
			// it returns null.
			if(textToPopulate == null) {
                string varName = String.Join("/", jsonNodeIds.ToArray());
                if (_textfield != null)
                {
                    Debug.LogError("Trying to populate a textfield with value that doesn't exist: '" + varName + "' " + _textfield, _textfield);
                }
                else if (_textfieldPro != null)
                {
                    Debug.LogError("Trying to populate a textfield with value that doesn't exist: '" + varName + "' " + _textfieldPro, _textfieldPro);
                }
                else if (_textfieldProUGUI != null)
                {
                    Debug.LogError("Trying to populate a textfield with value that doesn't exist: '" + varName + "' " + _textfieldProUGUI, _textfieldProUGUI);
                }                    

                return;
            }

			textToPopulate = LocalisationManager.FixLocalizationFormatting(textToPopulate);
            if (_textfield != null)
            {
                _textfield.text = textToPopulate;
                // Rebuilds the layout before reading sizeDelta, so OnTextUpdate gets the width
                // that fits the new text, rounded to whole units.
                LayoutRebuilder.ForceRebuildLayoutImmediate(_textfield.rectTransform);
                OnTextUpdate(Mathf.RoundToInt(_textfield.rectTransform.sizeDelta.x));
            }
            else if (_textfieldPro != null)
            {
                _textfieldPro.text = textToPopulate;
                LayoutRebuilder.ForceRebuildLayoutImmediate(_textfieldPro.rectTransform);
                OnTextUpdate(Mathf.RoundToInt(_textfieldPro.rectTransform.sizeDelta.x));
            }
            else if (_textfieldProUGUI != null)
            {
                _textfieldProUGUI.text = textToPopulate;
                LayoutRebuilder.ForceRebuildLayoutImmediate(_textfieldProUGUI.rectTransform);
                OnTextUpdate(Mathf.RoundToInt(_textfieldProUGUI.rectTransform.sizeDelta.x));
            }
        }

        /// <summary>
        /// When the localisation system triggers on the language being changed, the ID to fetch
        /// the proper translation with will also change. We will have to repopulate the text
        /// with proper values.
        /// </summary>
        /// <param name="msg">The message sent from the localisation system, this time it is only the change-language message.</param>
        private void OnLocalisationChange(LocalisationMessages.NLocalisationChange msg)
        {
            Populate();
        }

        /// <summary>
        /// A no-op default, so OnTextUpdate can be called without a null check.
        /// </summary>
        private static Action<int> _nullAction = (int width) => { };
    }
}
