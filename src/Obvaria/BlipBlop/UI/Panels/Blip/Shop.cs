using ScottGarland;
using SollaVik;
using SollaVik.UI.Buttons;
using Obvaria.BlipBlop.BlipParticles;
using Obvaria.BlipBlop.Data;
using Obvaria.BlipBlop.Data.ScriptableObjects;
using Obvaria.BlipBlop.Managers;
using TMPro;
using UnityEngine;

namespace Obvaria.BlipBlop.UI.Panels.Blip
{
    /// <summary>
    /// Sells the next level of the multiplier, the storage vault and the auto-blip speed. Each
    /// item shows its next value and cost; its button buys it when the player has the blops.
    /// </summary>
    public class Shop : MonoBehaviour
    {
        [SerializeField] private BasicButton _btnMultiplier;
        [SerializeField] private TextMeshProUGUI _txtMultiplierValue;
        [SerializeField] private TextMeshProUGUI _txtMultiplierCost;

        /// <summary>
        /// The vault item is this button's object, with its texts under it.
        /// </summary>
        [SerializeField] private BasicButton _btnStorageVault;
        [SerializeField] private TextMeshProUGUI _txtStorageVaultValue;
        [SerializeField] private TextMeshProUGUI _txtStorageVaultCost;

        [SerializeField] private BasicButton _btnAutoBlipSpeed;
        [SerializeField] private TextMeshProUGUI _txtAutoBlipSpeedValue;
        [SerializeField] private TextMeshProUGUI _txtAutoBlipSpeedCost;

        [SerializeField] private BlipMultiplierUpgradeSettings _multiplierSettings;
        [SerializeField] private StorageVaultUpgradeSettings _storageVaultSettings;
        [SerializeField] private AutoBlipSpeedUpgradeSettings _autoBlipSpeedSettings;
        [SerializeField] private ShopUpgradePathGenerator _shopUpgradePathGenerator;

        private void Awake()
        {
            _btnMultiplier.OnClick += btn => OnClickItem(ShopItemType.Multiplier);
            _btnStorageVault.OnClick += btn => OnClickItem(ShopItemType.VaultStorage);
            _btnAutoBlipSpeed.OnClick += btn => OnClickItem(ShopItemType.AutoBlipSpeed);
            Messenger.AddListener<NNumLifetimeBlopsChanged>(OnNumLifetimeBlopsChanged);
        }

        /// <summary>
        /// Runs after every Awake, so the save is loaded before the prices are read.
        /// </summary>
        private void Start()
        {
            SetupMultiplierShopItem();
            SetupStorageVaultShopItem();
            SetupAutoBlipSpeedShopItem();
        }

        public void SetupMultiplierShopItem()
        {
            BlipMultiplierUpgradeSettings.MultiplierGameData data = _multiplierSettings.GetNextLevelData();
            _txtMultiplierValue.text = data.multiplier.ToDisplayString();
            _txtMultiplierCost.text = data.cost.ToDisplayString();
        }

        public void SetupStorageVaultShopItem()
        {
            StorageVaultUpgradeSettings.StorageGameData data = _storageVaultSettings.GetNextLevelData();
            _txtStorageVaultValue.text = data.size.ToDisplayString();
            _txtStorageVaultCost.text = data.cost.ToDisplayString();
        }

        public void SetupAutoBlipSpeedShopItem()
        {
            AutoBlipSpeedUpgradeSettings.AutoBlipGameData data = _autoBlipSpeedSettings.GetNextLevelData();
            _txtAutoBlipSpeedValue.text = data.clicksPerSecond.ToString("0.##");
            _txtAutoBlipSpeedCost.text = data.cost.ToDisplayString();
        }

        /// <summary>
        /// Takes the cost from the blops and applies the item's next level. The settings return a
        /// shared data object that depends on the save, so its values are stored before anything
        /// reads the settings again, and each value goes in last, after its index.
        /// </summary>
        private void OnClickItem(ShopItemType type)
        {
            SaveData saveData = SaveManager.saveData;
            BigInteger cost = type == ShopItemType.Multiplier ? _multiplierSettings.GetNextLevelData().cost
                : type == ShopItemType.VaultStorage ? _storageVaultSettings.GetNextLevelData().cost
                : _autoBlipSpeedSettings.GetNextLevelData().cost;

            if (saveData.numBlops < cost)
            {
                return;
            }

            saveData.numBlops = saveData.numBlops - cost;

            switch (type)
            {
                case ShopItemType.Multiplier:
                    BlipMultiplierUpgradeSettings.MultiplierGameData multiplierData = _multiplierSettings.GetNextLevelData();
                    saveData.multiplierIndex = multiplierData.index;
                    saveData.multiplierIsFirstBought = true;
                    saveData.multiplier = multiplierData.multiplier;
                    SetupMultiplierShopItem();
                    break;
                case ShopItemType.VaultStorage:
                    StorageVaultUpgradeSettings.StorageGameData storageData = _storageVaultSettings.GetNextLevelData();
                    saveData.storageVaultSizeIndex = storageData.index;
                    saveData.storageVaultSizeIsFirstBought = true;
                    saveData.storageVaultSize = storageData.size;
                    SetupStorageVaultShopItem();
                    break;
                case ShopItemType.AutoBlipSpeed:
                    AutoBlipSpeedUpgradeSettings.AutoBlipGameData autoBlipData = _autoBlipSpeedSettings.GetNextLevelData();
                    saveData.autoBlipClicksPerSecondIndex = autoBlipData.index;
                    saveData.autoBlipClicksPerSecondIsFirstBought = true;
                    saveData.autoBlipClicksPerSecond = autoBlipData.clicksPerSecond;
                    SetupAutoBlipSpeedShopItem();
                    break;
            }

            _shopUpgradePathGenerator.Trigger();
        }

        /// <summary>
        /// The shop shows once the lifetime blops reach the shop unlock, the vault item once they
        /// reach the vault unlock (unlockAutoBlipCost).
        /// </summary>
        private void OnNumLifetimeBlopsChanged(NNumLifetimeBlopsChanged msg)
        {
            gameObject.SetActive(msg.numBlops >= SystemSettings.instance.shopUnlock);
            _btnStorageVault.gameObject.SetActive(msg.numBlops >= _autoBlipSpeedSettings.unlockAutoBlipCost);
        }
    }
}
