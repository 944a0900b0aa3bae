using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A row of blocks: shows a given number of copies of its template child, which itself stays
/// hidden. Copies are made as needed and kept for reuse.
/// </summary>
public class Duplicator : MonoBehaviour {
	[SerializeField] private GameObject template;

	private List<GameObject> copies = new List<GameObject>();

	/// <summary>
	/// A count of 0 or less shows no blocks.
	/// </summary>
	public void Init(int n) {
		template.SetActive(false);
		while (copies.Count < n) {
			GameObject copy = Instantiate(template);
			copy.transform.SetParent(transform, false);
			copies.Add(copy);
		}
		for (int i = 0; i < copies.Count; i++) {
			copies[i].SetActive(i < n);
		}
	}
}
