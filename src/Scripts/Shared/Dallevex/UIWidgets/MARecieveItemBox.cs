/*
 * Shows an item notification by activating the box, playing its NewItem animation and setting the
 * name label text.
 */
using UnityEngine;

public class MARecieveItemBox : MonoBehaviour
{
        public UILabel Name;

        void Awake()
        {
                
        }

        public void Show(string bodyText)
        {
                NGUITools.SetActive(gameObject, true);
                this.transform.animation.Play("NewItem");
                Name.text = bodyText;
        }
}
