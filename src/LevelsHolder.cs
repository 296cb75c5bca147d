using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Asset list of level strings.
/// </summary>
[System.Serializable]
public class LevelsHolder : ScriptableObject {
	public List<string> levels = new List<string>();
}
