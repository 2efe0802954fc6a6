// Stand-in for Unibill (Unibiller, PurchasableItem, UnibillState): a billing service with no store behind it; items carry no price and every purchase answers unpaid.
using System;
using System.Collections.Generic;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Tests")]

public enum UnibillState { SUCCESS, SUCCESS_WITH_ERRORS, CRITICAL_ERROR }

public class PurchasableItem {
	public string Id { get; private set; }
	// no store answered, so there is no localized price
	public string localizedPriceString { get { return null; } }

	public PurchasableItem(string id) { Id = id; }
}

public static class Unibiller {
	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchasableItem> onPurchaseComplete;
#pragma warning disable CS0067 // never raised: there is no user here to cancel a purchase
	public static event Action<PurchasableItem> onPurchaseCancelled;
#pragma warning restore CS0067
	public static event Action<PurchasableItem> onPurchaseFailed;

	// Test-only: a test sets this to let the next purchase complete (cleared by that purchase). Nothing outside the Tests assembly can reach it.
	internal static bool completeNextPurchase;

	static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();

	public static void Initialise() {
		Raise(onBillerReady, UnibillState.SUCCESS);
	}

	public static PurchasableItem GetPurchasableItemById(string id) {
		PurchasableItem item;
		if (!items.TryGetValue(id, out item)) items[id] = item = new PurchasableItem(id);
		return item;
	}

	public static void initiatePurchase(string purchasableId) {
		initiatePurchase(GetPurchasableItemById(purchasableId));
	}

	// a store answers on a later frame, not inside the click that asked
	public static void initiatePurchase(PurchasableItem item) {
		var handlers = completeNextPurchase ? onPurchaseComplete : onPurchaseFailed;
		completeNextPurchase = false;
		new UnityEngine.GameObject("Unibill answer").AddComponent<Answer>().raise = () => Raise(handlers, item);
	}

	class Answer : UnityEngine.MonoBehaviour {
		public Action raise;
		void Update() { raise(); Destroy(gameObject); }
	}

	// handlers of destroyed objects (from a scene since unloaded) are skipped
	static void Raise<T>(Action<T> handlers, T arg) {
		if (handlers == null) return;
		foreach (Action<T> h in handlers.GetInvocationList()) {
			if (h.Target is UnityEngine.Object owner && owner == null) continue;
			h(arg);
		}
	}
}
