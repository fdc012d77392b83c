// Stand-in for the FantomLib plug-in's native Android yes/no dialog: Show prints the question and
// makes it the open dialog; the host answers it through Answer.
using UnityEngine;
using UnityEngine.Events;

namespace FantomLib
{
    public class YesNoDialogController : MonoBehaviour
    {
        public string message = "";
        public UnityEvent onYes = new UnityEvent();
        public UnityEvent onNo = new UnityEvent();

        public static YesNoDialogController Open { get; private set; }

        public void Show()
        {
            Debug.Log($"Dialog: {message} (yes/no)");
            Open = this;
        }

        /// <summary>Host hook: answers the open dialog; false when none is open.</summary>
        public static bool Answer(bool yes)
        {
            var dialog = Open;
            Open = null;
            if (dialog == null) return false;
            (yes ? dialog.onYes : dialog.onNo).Invoke();
            return true;
        }
    }
}
