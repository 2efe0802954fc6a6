/*
 * Resumes play with a visible countdown. A click hides every countdown sprite and shows the game
 * HUD window through WindowManager, handing it Callback. Callback starts a coroutine on the HUD
 * that reveals the sprites one at a time.
 */
using Dallevex.NGUIExtensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

        public class UIButtonResumer : MonoBehaviour
        {
                public UIWindow gameHud;
                public List<UISprite> countDownSprites = new List<UISprite>();
                public float delay;
                
                void OnClick()
                {
                        //------------------------
                        // Hides the countdownsprites
                        //------------------------
                        countDownSprites.ForEach(s => s.gameObject.SetActive(false));
                        
                        //------------------------
                        // Shows the GameHud window, and runs the Callback
                        //------------------------
                        Singleton<WindowManager>.Instance.Show(gameHud, Callback);
                }

                //------------------------
                // Enables the countdown sprites one by one.
                //------------------------
                IEnumerator WaitAndCallback(float delay, System.Action callback)
                {
                        // Sprites appear in list order, each followed by a wait of delay seconds,
                        // and stay active afterwards; with three sprites and delay 1, the last
                        // appears at 2 s and the callback runs at 3 s.
                        foreach(UISprite s in countDownSprites)
                        {
                                s.gameObject.SetActive(true);
                                yield return new WaitForSeconds(delay);
                        }
                        
                        //------------------------
                        // When done, run the callback
                        //------------------------
                        callback();
                }

                void Callback()
                {
                        // The coroutine runs on gameHud rather than on this button, so it only
                        // keeps running while the HUD's GameObject is active; the action passed in
                        // is empty.
                        gameHud.StartCoroutine(WaitAndCallback(delay, () => {} ));
                }
        }
