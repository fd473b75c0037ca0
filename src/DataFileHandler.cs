/*
 * Stores a set of DataInterface objects in one named save file. Awake subscribes DataChanged on
 * the listed interfaces, then loads the file through DataPersistence. Stored values are pushed
 * into matching interfaces, and interfaces with no stored values have their current data
 * collected. Any change sets shouldSave, and LateUpdate writes at most once per saveIntervalTime.
 * Quitting saves once and blocks later saves. Calls on a handler that is not the
 * AutoInstancer-resolved instance are forwarded to that instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

//Some kind of DataHandler, that deals with resaving and regenerating new data when there has been an update.
public class DataFileHandler : AutoInstanceObj<DataFileHandler>
{
	[Serializable]
	public class Data : DataFile
	{
		public string name;
		/// <summary>
		/// Stored data per interface, matched by each interface's Identifier().
		/// </summary>
		public DataContainerList<DataInterface> interfaces;

		protected override string GetFileName()
		{
			return name;
		}
	}

	public Data file;
	/// <summary>
	/// Set after the first load so LoadData reads the file only once.
	/// </summary>
	protected bool loaded;

	//A list of objects that holds all our interfaces
	public List<MonoBehaviour> interfaceObjects;
	protected List<DataInterface> interfaces;

	protected bool appQuit;
	protected bool shouldSave;

	public float saveIntervalTime;
	protected float saveTimer;

	public bool assembled{get;protected set;}

	void Awake()
	{
		DontDestroyOnLoad(gameObject);
		AssembleList();
		LoadData();
	}

	void OnApplicationQuit()
	{
		file.Save();
		// Saves immediately on quit, and appQuit makes SavingAllowed false so LateUpdate does not
		// write again.
		shouldSave = false;
		appQuit = true;
	}

	void OnDestroy()
	{
		for(int i = 0; i < interfaces.Count; i++)
		{
			interfaces[i].UnRegisterDataChange(DataChanged);
		}
	}

	protected void AssembleList()
	{
		if(!assembled)
		{
			assembled = true;
			interfaces = new List<DataInterface>();

			if(interfaceObjects != null)
			{
				for(int c = 0; c < interfaceObjects.Count; c++)
				{
					DataInterface intf = (DataInterface)interfaceObjects[c];
					if(intf != null)
					{
						intf.RegisterDataChange(DataChanged);

						interfaces.Add(intf);
					}
					else
					{
						Debug.LogWarning("Warning: Non-DataInterface obj within DataFileComp " + gameObject.name);
					}
				}
			}
		}
	}

	public void LoadData()
	{
		// Forwarding makes only the resolved handler touch the file and its interface list.
		if(instance != this)
		{
			instance.LoadData();
			return;
		}

		// Skips the load when there is no file name or the file is already loaded.
		if(file == null || file.name == string.Empty || loaded)
		{
			return;
		}

		//Probably unnecessary
		if(interfaces == null)
		{
			interfaces = new List<DataInterface>();
		}

		//Get data file
		file = DataPersistence.GetDataFile(file);

		//load data 
		file.interfaces = DataContainerList<DataInterface>.LoadData(file.interfaces, interfaces);
		// Set after this load and stored with the file, so later LoadData passes keep containers
		// whose interface has not registered yet.
		file.interfaces.doNotClean = true;

		//Make sure to save data
		shouldSave = true;

		loaded = true;
	}

	public void AddDataInterface(DataInterface intf)
	{
		if(instance != this)
		{
			instance.AddDataInterface(intf);
			return;
		}

		//Check for nulls
		if(interfaces == null)
		{
			interfaces = new List<DataInterface>();
		}

		if(interfaceObjects == null)
		{
			interfaceObjects = new List<MonoBehaviour>();
		}

		AssembleList();

		// A repeat registration returns here, so DataChanged is subscribed only once per
		// interface.
		if(interfaces.Contains(intf)) return;

		//Load new data
		intf.RegisterDataChange(DataChanged);
		interfaces.Add(intf);

		interfaceObjects.Add((MonoBehaviour)intf);
		// Relies on LoadData having created file.interfaces. It restores saved values for this
		// identifier, or stores the interface's current values if none exist.
		file.interfaces.LoadSingleData(intf); //update save file

		shouldSave = true;
	}

	public virtual bool SavingAllowed()
	{
		return !appQuit && saveTimer <= 0;
	}

	void DataChanged()
	{
		shouldSave = true;
	}

	void LateUpdate()
	{
		// Example: with saveIntervalTime 5, a change 2 seconds after a save waits about 3 more
		// seconds, and every change in between goes into that single save.
		if(saveTimer > 0)
		{
			saveTimer -= Time.deltaTime;
		}

		if(shouldSave && SavingAllowed())
		{
			shouldSave = false;
			saveTimer = saveIntervalTime;
			file.Save();
		}
	}
}
