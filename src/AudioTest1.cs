/*
 * Holds a serialized AudioSource and has an empty Start.
 */
using UnityEngine;
using UnityEngine.Networking;
using SimpleJSON;

public class AudioTest1 : MonoBehaviour
{
	#region Fields
	[SerializeField] private AudioSource source = default;
	#endregion

	// Use this for initialization
	void Start ()
	{
		
	}
}
