using UnityEngine;
using UnityEngine.EventSystems;
using System.Linq;
using System.Collections.Generic;

using SollaVik;

namespace Obvaria.BlipBlop.Controllers {
    // ToggleInput messages are used to block or unblock player input
    public class CInputToggleAcceptingInput : iMessage {
        public bool isAcceptingInput;
    }
    public class CInputRestrictInput : iMessage {
        public Transform transform;
    }
    public class CInputUnrestrictInput : iMessage {
        
    }

    public class NInputTouchDown : NInputTouch { }
    public class NInputTouchMove : NInputTouch { }
    public class NInputTouchUp : NInputTouch { }

    public class NInputTouch : iMessage {
        public Vector2 position;
        public int touchID;
        public bool hasHitUI;
        public List<Transform> sortedHitTargets;
    }

    /// <summary>
    /// Reads touches each frame, sorts what each finger hits and dispatches down, move and up
    /// messages through the Messenger.
    /// </summary>
    public class InputController : MonoBehaviour {

        [SerializeField] private bool _isForcingTouchInputUsage;

        private bool _isAcceptingInput = true;
        private LayerMask _layerMaskUI;
        private Camera _c;

        // We need to reuse lists or dispatching messages allocates memory
        private List<Transform> _cachedHits = new List<Transform>();
        private List<RaycastResult> _uiRaycastResults = new List<RaycastResult>();
        private Dictionary<int, List<Transform>> _touchTargetsByID = new Dictionary<int, List<Transform>>();

        private NInputTouchDown _msgDown = new NInputTouchDown();
        private NInputTouchMove _msgMove = new NInputTouchMove();
        private NInputTouchUp _msgUp = new NInputTouchUp();

		private Camera _mainCamera {
			get {
				if(_c == null)
					_c = Camera.main;
				return _c;
			}
		}

		private void Awake() {
            Input.multiTouchEnabled = true;

            // Single bit mask for the UI layer; compared against one layer bit at a time when
            // checking hits.
            _layerMaskUI = 1 << LayerMask.NameToLayer("UI");
            Messenger.AddPersistentListener<CInputToggleAcceptingInput>(OnToggleInput);
		}

        private void OnToggleInput(CInputToggleAcceptingInput msg) {
            _isAcceptingInput = msg.isAcceptingInput;
        }

		private void Update() {
            if (!_isAcceptingInput) { return; }

            CheckTouchInput();
        }

        private void CheckTouchInput() {
            var touchCount = Input.touchCount;
            // Only touch phases are read, so mouse input produces no messages here.
            for (int i = 0; i < touchCount; i++) {
                var touch = Input.GetTouch(i);
                HandleTouch(touch.fingerId, touch.position, touch.phase);
            }
        }

        private void HandleTouch(int touchID, Vector2 position, TouchPhase phase) {
            if (phase == TouchPhase.Began) {
                OnPressDown(touchID, position);
            } else if (phase == TouchPhase.Moved) {
                OnPressMove(touchID, position);
            } else if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled) {
                OnPressUp(touchID, position);
            }
        }

        private void OnPressDown(int touchID, Vector2 position) {
            bool hasHitUI = false;
            GetHitElementsInOrder(position, ref _cachedHits, ref hasHitUI);
            SetCurrentTouchTargets(touchID, new List<Transform>(_cachedHits));

            _msgDown.touchID = touchID;
            _msgDown.position = position;
            _msgDown.hasHitUI = hasHitUI;
            _msgDown.sortedHitTargets = _cachedHits;
            Messenger.Dispatch(_msgDown);
        }

        private void OnPressMove(int touchID, Vector2 position) {
            // Moves for a finger with no registered down, or one already released, are dropped.
            if (!_touchTargetsByID.ContainsKey(touchID) || _touchTargetsByID[touchID] == null) { return; }

            _msgMove.position = position;
            _msgMove.touchID = touchID;
            _msgMove.hasHitUI = false;
            // Move and up send the hit list of this finger's own press down, and never report a UI
            // hit.
            _msgMove.sortedHitTargets = _touchTargetsByID[touchID];
            Messenger.Dispatch(_msgMove);
        }

        private void OnPressUp(int touchID, Vector2 position) {
            if (!_touchTargetsByID.ContainsKey(touchID) || _touchTargetsByID[touchID] == null) { return; }

            _msgUp.position = position;
            _msgUp.touchID = touchID;
            _msgUp.hasHitUI = false;
            _msgUp.sortedHitTargets = _touchTargetsByID[touchID];
            Messenger.Dispatch(_msgUp);
            // Clearing rather than removing the entry keeps the dictionary from shrinking, and
            // later moves or ups for this finger are ignored.
            _touchTargetsByID[touchID] = null;
        }

        private void SetCurrentTouchTargets(int touchID, List<Transform> targets) {
            if (_touchTargetsByID.ContainsKey(touchID)) {
                // Each finger keeps its own copy of the hits of its press down.
                _touchTargetsByID[touchID] = targets;
            } else {
                _touchTargetsByID.Add(touchID, targets);
            }
        }

        private void GetHitElementsInOrder(Vector2 screenPosition, ref List<Transform> hitTargets, ref bool hasHitUI) {
            // With no EventSystem or usable camera the list is left as it was, so the previous
            // press's targets are sent again.
            if (EventSystem.current == null) { return; }

			if (_mainCamera == null || !_mainCamera.enabled) { return; } // If the app is minimized, the camera may not exist

            //Set up the new Pointer Event
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            //Set the Pointer Event Position to that of the touch position
            eventData.position = screenPosition;

            //Reuse the list of Raycast Results
            _uiRaycastResults.Clear();

            //Raycast using the Graphics Raycaster and touch position
            EventSystem.current.RaycastAll(eventData, _uiRaycastResults);
            // Nearest UI results first; OrderBy allocates a new list each press.
            _uiRaycastResults = _uiRaycastResults.OrderBy(item => item.distance).ToList();

            //Collect the transform of every GameObject hit by the Ray
            hitTargets.Clear();
            for (int i = 0; i < _uiRaycastResults.Count; i++) {
                RaycastResult result = _uiRaycastResults[i];
                hitTargets.Add(result.gameObject.transform);

                // Check if we hit a UI element with a Raycast Blocker
                if ((1 << result.gameObject.layer) != _layerMaskUI) { continue; }
                hasHitUI = true;
            }

            // Draw debug line ray
            Ray r = _mainCamera.ScreenPointToRay(screenPosition);
            Debug.DrawRay(r.origin, r.direction * 1000, Color.yellow, 0.5f);

            RaycastHit hit;
            if (Physics.Raycast(r, out hit, float.MaxValue)) {
                // Use hit position to resolve order of hit targets
                hitTargets = hitTargets.OrderBy(target => target.position.z - hit.point.z).ToList();
            }
        }

        [System.Diagnostics.Conditional("ENABLE_INPUT_LOG")]
        private void Log(string msg) {
            D.Log(msg);
        }
    }
}
