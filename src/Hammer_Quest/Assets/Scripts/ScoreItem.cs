/*
 * Fills a leaderboard row, so placement 3 reads "3. name" and 12345 reads "12,345".
 */
using UnityEngine;

public class ScoreItem : MonoBehaviour {

	public UILabel nameLabel;
	public UILabel scoreLabel;

	public void SetScore(string name, int score, int placement) {
		nameLabel.text = placement + ". " + name;
		scoreLabel.text = score.ToString ("#,##0");;
	}
}
