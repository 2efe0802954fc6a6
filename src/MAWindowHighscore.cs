/*
 * Shows the online leaderboard and the player's own rank whenever the window is enabled, next to
 * locally stored totals. OnEnable clears the list and shows a spinning loading sprite. It then
 * starts two StatsWebManager requests whose callbacks fill in the rows and the player's entry. The
 * local stats are written straight away without waiting for either request.
 */
using Dallevex.NGUIExtensions;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class MAWindowHighscore : UIWindow
{
    public UIScrollList scoreScrollList;
    public ScoreItem scorePrefab;
    public ScoreItem myScore;    

    public UILabel chestsCollected;
    public UILabel highestScore;
    public UILabel metersRun;

    public UILabel messageLabel;
    public UISprite loadingSprite;

    private void Awake()
    {        
        scoreScrollList.Initiate(60f, false, 0f, null);        
    }

    private void OnEnable()
    {
        scoreScrollList.ClearItems();
        messageLabel.text = "Loading";
        loadingSprite.gameObject.SetActive(true);

        ActiveAnimation.Play(loadingSprite.animation, "RotatingLoad",
        AnimationOrTween.Direction.Forward, AnimationOrTween.EnableCondition.EnableThenPlay, AnimationOrTween.DisableCondition.DisableAfterForward);

        // If this request fails, nothing changes, so myScore keeps whatever it showed before.
        StatsWebManager.GetHighscore((s, c) =>
        {
            if (s)
            {
                Highscore highscore = StatsWebManager.DeserializeHighscore(c);
                myScore.SetScore(highscore.Name, highscore.Score, highscore.Place);
            }
        });

        StatsWebManager.GetLeaderboard((s,c) =>
        {
            if (s)
            {
                List<Highscore> highscores = StatsWebManager.DeserializeHighscores(c);
                // The list is cleared again so it holds only this response's rows, even if entries
                // were added after OnEnable.
                scoreScrollList.ClearItems();
                DisplayScores(highscores);
                messageLabel.text = string.Empty;
            }
            else
            {
                messageLabel.text = "Failed to load";
            }

            // The spinner is hidden on both success and failure, but only by this callback and not
            // by the own-score one.
            loadingSprite.gameObject.SetActive(false);
        });

        highestScore.text = StatsPrefs.Highscore.ToString("#,##0");
        chestsCollected.text = StatsPrefs.TotalChests.ToString("#,##0");
        metersRun.text = StatsPrefs.TotalDistance.ToString("#,##0");
    }

    private void DisplayScores(List<Highscore> scores)
    {
        // Rows are added in ascending Place order, each named after its place, such as Place 3.
        scores.OrderBy(s => s.Place).ToList().ForEach(s =>
        {
            GameObject g = scoreScrollList.AddItem(scorePrefab.gameObject, "Place " + s.Place);
            ScoreItem s1 = g.GetComponent<ScoreItem>();
            s1.SetScore(s.Name, s.Score, s.Place);
        });

        scoreScrollList.ResetPosition();
    }
}
