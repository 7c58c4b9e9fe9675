/*
 * Declares the Messenger message types for the UI: an initialised signal, panel show and hide
 * start and complete notices that carry their panel, and a button-click notice with an audio event
 * name.
 */
using UnityEngine;
using UnityEngine.UI;

using SollaVik;


namespace SollaVik.UI
{
    public class UIMessages
    {
        public class NUIControllerInitialised : iMessage{}

        public class NShowPanelStart : BasePanelMessage{}
        public class NShowPanelComplete : BasePanelMessage{}

        public class NHidePanelStart : BasePanelMessage{}
        public class NHidePanelComplete : BasePanelMessage{}

        public class NButtonClicked : iMessage
        {
            public string audioEvent;
        }

        public class BasePanelMessage : iMessage
        {
            public BasePanel panel;
        }
    }
}
