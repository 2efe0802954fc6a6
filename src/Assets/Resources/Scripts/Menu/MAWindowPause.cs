/*
 * Pause window that shows the run's coins with a trailing asterisk and the score grouped by
 * thousands, e.g. 12345 as 12,345 under an English culture.
 */
using UnityEngine;
using Dallevex.NGUIExtensions;

        public class MAWindowPause : UIWindow
        {
                public UILabel scoreLabel;
                public UILabel coinsLabel;
                
                public void SetGameInfo(int score, int coins)
                {
                        coinsLabel.text = coins + "*";
                        scoreLabel.text = score.ToString("#,##0");
                }
        }
