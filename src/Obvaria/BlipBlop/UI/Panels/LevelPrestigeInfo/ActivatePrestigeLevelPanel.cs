using System.Collections;
using Obvaria.BlipBlop.UI.Controls;
using UnityEngine;
using UnityEngine.Playables;

namespace Obvaria.BlipBlop.UI.Panels.LevelPrestigeInfo
{
    /// <summary>
    /// The prestige-level widget's button; it plays the widget's open and close timelines.
    /// </summary>
    public class ActivatePrestigeLevelPanel : TimelineBasicButton
    {
        [SerializeField] private PlayableDirector _timelineOpen;
        [SerializeField] private PlayableDirector _timelineClose;

        public void Open(float offset)
        {
            StopAllCoroutines();
            Play(_timelineOpen, _timelineClose, offset);
        }

        public void Close(float offset)
        {
            StopAllCoroutines();
            Play(_timelineClose, _timelineOpen, offset);
        }

        /// <summary>
        /// A negative offset starts that far into the timeline, a positive one waits that long.
        /// The other timeline, and one still waiting, are stopped so the two never drive the
        /// widget at once.
        /// </summary>
        private void Play(PlayableDirector timeline, PlayableDirector other, float offset)
        {
            if (offset > 0)
            {
                StartCoroutine(PlayDelayed(timeline, other, offset));
                return;
            }

            other.Stop();
            timeline.time = -offset;
            timeline.Play();
        }

        private IEnumerator PlayDelayed(PlayableDirector timeline, PlayableDirector other, float delay)
        {
            yield return new WaitForSeconds(delay);
            Play(timeline, other, 0f);
        }
    }
}
