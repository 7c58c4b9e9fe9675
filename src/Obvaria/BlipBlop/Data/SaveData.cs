/*
 * Holds the player's persistent game state as a Unity-serializable object and announces changes
 * through Messenger. Large counters are BigInteger at runtime but are stored as decimal strings.
 * LoadValues must run after deserialization to parse them, and SaveValues must run before
 * serialization to write them back with a save time in seconds since 1970. Most setters fill a
 * shared static notification object and dispatch it. On load, the time since the last save is
 * credited to the storage vault. Emptying the vault turns either capacity-based ticks or elapsed
 * seconds into a click count.
 */
using System;
using SollaVik;
using SollaVik.Utils;
using Obvaria.BlipBlop.Managers;
using ScottGarland;
using UnityEngine;

namespace Obvaria.BlipBlop.Data
{
    [System.Serializable]
    public class SaveData
    {
        /// <summary>
        /// Reference point for every timestamp in this class; each timestamp is whole seconds since
        /// it, cast to int.
        /// </summary>
        public static DateTime EPOCH_START = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// One notification instance per kind of change, shared by every SaveData instance and
        /// refilled before each dispatch, so a listener that keeps the object sees its fields
        /// change on the next update.
        /// </summary>
        static NNumLifetimeBlopsChanged _numLifetimeBlopsChange = new NNumLifetimeBlopsChanged();
        static NNumTotalBlopsChanged _numTotalBlopsChange = new NNumTotalBlopsChanged();
        static NNumBlopsChanged _numBlopsChange = new NNumBlopsChanged();
        static NNumStorageBlopsChanged _numStorageBlopsChange = new NNumStorageBlopsChanged();
        static NBlipMultiplierChanged _multiplierChange = new NBlipMultiplierChanged();
        static NAutoBlipSpeedChanged _autoBlipSpeedChange = new NAutoBlipSpeedChanged();

        static NStorageStorageVaultSizeChanged _storageSizeChange = new NStorageStorageVaultSizeChanged();
        static NStorageStorageVaultContentChanged _storageContentChange =
            new NStorageStorageVaultContentChanged();

        static NBlipTriggered _blipTriggered = new NBlipTriggered();
        static NStorageVaultEmptied _storageEmptied = new NStorageVaultEmptied();

        static NLevelChanged _levelChanged = new NLevelChanged();
        static NPrestigeRankChanged _prestigeRankChanged = new NPrestigeRankChanged();

        [SerializeField]
        private bool _hasPressedNewGame;

        public bool hasPressedNewGame
        {
            get
            {
                return _hasPressedNewGame;
            }
            set
            {
                _hasPressedNewGame = true;
            }
        }

        // Currency
        [SerializeField]
        private string _numLifetimeBlopsSerialized = "0";

        /// <summary>
        /// Runtime value, only valid after LoadValues has parsed the string field above; SaveValues
        /// writes it back.
        /// </summary>
        private BigInteger _numLifetimeBlops;

        /// <summary>
        /// Starts at -1 so the first assignment of any non-negative count dispatches, including the
        /// one made by LoadedDataTriggered.
        /// </summary>
        private BigInteger _prevNumLifetimeBlops = -1;

        public BigInteger numLifetimeBlops
        {
            get { return _numLifetimeBlops; }
            // Assigning the same value twice in a row dispatches only once; setting 5 and then 5
            // again sends a single message.
            set
            {
                _numLifetimeBlops = value;

                // Only dispatch the lifetime update in the UI so that it only updates when a blop has been generated.
                // We do not use numBlops because this value can decrease as the player purchases upgrades.
                if (_prevNumLifetimeBlops != _numLifetimeBlops)
                {
                    _numLifetimeBlopsChange.numBlops = _numLifetimeBlops;
                    Messenger.Dispatch(_numLifetimeBlopsChange);
                }
                _prevNumLifetimeBlops = _numLifetimeBlops;
            }
        }

        // Prestige
        [SerializeField]
        private string _numTotalBlopsSerialized = "0";

        private BigInteger _numTotalBlops;

        /// <summary>
        /// Has its own -1 sentinel and notification, separate from the lifetime counter, although
        /// BlipsUpdated raises both by the same amount.
        /// </summary>
        private BigInteger _prevNumTotalBlops = -1;

