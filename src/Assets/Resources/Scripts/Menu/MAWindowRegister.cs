/*
 * Empty window type; all of its behaviour comes from the UIWindow base.
 */
using UnityEngine;
using Dallevex.NGUIExtensions;

        public class MAWindowRegister : UIWindow
        {
        }
