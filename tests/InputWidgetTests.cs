/*
 * Feeds made-up touches and key presses through Input to the game's input readers and checks the
 * InputAction each reports, then drives small UI widgets and list helpers directly and checks what
 * they show. Touches go in one per frame, with Engine.Step between frames, so a touch or key
 * counts for one frame only. A reader is kept across several feeds, so its state from one gesture
 * carries into the next. Widgets are taken from the scene under the window manager's parent,
 * inactive ones included, or built by hand as ArmoryItem is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dallevex.Generic;
using Dallevex.NGUIExtensions;
using UnityEngine;
using Xunit;

public class InputWidgetTests {
	static Touch T(TouchPhase phase, float dx = 0f, float dy = 0f, int taps = 1, int finger = 0) {
		// Every touch starts at (480, 320) and is offset by dx, dy; finger 0 and a single tap
		// unless told otherwise.
		return new Touch { fingerId = finger, position = new Vector2(480f + dx, 320f + dy), phase = phase, tapCount = taps };
	}

	// one touch a frame, as the host feeds them; the first action read
	static InputAction Feed(IInputManager m, params Touch[] frames) {
		var read = InputAction.Nothing;
		foreach (var t in frames) {
			Input.SetTouches(t);
			var a = m.GetInput();
			// Only the first action other than Nothing is kept, so later frames of a gesture can't
			// override it.
			if (read == InputAction.Nothing) read = a;
			// Ends the frame, so the touch just fed is gone before the next one is set.
			Engine.Step();
		}
		return read;
	}

	static InputAction Swipe(IInputManager m, float dx, float dy) {
		// Began at the start point, then Moved and Ended both at the full offset.
		return Feed(m, T(TouchPhase.Began), T(TouchPhase.Moved, dx, dy), T(TouchPhase.Ended, dx, dy));
	}

	static IInputManager Make(string type) {
		// Looks the reader up by its full type name in the assembly that declares IInputManager;
		// these names have no namespace, and an unknown one makes GetType return null and
		// CreateInstance throw.
		return (IInputManager)Activator.CreateInstance(typeof(IInputManager).Assembly.GetType(type));
	}

	/// <summary>
	/// Up, down and left map alike for each reader; right is Hit2 for NewSwipe but Attack for the
	/// others, and a short move (20, or 8 for AndroidAndIphone) reads nothing.
	/// </summary>
	[Theory]
	[InlineData("NewSwipeInputManager", 0, 100, InputAction.Jump)]
	[InlineData("NewSwipeInputManager", 0, -100, InputAction.Slide)]
	[InlineData("NewSwipeInputManager", -100, 0, InputAction.Hit)]
	[InlineData("NewSwipeInputManager", 100, 0, InputAction.Hit2)]
	[InlineData("NewSwipeInputManager", 20, 0, InputAction.Nothing)]
	[InlineData("AndroidAndIphoneInputManager", 0, 100, InputAction.Jump)]
	[InlineData("AndroidAndIphoneInputManager", 0, -100, InputAction.Slide)]
	[InlineData("AndroidAndIphoneInputManager", -100, 0, InputAction.Hit)]
	[InlineData("AndroidAndIphoneInputManager", 100, 0, InputAction.Attack)]
	[InlineData("AndroidAndIphoneInputManager", 8, 0, InputAction.Nothing)]
	[InlineData("OldAndroidAndIphoneInputManager", 0, 100, InputAction.Jump)]
	[InlineData("OldAndroidAndIphoneInputManager", 0, -100, InputAction.Slide)]
	[InlineData("OldAndroidAndIphoneInputManager", -100, 0, InputAction.Hit)]
	[InlineData("OldAndroidAndIphoneInputManager", 100, 0, InputAction.Attack)]
	[InlineData("OldAndroidAndIphoneInputManager", 20, 0, InputAction.Nothing)]
	public void InputReadersTurnSwipesIntoActions(string type, float dx, float dy, InputAction expected) {
		using (var game = new TestGame(server: false)) {
			Assert.Equal(expected, Swipe(Make(type), dx, dy));
		}
	}

	[Theory]
	[InlineData(KeyCode.Space, InputAction.Jump)]
	[InlineData(KeyCode.C, InputAction.Slide)]
	[InlineData(KeyCode.Mouse0, InputAction.Hit)]
	[InlineData(KeyCode.Mouse1, InputAction.Hit2)]
	[InlineData(KeyCode.F, InputAction.Attack)]
	[InlineData(KeyCode.A, InputAction.Nothing)]
	public void KeyboardKeysTurnIntoActions(KeyCode key, InputAction expected) {
		using (var game = new TestGame(server: false)) {
			var keys = new WindowsInputManager();
			// The press counts for the current frame only: after Engine.Step the same reader sees
			// nothing. A is not read by the game, so it gives Nothing.
			Input.PressKey(key);
			Assert.Equal(expected, keys.GetInput());
			Engine.Step();
			Assert.Equal(InputAction.Nothing, keys.GetInput());
		}
	}

	// a swipe counts once, only for the finger that began it, within its time, unless cancelled; a double tap attacks
	[Fact]
	public void GesturesOutsideTheRulesReadNothing() {
		using (var game = new TestGame(server: false)) {
			var swipe = new NewSwipeInputManager();
			// tapCount 2 reads as Attack with no movement.
			Assert.Equal(InputAction.Attack, Feed(swipe, T(TouchPhase.Began, taps: 2), T(TouchPhase.Ended, taps: 2)));
			// Movement by finger 1 is ignored for the swipe that finger 0 began.
			Assert.Equal(InputAction.Nothing, Feed(swipe, T(TouchPhase.Began), T(TouchPhase.Moved, 0, 100, finger: 1), T(TouchPhase.Ended)));
			// A swipe is read on Moved; no Ended is needed.
			Assert.Equal(InputAction.Jump, Feed(swipe, T(TouchPhase.Began), T(TouchPhase.Moved, 0, 100)));
			// Moving further without a new Began reads nothing: the swipe has already counted.
			Assert.Equal(InputAction.Nothing, Feed(swipe, T(TouchPhase.Moved, 0, 200), T(TouchPhase.Ended, 0, 200)));

			var android = new AndroidAndIphoneInputManager();
			// Canceled drops the gesture, so the later Ended with an upward offset is no jump.
			Assert.Equal(InputAction.Nothing, Feed(android, T(TouchPhase.Began), T(TouchPhase.Canceled), T(TouchPhase.Ended, 0, 100)));
			// The Began is read, then five seconds pass before the Ended, beyond the time a swipe
			// is allowed.
			Input.SetTouches(T(TouchPhase.Began));
			android.GetInput();
			Engine.RunSeconds(5f);
			Assert.Equal(InputAction.Nothing, Feed(android, T(TouchPhase.Ended, 0, 100)));

			var old = new OldAndroidAndIphoneInputManager();
			// The old reader needs a Began first; once it reads Jump on the first Moved, further
			// Moved touches of that gesture read nothing.
			Assert.Equal(InputAction.Nothing, Feed(old, T(TouchPhase.Moved, 0, 100)));
			Assert.Equal(InputAction.Jump, Feed(old, T(TouchPhase.Began), T(TouchPhase.Moved, 0, 100), T(TouchPhase.Moved, 0, 200)));
			Assert.Equal(InputAction.Nothing, Feed(old, T(TouchPhase.Moved, 0, 300)));
		}
	}

	static T Scene<T>() where T : Component {
		// The true argument finds widgets on hidden windows; First throws when none exists.
		return WindowManager.Instance.transform.parent.GetComponentsInChildren<T>(true).First();
	}

	[Fact]
	public void WidgetsShowWhatTheyAreHanded() {
		using (var game = new TestGame(server: false)) {
			var box = Scene<MARecieveItemBox>();
			box.Show("Iron Hammer");
			Assert.True(box.gameObject.activeInHierarchy);
			// Show activates the box and plays its NewItem animation.
			Assert.True(box.animation.IsPlaying("NewItem"));
			Assert.Equal("Iron Hammer", box.Name.text);

			var badge = Scene<Notification>();
			badge.setValue(7);
			Assert.True(badge.gameObject.activeSelf);
			Assert.Equal("7", badge.value.text);

			var row = Scene<MAWindowHighscore>().myScore;
			// Rank and name are joined as "3. Ann"; the score gets thousands separators.
			row.SetScore("Ann", 1234567, 3);
			Assert.Equal("3. Ann", row.nameLabel.text);
			Assert.Equal("1,234,567", row.scoreLabel.text);

			var windows = WindowManager.Instance.GetComponentsInChildren<UIWindow>(true);
			var start = windows.OfType<MAWindowStartMenu>().Single();
			// Initiate leaves the given window as the only active UIWindow.
			WindowManager.Instance.Initiate(start);
			Assert.Equal(new UIWindow[] { start }, windows.Where(w => w.gameObject.activeSelf));

			int paid = 0;
			var button = new GameObject("Buy").AddComponent<MAButtonCallback>();
			button.price = 300;
			// The first click comes with no callback set and must not throw; only the second
			// reaches the callback, with the price.
			button.gameObject.SendMessage("OnClick");
			button.callback = p => paid = p;
			button.gameObject.SendMessage("OnClick");
			Assert.Equal(300, paid);

			var item = Item();
			// Level 2 shows prices[2], 400, and lights the first two bars.
			item.SetLevel(2);
			Assert.Equal("Upgrade for 400", item.upgradeButtonLabel.text);
			Assert.Equal(new[] { true, true, false, false, false }, item.upgradeBars.Select(b => b.activeSelf));
			item.SetSelected(true);
			Assert.True(item.selectedBg.activeSelf && !item.selectButton.activeSelf);

			var list = new List<string> { "a", "b", "c" };
			// MoveUp moves toward the end: a,b,c becomes b,a,c; MoveDown then moves c toward the
			// start, giving b,c,a.
			list.MoveUp("a");
			list.MoveDown("c");
			Assert.Equal(new[] { "b", "c", "a" }, list);
			Assert.Contains(list.GetRandom(), list);
		}
	}

	static ArmoryItem Item() {
		var item = new GameObject("ArmoryItem").AddComponent<ArmoryItem>();
		// Each child is made under the item with its local pose kept.
		GameObject Child(string name) { var g = new GameObject(name); g.transform.SetParent(item.transform, false); return g; }
		item.selectButton = Child("Select");
		item.selectedBg = Child("SelectedBg");
		item.upgradeButton = Child("Upgrade");
		item.upgradeButtonLabel = item.upgradeButton.AddComponent<UILabel>();
		item.upgradeBars = Enumerable.Range(0, 5).Select(i => Child("Bar" + i)).ToArray();
		// Prices are indexed by level 0 to 4; level 5 has none.
		item.prices = new[] { 100, 200, 400, 800, 1600 };
		return item;
	}

	// full at level 5: no price, all bars, no upgrade button, still selectable; a level out of 0..5 is refused
	[Fact]
	public void ArmoryItemFullAtFiveRefusesOutOfRange() {
		using (var game = new TestGame(server: false)) {
			var item = Item();
			item.SetLevel(5);
			Assert.Equal("Fully upgraded", item.upgradeButtonLabel.text);
			Assert.True(item.upgradeBars.All(b => b.activeSelf));
			Assert.True(item.selectButton.activeSelf && !item.upgradeButton.activeSelf);
			Assert.Throws<UnityException>(() => item.SetLevel(-1));
			Assert.Throws<UnityException>(() => item.SetLevel(6));
		}
	}

	[Theory]
	[InlineData(0, null)]
	[InlineData(98, "98")]
	[InlineData(99, "99+")]
	public void NotificationHiddenAtZeroCappedAt99(int count, string shown) {
		using (var game = new TestGame(server: false)) {
			var badge = Scene<Notification>();
			badge.setValue(5);
			// Setting 5 first shows that 0 hides the badge and keeps the old text, while other
			// counts rewrite it.
			badge.setValue(count);
			Assert.Equal(shown != null, badge.gameObject.activeSelf);
			Assert.Equal(shown ?? "5", badge.value.text);
		}
	}

	// the ends of a list stay, an item not in it moves nothing, every element can be drawn, an empty list is refused
	[Fact]
	public void ListMovesStopAtTheEnds() {
		var list = new List<int> { 1, 2, 3 };
		list.MoveUp(3);
		list.MoveDown(1);
		list.MoveUp(9);
		list.MoveDown(9);
		Assert.Equal(new[] { 1, 2, 3 }, list);
		// A fixed seed makes the 60 draws repeat on each run, so seeing all three values does not
		// depend on chance.
		UnityEngine.Random.InitState(5);
		Assert.Equal(3, Enumerable.Range(0, 60).Select(i => list.GetRandom()).Distinct().Count());
		Assert.Throws<UnityException>(() => new List<int>().GetRandom());
	}
}
