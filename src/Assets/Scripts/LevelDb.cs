/*
 * ScriptableObject asset holding the list of spawn system levels.
 */
using System.Collections.Generic;
using Dallevex.SpawnSystem;
using UnityEngine;

public class LevelDb : ScriptableObject {
	[SerializeField]
	public List<Dallevex.SpawnSystem.Level> levels;
}
