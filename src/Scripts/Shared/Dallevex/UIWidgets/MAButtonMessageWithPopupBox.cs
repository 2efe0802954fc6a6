/*
 * Asks for confirmation before sending a message. A click shows the shared yes/no popup with
 * messageBoxBody, and only a Yes answer sends functionName to target with this GameObject as the
 * argument. An empty functionName makes the click do nothing.
 */
using UnityEngine;

        public class MAButtonMessageWithPopupBox : MonoBehaviour 
        {
                public GameObject target;
                public string functionName;
        
                public string messageBoxBody;

                void OnClick()
                {
                        if (string.IsNullOrEmpty(functionName)) return;
            
                        ShowPopup();
                }

                void ShowPopup()
                {
                        Singleton<PopupManager>.Instance.popupBox.Show(OnMessageBoxButtonClicked, messageBoxBody);
                }

                void OnMessageBoxButtonClicked(bool yesButtonClicked)
                {
                        if (yesButtonClicked)
                        {
                                Send();
                        }
                }

                void Send()
                {
                        // A missing target defaults to this GameObject and stays stored for later
                        // sends.
                        if (target == null) target = gameObject;
                        target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
                }
        }
