/*
 * Holds the armory catalogue as a ScriptableObject asset. It keeps lists of weapons, armors and
 * special attacks, each entry deriving from ArmoryDbItem, and stores the id of the selected entry
 * in each list. Ids live in string fields, which Unity can serialize. The Guid properties convert
 * on every read and write, and a null or empty string reads back as Guid.Empty. The
 * currentCategory field sits alongside the data under the editor region.
 */
using System;
using System.Collections.Generic;
using Dallevex.SpawnSystem;
using UnityEngine;

public class ArmoryDb : ScriptableObject {
	#region General items
	[SerializeField]
	public UIAtlas atlas;
	#endregion
	#region Weapons
	[SerializeField]
	public List<ArmoryDbWeapon> weapons;
	[SerializeField]
	public string selectedWeaponId;

	/// <summary>
	/// Parses the string on every read, so a non-empty string that is not valid Guid text makes the
	/// Guid constructor throw FormatException. Setting stores value.ToString(). The armor and
	/// attack properties below work the same way.
	/// </summary>
	public Guid SelectedWeaponId {
		get {
			if(string.IsNullOrEmpty(selectedWeaponId)) {
				return Guid.Empty;
			}
			return new Guid(selectedWeaponId);
		}
		set {
			selectedWeaponId = value.ToString();
		}
	}
	#endregion
	#region Armor
	[SerializeField]
	public List<ArmoryDbArmor> armors;
	[SerializeField]
	public string selectedArmorId;
	
	public Guid SelectedArmorId {
		get {
			if(string.IsNullOrEmpty(selectedArmorId)) {
				return Guid.Empty;
			}
			return new Guid(selectedArmorId);
		}
		set {
			selectedArmorId = value.ToString();
		}
	}
	#endregion


	#region Special attacks
	[SerializeField]
	public List<ArmoryDbSpecialAttack> specialAttacks;
	[SerializeField]
	public string selectedAttackId;
	
	public Guid SelectedAttackId {
		get {
			if(string.IsNullOrEmpty(selectedAttackId)) {
				return Guid.Empty;
			}
			return new Guid(selectedAttackId);
		}
		set {
			selectedAttackId = value.ToString();
		}
	}
	#endregion
	
	#region Editor properties
	[SerializeField]
	public ArmoryCategory currentCategory;
	#endregion
}

[Serializable]
public class ArmoryDbItem {
	[SerializeField]
	private string id;

	/// <summary>
	/// The id string is private, so code outside this class reads and writes it only as a Guid
	/// through this property.
	/// </summary>
	public Guid Id {
		get {
			if(string.IsNullOrEmpty(id)) {
				return Guid.Empty;
			}
			return new Guid(id);
		}
		set {
			id = value.ToString();
		}
	}

	[SerializeField]
	public String name;
	[SerializeField]
	public String spriteName;
}

[Serializable]
public class ArmoryDbWeapon : ArmoryDbItem {
	public enum ArmoryWeaponType {
		Common,
		Rare,
		Epic
	}
	
	[SerializeField]
	public ArmoryWeaponType type;
	[SerializeField]
	public int range;
	[SerializeField]
	public int luck;
	[SerializeField]
	public GameObject prefab;

	/// <summary>
	/// These public fields of a Serializable class are serialized by Unity even without the
	/// [SerializeField] attribute.
	/// </summary>
	public string lastSpriteName;
	public bool CurrentlyVisibleInEditor;
	public bool hasItem;
	public int level;
}

[Serializable]
public class ArmoryDbArmor : ArmoryDbItem {
	public enum ArmoryArmorType {
		Common,
		Rare,
		Epic
	}
	
	[SerializeField]
	public ArmoryArmorType type;
	[SerializeField]
	public int health;
	[SerializeField]
	public int jump;
	[SerializeField]
	public Material material;

	public string lastSpriteName;
	public bool CurrentlyVisibleInEditor;
	public bool hasItem;
	public int level;
}

[Serializable]
public class ArmoryDbSpecialAttack : ArmoryDbItem {
	[SerializeField]
	public int energyCost;
	[SerializeField]
	public float durationInSeconds;
	[SerializeField]
	public GameObject effect;
	[SerializeField]
	public string animationName;
	[SerializeField]
	public string description;
	[SerializeField]
	public int basePrice;

	public string lastSpriteName;
	public bool CurrentlyVisibleInEditor;
	public bool hasItem;
	public int level;
}
