using System;
using UnityEngine;
using UnityEngine.Playables;
using SollaVik.UI.Buttons;

namespace Obvaria.BlipBlop.UI.Controls
{
    /// <summary>
    /// A button whose tap is raised at once through OnClickDirect and plays its timeline.
    /// </summary>
    public class TimelineBasicButton : BasicButton
    {
        public event Action<TimelineBasicButton> OnClickDirect;

        [SerializeField]
        protected PlayableDirector _timeline;

        protected override void OnClickHandler()
        {
            if (OnClickDirect != null)
            {
                OnClickDirect(this);
            }

            if (_timeline != null)
            {
                _timeline.Play();
            }

            base.OnClickHandler();
        }
    }
}
