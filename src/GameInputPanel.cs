/*
 * Keeps one static input flag shared by all panels: Awake clears it, pointer entry sets it, and
 * any code can read or set it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GameInputPanel : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// True only until some instance's Awake runs.
        /// </summary>
        private static bool _hasInput = true;
        public static bool HasInput {
            get { return _hasInput; }
        }

        private void Awake()
        {
            // This is necessary to set dialog option hover state on load.
            _hasInput = false;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            SetHasInput(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            
        }

        public static void SetHasInput (bool hasInput) {
            _hasInput = hasInput;
        }
    }
