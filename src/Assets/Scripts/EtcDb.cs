/*
 * Stores two spawnable item lists, obstacles and etc, as a ScriptableObject. InitAll builds a
 * hierarchy of Etc, then the list name, then the item name under the given parent, and hands each
 * item its own parent through Init. DeactivateAll fans out to every item. InitAll pairs GetLists
 * and GetNames by index, so both must keep the same order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dallevex.SpawnSystem;
using UnityEngine;

public class EtcDb : ScriptableObject {
	[SerializeField]
	public EtcItemList obstacles;
	[SerializeField]
	public EtcItemList etc;

	public EtcItem GetEtc (string name)
	{
		// Single throws when no item, or more than one item, has this name.
		return etc.Items.Single (i => i.Name == name);
	}

	private List<EtcItemList> GetLists ()
	{
		var lists = new List<EtcItemList> ();
		lists.Add (obstacles);
		lists.Add (etc);
		return lists;
	}

	private List<string> GetNames ()
	{
		var names = new List<string> ();
		names.Add ("obstacles");
		names.Add ("etc");
		return names;	
	}

	public void DeactivateAll ()
	{
		GetLists ().ForEach (l => l.Items.ForEach (i => i.DeactivateAll ()));
	}

	public void InitAll (Transform parent)
	{
		var etcParent = new GameObject ("Etc").transform;
		etcParent.parent = parent;

		var lists = GetLists ();
		var names = GetNames ();

		for (int i = 0; i < lists.Count; i++) {
			var child = new GameObject (names [i]).transform;
			child.parent = etcParent;

			lists [i].Items.ForEach (item => {
				var otherParent = new GameObject (item.Name).transform;
				otherParent.parent = child;

				item.Init (otherParent);
			});
		}
	}
}

[Serializable]
public class EtcItemList {
	[SerializeField]
	public List<EtcItem> Items;
	[SerializeField]
	public bool ShowInEditor;
}

[Serializable]
public class EtcItem : SpawnableObject
{
	public override GameObject GetGameObject ()
	{
		// Every direct child of the spawned object is switched back on before the object is
		// returned.
		var go = base.GetGameObject ();

		foreach (Transform child in go.transform) {
			child.gameObject.SetActive (true);
		}

		return go;
	}
}
