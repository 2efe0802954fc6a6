/*
 * Drives a modal popup that is either yes/no or OK-only. Show sets which buttons and labels are
 * visible, activates the box, stores the caller's callback and sets the body text. A button click
 * reports true for Yes or OK and false for No, then hides the box.
 */
using UnityEngine;

public class MAPopupBox : MonoBehaviour
{
        public UILabel body;
        public GameObject yesButton;
        public GameObject noButton;
        public GameObject okButton;
        
        public GameObject yesLabel;
        public GameObject noLabel;
        public GameObject okLabel;
        
        public delegate void Callback(bool response);
        
        Callback callback;

        void Awake()
        {
                if (yesButton != null) UIEventListener.Get(yesButton).onClick = OnButtonYes;
                if (noButton != null) UIEventListener.Get(noButton).onClick = OnButtonNo;
                // OK is routed to the Yes handler, so an OK-only popup reports true.
                if (okButton != null) UIEventListener.Get(okButton).onClick = OnButtonYes;
        }

        void OnButtonYes(GameObject go)
        {
                if (callback != null) callback(true);
                NGUITools.SetActive(gameObject, false);
        }

        void OnButtonNo(GameObject go)
        {
                if (callback != null) callback(false);
                NGUITools.SetActive(gameObject, false);
        }

        public void Show(Callback c, string bodyText, bool onlyOkButton = false)
        {
                yesButton.SetActive(!onlyOkButton);
                noButton.SetActive(!onlyOkButton);
                okButton.SetActive(onlyOkButton);
                yesLabel.SetActive(!onlyOkButton);
                noLabel.SetActive(!onlyOkButton);
                okLabel.SetActive(onlyOkButton);

                NGUITools.SetActive(gameObject, true);
                // Only the latest callback is kept, so a second Show before an answer replaces the
                // first callback, which then never hears back.
                callback = c;
                body.text = bodyText;
        }
}
