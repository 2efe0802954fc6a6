/*
 * Displays one locked chest with a name, rarity marks and portrait chosen from its ChestType. When
 * its swipe slider completes, the chest passes itself first to the open callback and then to the
 * remover given to SetChest.
 */
using UnityEngine;

public class UIChest : MonoBehaviour {
    public UILabel title;
    public UISprite portrait;
    public UILabel stars;
    public UISliderSwipeToUnlock slider;
    public ChestType type;

    private System.Action<UIChest> callback;
    private System.Action<UIChest> chestRemover;

	// Use this for initialization
	void OnEnable () {
        // Callback is hooked on every enable and calls both delegates without null checks, so
        // SetChest must have run before the swipe finishes.
        slider.callback = Callback;
	}

    public void SetChest(ChestType type, UIAtlas atlas, System.Action<UIChest> callback, System.Action<UIChest> chestRemover)
    {
        this.type = type;

        if (type == ChestType.Rare)
        {
            title.text = "Treasure Chest";
            stars.text = "~~~";
        }
        else if (type == ChestType.Normal)
        {
            title.text = "Magic Chest";
            stars.text = "~~";
        }
        else if (type == ChestType.Iron)
        {
            title.text = "Iron Chest";
            stars.text = "~";
        }
        else
        {
            // Any ChestType not matched above lands here, with no rarity marks.
            title.text = "Rusty Chest";
            stars.text = string.Empty;
        }

        this.callback = callback;
        this.chestRemover = chestRemover;

        portrait.atlas = atlas;
        // The sprite name is the prefix plus the enum name; for example, Iron gives
        // ItemPortrait-ChestIron.
        portrait.spriteName = "ItemPortrait-Chest" + type.ToString();
    }

    private void Callback()
    {
        callback(this);
        chestRemover(this);
    }
}
