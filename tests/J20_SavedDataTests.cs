using UnityEngine;
using Xunit;

public class J20_SavedDataTests {
	[Fact]
	public void J20_ValuesKeptWithChecksum_TamperedReadsDefault() {
		using (var game = new TestGame(server: false)) {
			StorePrefs.AddCoins(250);
			StatsPrefs.Highscore = 1234;
			Assert.Equal(250, StorePrefs.GetCoins());
			Assert.Equal(1234, StatsPrefs.Highscore);

			PlayerPrefs.SetString("HammerQuest-Store-Coins", "999999");
			Assert.Equal(0, StorePrefs.GetCoins());
			Assert.Equal(1234, StatsPrefs.Highscore);
		}
	}
}
