/*
 * Runs the storage vault button. It listens for vault size and content messages, shows itself only
 * while the size is above zero, and rewrites its "content / size" text on each message. A tap with
 * content empties the vault and credits that content as blips, and only then starts the base press
 * animation.
 */
using ScottGarland;
using SollaVik;
using SollaVik.UI.Buttons;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Managers;
using TMPro;
using UnityEngine;

namespace Obvaria.BlipBlop.UI.Buttons
{
    /// <summary>
    /// Shown once the vault has a size, with its content and size as text. A tap on a vault with
    /// content gives its blops to the player.
    /// </summary>
    public class StorageVaultButton : BasicButton
    {
        [SerializeField] private TextMeshProUGUI _txtContent;

        public override void Initialise()
        {
            // Awake calls this through the base class, so without the guard a later call would
            // register both listeners a second time.
            if (_isInitialised)
                return;

            base.Initialise();

            Messenger.AddListener<NStorageStorageVaultSizeChanged>(OnStorageVaultSizeChanged);
            Messenger.AddListener<NStorageStorageVaultContentChanged>(OnStorageVaultContentChanged);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        protected override void OnClickHandler()
        {
            // The amount is read once, so all three save calls below get the same value.
            BigInteger content = SaveManager.saveData.storageVaultNumBlops;
            if (content > 0)
            {
                SaveManager.saveData.StorageVaultTriggerEmpty();
                SaveManager.saveData.BlipsUpdated(content);
                SaveManager.saveData.StorageVaultEmptyComplete(content);
            }

            base.OnClickHandler();
        }

        private void UpdateText()
        {
            _txtContent.text = SaveManager.saveData.storageVaultNumBlops.ToDisplayString() + " / " + SaveManager.saveData.storageVaultSize.ToDisplayString();
        }

        private void OnStorageVaultSizeChanged(NStorageStorageVaultSizeChanged msg)
        {
            // For example, a size of 0 hides the button and a size of 50 shows it.
            gameObject.SetActive(msg.size > 0);
            UpdateText();
        }

        private void OnStorageVaultContentChanged(NStorageStorageVaultContentChanged msg)
        {
            UpdateText();
        }
    }
}
