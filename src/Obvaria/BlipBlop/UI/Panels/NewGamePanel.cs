/*
 * Runs the new-game splash panel. Initialise hooks up the button's click handler and disables the
 * button. If the panel is meant to show at start, it is reset to hidden and then shown over one
 * second. Showing plays a splash sound and looping menu music, and the intro animation's
 * completion callback enables the button and starts the idle timeline. A click swaps the music and
 * stops the idle timeline. Completion of the tap animation records the press in save data and
 * hides the panel, which shows BlipPanel.
 */
using DG.Tweening;
using SollaVik;
using SollaVik.Audio;
using static SollaVik.Audio.AudioMessages;
using SollaVik.UI;
using Obvaria.BlipBlop.Managers;
using Obvaria.BlipBlop.UI.Controls;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Obvaria.BlipBlop.UI.Panels
{
    public class NewGamePanel : BlipBasePanel
    {
        #region Fields

        [SerializeField] private TimelineBasicButton _btnNewGame;
        
        [SerializeField] private PlayableDirector _newGameButtonIdle;
        
        /// <summary>
        /// These static messages are shared by every instance and reused, so each dispatch sets
        /// path, and isLooping where needed, just before sending.
        /// </summary>
        private static CPlayAudio _audioMsg = new CPlayAudio { channel = MixerChannels.UI };
        private static CPlayAudio _audioMusicMsg = new CPlayAudio { channel = MixerChannels.Music };
        private static CPlayAudio _audioSFXMsg = new CPlayAudio { channel = MixerChannels.SFX };
        private static CStopAudio _audioMusicStopMsg = new CStopAudio();
        
        #endregion Fields

        #region Public Methods

        public override void Initialise()
        {
            // Later calls do nothing, so the click handler is never subscribed twice.
            if (_isInitialised)
                return;
            
            base.Initialise();

            _btnNewGame.OnClickDirect += OnClickNewGame;
            _btnNewGame.SetEnabled(false);

            if (isShowingAtStart)
            {
                // Marks the panel as not showing and hides its canvas, so the Show below starts
                // from a hidden state.
                OverrideIsShowing(false);

                if (isUsingDefaultCanvasAnimation)
                    _canvasGrp.alpha = 0.0f;

                _canvas.enabled = false;
                
                Show(1.0f);
            }
        }
        
        public void OnNewGameIntroAnimationComplete()
        {
            // If the panel was hidden before the intro finished, the button stays disabled and the
            // idle timeline is not started.
            if (isShowing)
            {
                OnShowComplete();
                _newGameButtonIdle.Play();
            }
        }

        public void OnNewGameTapAnimationComplete()
        {
            SaveManager.saveData.hasPressedNewGame = true;
            Hide(0.0f);
        }
       
        protected override void OnShowStart()
        {
            base.OnShowStart();
            
            _audioSFXMsg.path = "SFX/Splash";
            Messenger.Dispatch(_audioSFXMsg, null);
            
            _audioMusicMsg.path = "SFX/mus_menu";
            // This must be set on every show, because OnClickNewGame leaves isLooping false on the
            // same shared message.
            _audioMusicMsg.isLooping = true;
            Messenger.Dispatch(_audioMusicMsg, null);
        }

        protected override void OnShowComplete()
        {
            base.OnShowComplete();
            
            _btnNewGame.SetEnabled(true);
        }
        
        protected override void OnHideStart()
        {
            base.OnHideStart();
            
            _btnNewGame.SetEnabled(false);
            
            // BlipPanel is shown as soon as this panel starts hiding, with no delay.
            UIController.instance.Show<BlipPanel>(0f);
        }
        
        protected override void OnHideComplete()
        {
            base.OnHideComplete();
        }

        #endregion  Public Methods
        
        #region Private Methods

        private void OnClickNewGame(TimelineBasicButton btn)
        {
            _audioMsg.path = "SFX/New_Game_Pop";
            Messenger.Dispatch(_audioMsg, null);
            
            _audioMusicStopMsg.path = "SFX/mus_menu";
            Messenger.Dispatch(_audioMusicStopMsg, null);
            
            _audioMusicMsg.path = "SFX/StartGame";
            _audioMusicMsg.isLooping = false;
            Messenger.Dispatch(_audioMusicMsg, null);
            
            _newGameButtonIdle.Stop();
        }
        
        #endregion
    }
}
