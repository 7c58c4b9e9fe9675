/*
 * Generic singleton base for a UI root that finds its BasePanel children, initialises them, and
 * tracks which panel is current. Show, Hide and lookups find panels by comparing type names and
 * call into the panel. The NShowPanelStart and NHidePanelStart handlers keep four pieces of state
 * in step: the current panel, a stack of open non-persistent panels, a history that GoBack walks,
 * and a list of open persistent panels. Initialise must run before any lookup, because it builds
 * the panel list, and the initialised message goes out 0.1 seconds later.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using SollaVik;

namespace SollaVik.UI 
{
    public abstract class UIController<M> : MonoSingleton<M> where M : UIController<M>
    {
        /// <summary>
        /// Static, so it is shared by every instance of the same closed controller type;
        /// IndexPanels replaces it.
        /// </summary>
        protected static List<BasePanel> _panels;
        /// <summary>
        /// Tracks the top of _panelStack; it is null once every non-persistent panel has been
        /// hidden.
        /// </summary>
        protected BasePanel _currentPanel;

        private RectTransform _rt;

        /// <summary>
        /// Order in which non-persistent panels were shown, with no entry equal to its neighbour;
        /// hides leave it untouched, and only GoBack removes entries.
        /// </summary>
        protected List<BasePanel> _panelHistory = new List<BasePanel>();
        /// <summary>
        /// Open non-persistent panels, each held once, with the most recently shown last.
        /// </summary>
        protected List<BasePanel> _panelStack = new List<BasePanel>();
        /// <summary>
        /// Open persistent panels, each held once; these never become current or enter the history.
        /// </summary>
        protected List<BasePanel> _persistentPanels = new List<BasePanel>();

        [SerializeField]
        protected bool _isDontDestroyOnLoad = true;

        /// <summary>
        /// One message instance reused for each dispatch.
        /// </summary>
        private static UIMessages.NUIControllerInitialised _msgInit = new UIMessages.NUIControllerInitialised();

        /////////////////////////////////////////////////////////////////////////////////////////
        #region ACCESSORS
        public BasePanel currentPanel { get{ return _currentPanel; } }
        public RectTransform rectTransform 
        {
            get
            {
                if (_rt == null)
                {
                    _rt = GetComponent<RectTransform>();
                }

                return _rt;
            }
        }

        #endregion // ACCESSORS
        /////////////////////////////////////////////////////////////////////////////////////////
        #region PUBLIC_METHODS

        public override void Initialise()
        {
            if (_isDontDestroyOnLoad)
            {
                base.Initialise();
            }

            // Panels are indexed and initialised before the listeners are added, so a show or hide
            // message sent during a panel's Initialise does not reach these handlers; IndexPanels
            // records the starting panel itself.
            IndexPanels();

            Messenger.AddListener<UIMessages.NShowPanelStart>(OnShowPanelStart);
            Messenger.AddListener<UIMessages.NShowPanelComplete>(OnShowPanelComplete);
            Messenger.AddListener<UIMessages.NHidePanelStart>(OnHidePanelStart);
            Messenger.AddListener<UIMessages.NHidePanelComplete>(OnHidePanelComplete);

            // Listeners should be in place before ready is announced.
            StartCoroutine(InvokeReady());
        }

        /// <summary>
        /// Matches on the simple type name only, so the exact class is needed; a base type will not
        /// find a derived panel. With no match it logs an error and returns null.
        /// </summary>
        public BasePanel GetPanelByType(System.Type type)
        {
            BasePanel targetPanel = null;

            {
                int numPanels = _panels.Count;
                for (int i = 0; i < numPanels; ++i)
                {
                    BasePanel p = _panels[i];
                    if (type.Name == p.GetType().Name)
                    {
                        targetPanel = p;
                        break;
                    }
                }
            }

            if (targetPanel == null)
            {
                D.LogError("Trying to locate a 'BasePanel' of type '" + type +"', but it doesn't exist!");
            }

            return targetPanel;
        }

        /// <summary>
        /// Uses the same name match as GetPanelByType but logs nothing; with no match, null goes
        /// through ChangeType and comes back as null.
        /// </summary>
        public T GetPanel<T>() where T : BasePanel
        {
            System.Type type = typeof(T);
            BasePanel targetPanel = null;
            {
                int numPanels = _panels.Count;
                for (int i = 0; i < numPanels; ++i)
                {
                    BasePanel p = _panels[i];
                    if (type.Name == p.GetType().Name)
                    {
                        targetPanel = p;
                        break;
                    }
                }
            }

            return (T) Convert.ChangeType(targetPanel, typeof(T));
        }

        /// <summary>
        /// Shows only the first panel whose type name matches, then stops; with no match it only
        /// warns.
        /// </summary>
        public void Show<T>(float delay = 0.0f)
        {
            System.Type type = typeof(T);

            {
                int numPanels = _panels.Count;
                for (int i = 0; i < numPanels; ++i)
                {
                    BasePanel p = _panels[i];
                    if (type.Name == p.GetType().Name)
                    {
                        p.Show(delay);
                        return;
                    }
                }
            }

            D.LogWarning("Cant find panel og type " + type);
        }

        private string isSameType<T>(T parameter)
        {
            return typeof(T).Name;
        }

        /// <summary>
        /// Force-shows every matching panel and force-hides every other non-persistent one, leaving
        /// persistent panels as they are. With no match, all non-persistent panels are hidden.
        /// </summary>
        public void ShowForced<T>()
        {
            System.Type type = typeof(T);

            {
                int numPanels = _panels.Count;
                for (int i = 0; i < numPanels; ++i)
                {
                    BasePanel p = _panels[i];
                    if (type.Name == p.GetType().Name)
                    {
                        p.ShowForced();
                    }
                    else if (!p.isPersistent)
                    {
                        p.HideForced();
                    }
                }
            }
        }

        /// <summary>
        /// Hides every panel whose type name matches, with no warning when there is none.
        /// </summary>
        public void Hide<T>(float delay = 0.0f)
        {
            System.Type type = typeof(T);

            {
                int numPanels = _panels.Count;
                for (int i = 0; i < numPanels; ++i)
                {
                    BasePanel p = _panels[i];
                    if (type.Name == p.GetType().Name)
                    {
                        p.Hide(delay);
                    }
                }
            }
        }

        /// <summary>
        /// Persistent panels are skipped here; HideAllPersistentPanels handles those.
        /// </summary>
        public void HideAll(float delay = 0.0f)
        {
            {
                int numPanels = _panels.Count;
                for (int i = 0; i < numPanels; ++i)
                {
                    BasePanel p = _panels[i];
                    if (!p.isPersistent)
                    {
                        p.Hide(delay);
                    }
                }
            }
        }

        public void HideAllPersistentPanels(float delay = 0.0f)
        {
            // A copy, as each Hide removes its panel from _persistentPanels.
            BasePanel[] panels = _persistentPanels.ToArray();
            for (int i = 0, max = panels.Length; i < max; ++i)
            {
                panels[i].Hide(delay);
                // Staggers the hides: with three panels and delay 0, they hide at 0, 0.05 and 0.1
                // seconds.
                delay += 0.05f;
            }
        }

        public void GoBack()
        {
            // Captured before the Show below, since showing another panel can change _currentPanel
            // through OnShowPanelStart.
            BasePanel prevPanel = _currentPanel;

            // The last history entry is the panel on screen, so at least two entries are needed to
            // have one to return to.
            if (_panelHistory.Count < 2)
            {
                D.LogWarning("Trying to go back to a panel that doesn't exits. Should it trigger exit application?");
                return;
            }

            int i = _panelHistory.Count - 1;
            // Removing the top first matters: with history [A,B,C], C is dropped and B shown, and
            // if that show reaches OnShowPanelStart, TryAddPanelToHistory finds B already last and
            // does not add it again.
            _panelHistory.RemoveAt(i);

            i = _panelHistory.Count - 1;
            _panelHistory[i].Show(0.0f);

            // A panel that hides others is left alone here; the panel shown in its place may hide
            // it on its own show. With no current panel there is none to hide.
            if (prevPanel != null && !prevPanel.isHidingOtherPanels)
            {
                prevPanel.Hide(0.0f);
            }
        }

        /// <summary>
        /// Does nothing while no panel is current.
        /// </summary>
        public void ToggleEnabledOnCurrentPanel(bool isEnabled)
        {
            if (_currentPanel == null)
            {
                return;
            }

            _currentPanel.ToggleButtons(isEnabled);
        }

        /// <summary>
        /// Copies the list from the singleton instance rather than this one; the copy is shallow,
        /// so the panels themselves are shared.
        /// </summary>
        public List<BasePanel> CopyPanelHistory()
        {
            return new List<BasePanel>(((UIController<M>) instance)._panelHistory);
        }

        /// <summary>
        /// Stores the given list itself, so later changes the caller makes to it also change the
        /// controller's history.
        /// </summary>
        public void PastePanelHistory(List<BasePanel> history)
        {
            _panelHistory = history;
        }

        #endregion // PUBLIC_METHODS
        /////////////////////////////////////////////////////////////////////////////////////////
        #region VIRTUAL METHODS

        protected virtual void IndexPanels()
        {
            // Includes inactive children and calls Initialise on each. Every non-persistent panel
            // marked to show at start goes into the history and the stack in hierarchy order, and
            // the last one becomes current.
            _panels = new List<BasePanel>();
            BasePanel[] childrenPanels = transform.GetComponentsInChildren<BasePanel>(true);

            for (int i = 0, max = childrenPanels.Length; i < max; ++i)
            {
                BasePanel p = childrenPanels[i];
                _panels.Add(p);

                p.Initialise();

                if (p.isShowingAtStart && !p.isPersistent)
                {
                    _currentPanel = p;
                    _panelHistory.Add(p);
                    _panelStack.Add(p);
                }
            }
        }

        /// <summary>
        /// WaitForSeconds uses scaled time, so with Time.timeScale at 0 the message is not sent
        /// until time runs again.
        /// </summary>
        protected virtual IEnumerator InvokeReady()
        {
            yield return new WaitForSeconds(0.1f);
            Messenger.Dispatch(_msgInit);
        }

        /// <summary>
        /// Skips only a repeat of the last entry: with history [A,B], showing B leaves it
        /// unchanged, while showing A gives [A,B,A].
        /// </summary>
        protected virtual void TryAddPanelToHistory(BasePanel panel)
        {
            if (_panelHistory.Count == 0 || _panelHistory[_panelHistory.Count - 1] != panel)
            {
                _panelHistory.Add(panel);
            }           
        }

        /// <summary>
        /// The order matters here. A panel that hides others hides the current one first, even when
        /// the new panel is persistent. A persistent panel is then only recorded. Showing the
        /// current panel again changes nothing. Any other panel moves to the top of the stack,
        /// becomes current, and may be added to the history.
        /// </summary>
        protected virtual void OnShowPanelStart(UIMessages.NShowPanelStart msg)
        {
            BasePanel p = msg.panel;

            if (p.isHidingOtherPanels && _currentPanel != null)
            {
                if (_currentPanel != p)
                {
                    _currentPanel.Hide(0.0f);
                }
            }

            if (p.isPersistent)
            {
                // Added once, as a hide removes one entry.
                if (!_persistentPanels.Contains(p))
                {
                    _persistentPanels.Add(p);
                }
                return;
            }

            if (_currentPanel == p)
            {
                return;
            }

            // A panel shown again from lower in the stack moves to the top, so the stack holds it
            // once.
            _panelStack.Remove(p);
            _panelStack.Add(p);
            _currentPanel = p;

            TryAddPanelToHistory(p);
        }

        protected virtual void OnShowPanelComplete(UIMessages.NShowPanelComplete msg)
        {

        }

        /// <summary>
        /// A persistent panel leaves the persistent list only. Otherwise the panel leaves the stack
        /// and the new top becomes current: with stack [A,B,C], hiding B gives [A,C] with C
        /// current, and hiding C then makes A current.
        /// </summary>
        protected virtual void OnHidePanelStart(UIMessages.NHidePanelStart msg)
        {
            BasePanel p = msg.panel;

            if (p.isPersistent)
            {
                if (_persistentPanels.Contains(p))
                {
                    _persistentPanels.Remove(p);
                }
                return;
            }

            // The stack holds each panel once; the history is left as it is.
            _panelStack.Remove(p);

            if (_panelStack.Count > 0)
            {
                _currentPanel = _panelStack[_panelStack.Count - 1];
            }
            else
            {
                _currentPanel = null;
            }
        }

        protected virtual void OnHidePanelComplete(UIMessages.NHidePanelComplete msg)
        {

        }

        #endregion // VIRTUAL METHODS
    }

}