        public BigInteger numTotalBlops
        {
            get { return _numTotalBlops; }
            set
            {
                _numTotalBlops = value;

                // Only dispatch the lifetime update in the UI so that it only updates when a blop has been generated.
                // We do not use numBlops because this value can decrease as the player purchases upgrades.
                if (_prevNumTotalBlops != _numTotalBlops)
                {
                    _numTotalBlopsChange.numBlops = _numTotalBlops;
                    Messenger.Dispatch(_numTotalBlopsChange);
                }
                _prevNumTotalBlops = _numTotalBlops;
            }
        }

        [SerializeField]
        private string _numBlopsSerialized = "0";

        private BigInteger _numBlops;

        // Currency
        public BigInteger numBlops
        {
            get
            {
                return _numBlops;
            }
            // Dispatches on every assignment, even when nothing changed, and reports the signed
            // difference: going from 10 to 7 sends change -3 with numBlops 7.
            set
            {
                _numBlopsChange.change = value - _numBlops;
                _numBlops = value;
                _numBlopsChange.numBlops = _numBlops;
                Messenger.Dispatch(_numBlopsChange);
            }
        }


        [SerializeField]
        private bool _multiplierIsFirstBought;

        public bool multiplierIsFirstBought
        {
            get
            {
                return _multiplierIsFirstBought;
            }
            set
            {
                _multiplierIsFirstBought = value;
            }
        }

        /// <summary>
        /// Defaults to "1", so a save that never stored a multiplier loads a multiplier of 1.
        /// </summary>
        [SerializeField]
        private string _multiplierSerialized = "1";
        private BigInteger _multiplier;

        public BigInteger multiplier
        {
            get
            {
                return _multiplier;
            }
            set
            {
                _multiplier = value;
                _multiplierChange.multiplier = _multiplier;
                Messenger.Dispatch(_multiplierChange);
            }
        }

        /// <summary>
        /// Index of the last multiplier level bought; BlipMultiplierUpgradeSettings offers the
        /// level at this index + 1.
        /// </summary>
        [SerializeField]
        private ulong _multiplierIndex;

        public ulong multiplierIndex
        {
            get
            {
                return _multiplierIndex;
            }
            set
            {
                _multiplierIndex = value;
            }
        }

        [SerializeField]
        private bool _autoBlipClicksPerSecondIsFirstBought;

        /// <summary>
        /// Stored directly as a float, so unlike the BigInteger values it needs no parsing in
        /// LoadValues.
        /// </summary>
        [SerializeField]
        private float _autoBlipClicksPerSecond;

        /// <summary>
        /// Index of the last auto-blip speed level bought; AutoBlipSpeedUpgradeSettings offers the
        /// level at this index + 1.
        /// </summary>
        [SerializeField]
        private ulong _autoBlipClicksPerSecondIndex;

        public bool autoBlipClicksPerSecondIsFirstBought
        {
            get
            {
                return _autoBlipClicksPerSecondIsFirstBought;
            }
            set
            {
                _autoBlipClicksPerSecondIsFirstBought = value;
            }
        }

        public float autoBlipClicksPerSecond
        {
            get
            {
                return _autoBlipClicksPerSecond;
            }
            set
            {
                _autoBlipClicksPerSecond = value;
                _autoBlipSpeedChange.clicksPerSecond = _autoBlipClicksPerSecond;
                Messenger.Dispatch(_autoBlipSpeedChange);
            }
        }

        public ulong autoBlipClicksPerSecondIndex
        {
            get
            {
                return _autoBlipClicksPerSecondIndex;
            }
            set
            {
                _autoBlipClicksPerSecondIndex = value;
            }
        }

        /// <summary>
        /// Starts at 1; LevelSettings returns no current level data while this is below its
        /// startLevel.
        /// </summary>
        [SerializeField]
        private int _levelRank = 1;

        // Level
        public int levelRank
        {
            get
            {
                return _levelRank;
            }
            set
            {
                _levelRank = value;
                _levelChanged.level = _levelRank;
                Messenger.Dispatch(_levelChanged);
            }
        }

        [SerializeField]
        private int _prestigeRank;

        // Prestige
        public int prestigeRank
        {
            get
            {
                return _prestigeRank;
            }
            set
            {
                _prestigeRank = value;
                _prestigeRankChanged.prestige = _prestigeRank;
                Messenger.Dispatch(_prestigeRankChanged);
            }
        }

        [SerializeField]
        private bool _storageVaultSizeIsFirstBought;

        /// <summary>
        /// Defaults to "0", so until a size is set, StorageVaultUpdated caps the vault content at
        /// 0.
        /// </summary>
        [SerializeField]
        private string _storageVaultSizeSerialized = "0";
        private BigInteger _storageVaultSize;

