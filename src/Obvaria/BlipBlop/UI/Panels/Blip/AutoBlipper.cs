using SollaVik;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Managers;
using UnityEngine;

namespace Obvaria.BlipBlop.UI.Panels.Blip
{
    /// <summary>
    /// Shown while auto-blip is bought; every 1 / clicks-per-second seconds it drops multiplier
    /// blops into the storage vault.
    /// </summary>
    public class AutoBlipper : MonoBehaviour
    {
        private float _timer;

        private void Awake()
        {
            Messenger.AddListener<NAutoBlipSpeedChanged>(OnAutoBlipSpeedChanged);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs only while shown. At a rate of 0 the interval is infinite and nothing drops.
        /// </summary>
        private void Update()
        {
            _timer += Time.deltaTime;
            float interval = 1f / SaveManager.saveData.autoBlipClicksPerSecond;
            while (_timer >= interval)
            {
                _timer -= interval;
                SaveManager.saveData.StorageVaultUpdated(SaveManager.saveData.multiplier);
            }
        }

        private void OnAutoBlipSpeedChanged(NAutoBlipSpeedChanged msg)
        {
            gameObject.SetActive(msg.clicksPerSecond > 0);
        }
    }
}
