/*
 * Keeps a UI object hidden until Show activates it and plays an optional show timeline, while Hide
 * plays an optional hide timeline.
 */
using UnityEngine;
using UnityEngine.Playables;

namespace Obvaria.BlipBlop.UI
{
    public class WorldUI : MonoBehaviour
    {
        [SerializeField] private PlayableDirector _timelineShow;
        [SerializeField] private PlayableDirector _timelineHide;

        private void Awake()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);

            if (_timelineShow != null)
            {
                _timelineShow.Play();
            }
        }

        public void Hide()
        {
            // Hide never deactivates the object itself; only the timeline plays.
            if (_timelineHide != null)
            {
                _timelineHide.Play();
            }
        }

        /// <summary>
        /// Halts both timelines without changing whether the object is active.
        /// </summary>
        public void Stop()
        {
            if (_timelineShow != null)
            {
                _timelineShow.Stop();
            }

            if (_timelineHide != null)
            {
                _timelineHide.Stop();
            }
        }
    }
}