        [SerializeField]
        private ulong _storageVaultSizeIndex;

        public bool storageVaultSizeIsFirstBought
        {
            get
            {
                return _storageVaultSizeIsFirstBought;
            }
            set
            {
                _storageVaultSizeIsFirstBought = value;
            }
        }

        public BigInteger storageVaultSize
        {
            get
            {
                return _storageVaultSize;
            }
            set
            {
                _storageVaultSize = value;
                _storageSizeChange.size = _storageVaultSize;
                Messenger.Dispatch(_storageSizeChange);
            }
        }

        public ulong storageVaultSizeIndex
        {
            get
            {
                return _storageVaultSizeIndex;
            }
            set
            {
                _storageVaultSizeIndex = value;
            }
        }


        [SerializeField]
        private string _storageVaultNumBlopsSerialized = "0";
        private BigInteger _storageVaultNumBlops;

        public BigInteger storageVaultNumBlops
        {
            get
            {
                return _storageVaultNumBlops;
            }
            set
            {
                _storageVaultNumBlops = value;
                _storageContentChange.numBlops = _storageVaultNumBlops;
                Messenger.Dispatch(_storageContentChange);
            }
        }

        /// <summary>
        /// Seconds since EPOCH_START when the vault was last emptied; StorageVaultEmptyComplete
        /// measures elapsed time from it.
        /// </summary>
        [SerializeField]
        public int _storageVaultTimestamp;
        public int storageVaultTimestamp => _storageVaultTimestamp;

        /// <summary>
        /// Written by SaveValues; 0 means the data was never saved, and LoadValues then credits no
        /// offline time.
        /// </summary>
        [SerializeField]
        private int _saveTimestamp;



        public void BlipButtonTriggered()
        {
            Messenger.Dispatch(_blipTriggered);
        }

        /// <summary>
        /// Adds the same amount to the lifetime, total and spendable counts through their setters,
        /// so each dispatches its own notification in that order.
        /// </summary>
        public void BlipsUpdated(BigInteger numBlips)
        {
            numLifetimeBlops = _numLifetimeBlops + numBlips;
            numTotalBlops = _numTotalBlops + numBlips;

            numBlops = _numBlops + numBlips;
        }

        /// <summary>
        /// Records the emptying time before clearing the content; StorageVaultEmptyComplete later
        /// measures from this timestamp. The content setter dispatches the change to 0.
        /// </summary>
        public void StorageVaultTriggerEmpty()
        {
            double now = (DateTime.Now - EPOCH_START).TotalSeconds;
            _storageVaultTimestamp = (int)now;

            storageVaultNumBlops = 0;
        }

        /// <summary>
        /// Works out how many auto clicks the emptied vault stands for and dispatches that count.
        /// When numBlops equals the vault size (a full vault), ticks come from capacity and rate.
        /// Otherwise they are the seconds since StorageVaultTriggerEmpty.
        /// </summary>
        public void StorageVaultEmptyComplete(BigInteger numBlops)
        {
            int numTicks = 0;
            if (numBlops == storageVaultSize)
            {
                BigInteger num = storageVaultSize;
                int precisionTenFold = NumberUtils.GetPrecisionTenfold(_autoBlipClicksPerSecond);
                if (storageVaultSize <= int.MaxValue)
                {
                    // Sizes that fit in an int go through its decimal string: size 90 at 0.5
                    // clicks per second gives floor(90 / 0.5) = 180 ticks.
                    int num2 = int.Parse(storageVaultSize.ToString());
                    numTicks = Mathf.FloorToInt((float)num2 / _autoBlipClicksPerSecond);
                }
                else
                {
                    // The rate is scaled by precisionTenFold and rounded to an integer so the
                    // BigInteger division keeps its fractional digits.
                    BigInteger bigInteger = new BigInteger(Mathf.RoundToInt(_autoBlipClicksPerSecond * precisionTenFold));
                    // The size divided by one tick's worth of blops, in one division, so a tick
                    // below one blop or a rate of zero (no ticks) needs no loop; a count past the
                    // int range stays at its limit.
                    BigInteger ticks = num * bigInteger / (precisionTenFold * _multiplier);
                    numTicks = ticks > int.MaxValue ? int.MaxValue : int.Parse(ticks.ToString());
                }
            }
            else
            {
                int nowTimestamp = (int)(DateTime.Now - EPOCH_START).TotalSeconds;
                int diff = nowTimestamp - _storageVaultTimestamp;
                // Ticks are the seconds since the vault was emptied; the rate turns them into
                // clicks below.
                numTicks = diff;
            }

            Debug.Log($"[StorageVaultEmptyComplete] ==> numBlops = {numBlops}, {numTicks}");

            // Ticks times the rate, floored; for example, 180 ticks at 0.5 clicks per second gives
            // 90 clicks.
            _storageEmptied.numClicks = Mathf.FloorToInt((float)numTicks * _autoBlipClicksPerSecond);
            Messenger.Dispatch(_storageEmptied);
        }

