using System;
using UnityEngine;

namespace MBS {

#region UnityCML

/// <summary>
///  
/// UnityCML extends CMLBase to load and save CML data
/// with Unity's resources and PlayerPrefs.
///
/// </summary>   
public class UnityCML<T>: CMLBase<T> where T : CMLDataBase,  new() {

	//Constructors

	public UnityCML () {
		base.Initialize();
	}

	public UnityCML (string filename) {

		//if filename empty then use base function to
		//initialize classes and return
		if(filename != String.Empty) {
			//Load a config file if we can...
			if(!LoadFile(filename)) {
				//load failed, initialize empty file
				Initialize();
			}
		} else {
			base.Initialize();
		}
	}

	// Load a config file from UnityPlayerPrefs collection of CML config files.
	// UnityPlayerPrefs is a platform independent collection of key = value pairs
	// Typically its a win registry on windows machines, passed in as PrefName
	// Return true on sucessful load.
	public virtual bool Load(string PrefName) {
		// A stored empty string counts the same as a missing key.
		string config_file = PlayerPrefs.GetString(PrefName, String.Empty);
		if(config_file == String.Empty) {
			return false;
		}
		return Parse(config_file);
	}

	// Load MBS CML file from Unity's built in file/resource loader
	// Return true on sucessful load
	public virtual bool LoadFile(string filename) {
		// filename is a path under a Resources folder, without the extension.
		TextAsset textAsset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
		if(null != textAsset) {
			return Parse(textAsset.text);
		}
		return false;
	}

	// Save a CML object to PlayerPrefs.
	// UnityPlayerPrefs is a platform independent key = value store - *not* a file.
	// We can use LoadFile in addition if we need to get our data from the built in file loader
	// Otherwise this function allows for small amounts of data to be saved between program runs.
	//
	// This method is fast and is used to save small amounts of data to registry.
	// On some platforms the amount of data that can be saved may be limited.
	// Return true on success.
	public virtual bool Save(string PrefName, bool include_id = true) {
		// PlayerPrefs writes to disk on quit or on PlayerPrefs.Save, so a crash before then can
		// lose this value. This method always returns true.
		PlayerPrefs.SetString(PrefName, ToString(include_id));
		return true;
	}


	//End of Unity Config class:
}
#endregion

#region cml
public class CML : UnityCML<CMLData> {
	public CML () : base() {
		//Do nothing
	}
}
#endregion

}
