using SollaVik;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.UI.Buttons;
using Obvaria.BlipBlop.UI.Panels.LevelPrestigeInfo;
using TMPro;
using UnityEngine;

namespace Obvaria.BlipBlop.UI.Panels
{
    /// <summary>
    /// The main game panel. Its children are the blip button, the prestige-level widget, the bonus
    /// texts, the shop, the auto-blipper and the vault button; it shows the player's blops.
    /// </summary>
    public class BlipPanel : BlipBasePanel
    {
        [SerializeField] private TextMeshProUGUI _txtNumBlops;
        [SerializeField] private BlipButton _blipButton;
        [SerializeField] private ActivatePrestigeLevelPanel _activatePrestigeLevelPanel;
        [SerializeField] private BonusTextController _bonusTextController;

        public override void Initialise()
        {
            if (_isInitialised)
                return;

            base.Initialise();

            Messenger.AddListener<NNumBlopsChanged>(OnNumBlopsChanged);
        }

        /// <summary>
        /// The game starts once the panel has shown, after the loaded values were announced, and
        /// only then can the prestige-level widget be tapped. The bonus texts show the loaded bonuses.
        /// </summary>
        protected override void OnShowComplete()
        {
            base.OnShowComplete();

            _blipButton.gameStarted = true;
            _activatePrestigeLevelPanel.SetEnabled(true);
            _bonusTextController.UpdateText();
        }

        private void OnNumBlopsChanged(NNumBlopsChanged msg)
        {
            _txtNumBlops.text = msg.numBlops.ToDisplayString();
        }
    }
}