        /// <summary>
        /// Adds blops to the vault but never past its size: content 90, size 100 and 25 more leaves
        /// 100.
        /// </summary>
        public void StorageVaultUpdated(BigInteger numBlips)
        {
            BigInteger newStorageVaultContentSize = _storageVaultNumBlops + numBlips;
            if (newStorageVaultContentSize > storageVaultSize)
            {
                newStorageVaultContentSize = storageVaultSize;
            }
            storageVaultNumBlops = newStorageVaultContentSize;
        }

        /// <summary>
        /// Parses the stored strings into runtime BigIntegers, credits offline time to the vault
        /// and saves, then optionally re-dispatches every value.
        /// </summary>
        public void LoadValues(bool isTriggeringValuesUpdate = false, bool isEditorRun = false)
        {
            _numLifetimeBlops = new BigInteger(_numLifetimeBlopsSerialized);
            _numTotalBlops = new BigInteger(_numTotalBlopsSerialized);
            _numBlops = new BigInteger(_numBlopsSerialized);
            _multiplier = new BigInteger(_multiplierSerialized);
            _storageVaultSize = new BigInteger(_storageVaultSizeSerialized);
            _storageVaultNumBlops = new BigInteger(_storageVaultNumBlopsSerialized);

            // Skipped in editor runs and for data that was never saved (timestamp 0).
            if (!isEditorRun && _saveTimestamp > 0)
            {
                int nowTimestamp = (int)(DateTime.Now - EPOCH_START).TotalSeconds;
                int diff = nowTimestamp - _saveTimestamp;
                float clickTime = (1f / SaveManager.saveData.autoBlipClicksPerSecond);
                // Seconds away divided by the click interval, floored, times the multiplier: 30 s
                // at 0.5 clicks per second is 30 / 2 = 15 clicks, and a multiplier of 2 gives 30
                // blops. A rate of 0 makes clickTime infinite and credits nothing. A negative time
                // difference gives a negative count, which the check below skips.
                BigInteger numTicks = ((BigInteger)Mathf.FloorToInt(diff / clickTime) * _multiplier);
                if (numTicks > 0)
                {
                    SaveManager.saveData.StorageVaultUpdated(numTicks);
                }

                // Update Time stamp
                SaveManager.Save();
            }

            if (isTriggeringValuesUpdate)
            {
                LoadedDataTriggered();
            }
        }

        /// <summary>
        /// Copies the runtime BigIntegers into their string fields and stamps the save time; the
        /// stored strings keep their old values unless this runs before serialization.
        /// </summary>
        public void SaveValues()
        {
            _numLifetimeBlopsSerialized = _numLifetimeBlops.ToString();
            _numTotalBlopsSerialized = _numTotalBlops.ToString();
            _numBlopsSerialized = _numBlops.ToString();
            _multiplierSerialized = _multiplier.ToString();
            _storageVaultSizeSerialized = _storageVaultSize.ToString();
            _storageVaultNumBlopsSerialized = _storageVaultNumBlops.ToString();
            _saveTimestamp = (int)(DateTime.Now - EPOCH_START).TotalSeconds;
        }

        /// <summary>
        /// Assigns each value to itself through its setter only to dispatch its notification.
        /// numBlops reports a change of 0. The lifetime and total counters dispatch only if they
        /// differ from the last value they saw, which holds on the first call because of the -1
        /// sentinels.
        /// </summary>
        public void LoadedDataTriggered()
        {
            numLifetimeBlops = _numLifetimeBlops;
            numTotalBlops = _numTotalBlops;
            numBlops = _numBlops;
            multiplier = _multiplier;
            storageVaultSize = _storageVaultSize;
            storageVaultNumBlops = _storageVaultNumBlops;
            autoBlipClicksPerSecond = _autoBlipClicksPerSecond;
            levelRank = _levelRank;
            prestigeRank = _prestigeRank;
        }
    }
}
