using DG.Tweening;
using ScottGarland;
using SollaVik;
using SollaVik.Audio;
using SollaVik.UI.Buttons;
using Obvaria.BlipBlop.BlipParticles;
using Obvaria.BlipBlop.Data.ScriptableObjects;
using Obvaria.BlipBlop.Managers;
using Obvaria.BlipBlop.UI.Panels;
using UnityEngine;
using static SollaVik.Audio.AudioMessages;

namespace Obvaria.BlipBlop.UI.Buttons
{
    /// <summary>
    /// The main button: each tap sends one blip along the path, and the blip's blops are added
    /// when it lands. Tapping fast for whole seconds raises the frenzy level.
    /// </summary>
    public class BlipButton : BasicButton
    {
        [SerializeField] private BlipPathGenerator _pathGenerator;
        [SerializeField] private LevelPrestigeInfoPanel _levelPrestigeInfoPanel;
        [SerializeField] private BonusTextController _bonusTextController;

        private const int MAX_FRENZY_LEVEL = 2;
        private const float FRENZY_BONUS = 0.35f;

        public int frenzyLevelCounter;

        /// <summary>
        /// Set by BlipPanel when it shows; the loaded values announced before that are ignored.
        /// </summary>
        public bool gameStarted;

        private int _numTaps;
        private int _second;

        private static CPlayAudio _audioSFXMsg = new CPlayAudio { channel = MixerChannels.SFX };
        private static CStopAudio _audioStop = new CStopAudio();

        public void Show()
        {
            SetEnabled(true);
            _animTarget.DOKill();
            _animTarget.DOScale(_orgTargetScale, 0.2f);
        }

        public void Hide()
        {
            SetEnabled(false);
            _animTarget.DOKill();
            _animTarget.DOScale(0f, 0.2f).OnComplete(() => gameObject.SetActive(false));
        }

        protected override void OnClickHandler()
        {
            SaveManager.saveData.BlipButtonTriggered();
            BigInteger gain = GetGain();
            _pathGenerator.TriggerParticle(0f, () => SaveManager.saveData.BlipsUpdated(gain));
            _numTaps++;
            base.OnClickHandler();
        }

        /// <summary>
        /// The multiplier raised by the bonuses that hold now, each a fraction of it, counted in
        /// thousandths and rounded to whole blops: multiplier 10 with a 0.35 bonus gives 14.
        /// </summary>
        private BigInteger GetGain()
        {
            float bonus = _levelPrestigeInfoPanel.currentBonusLevel + frenzyLevelCounter * FRENZY_BONUS;
            if (_bonusTextController.bonusTimerActive)
                bonus += _bonusTextController.bonusPercent;

            return (SaveManager.saveData.multiplier * (1000 + Mathf.RoundToInt(bonus * 1000)) + 500) / 1000;
        }

        /// <summary>
        /// At each new whole second of Time.time, the taps of the second before decide the frenzy
        /// level: at least baseClickRateFast raises it by one, fewer than baseClickRateNormal
        /// drops it to 0.
        /// </summary>
        private void Update()
        {
            int second = Mathf.FloorToInt(Time.time);
            if (second == _second)
                return;

            _second = second;
            int numTaps = _numTaps;
            _numTaps = 0;

            if (numTaps >= SystemSettings.instance.baseClickRateFast && frenzyLevelCounter < MAX_FRENZY_LEVEL)
                SetFrenzyLevel(frenzyLevelCounter + 1);
            else if (numTaps < SystemSettings.instance.baseClickRateNormal && frenzyLevelCounter > 0)
                SetFrenzyLevel(0);
        }

        private void SetFrenzyLevel(int level)
        {
            if (frenzyLevelCounter > 0)
            {
                _audioStop.path = "SFX/BlipFrenzy/BlipFrenzyLoop_0" + frenzyLevelCounter;
                Messenger.Dispatch(_audioStop);
            }

            if (level > 0)
            {
                _audioSFXMsg.path = "SFX/BlipFrenzy/BlipFrenzyTransition_0" + level;
                _audioSFXMsg.isLooping = false;
                Messenger.Dispatch(_audioSFXMsg);
                _audioSFXMsg.path = "SFX/BlipFrenzy/BlipFrenzyLoop_0" + level;
                _audioSFXMsg.isLooping = true;
                Messenger.Dispatch(_audioSFXMsg);
            }

            frenzyLevelCounter = level;
            // The frenzy bonus text shows the new level.
            _bonusTextController.UpdateText();
        }
    }
}
