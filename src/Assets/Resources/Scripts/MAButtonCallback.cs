/*
 * On a click message, passes the configured price to whatever callback was assigned; with no
 * callback assigned the click does nothing.
 */
using UnityEngine;

        public class MAButtonCallback : MonoBehaviour
        {
                // Delegates
                public delegate void Callback(int price);
                public Callback callback;
                public int price;
                
                void OnClick()
                {
                        if ( callback != null )
                        {
                                callback(price);
                        }
                }
        }
