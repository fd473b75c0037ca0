/*
 * Sends DataInterface registrations to a DataFileHandler for each file name, using the lower-cased
 * name as the key. Handlers on this object are indexed on first use. An unknown name gets a new
 * handler on its own GameObject, which is loaded before the interface is added.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataFileManager : BaseManager<DataFileManager>
{
	public Dictionary<string, DataFileHandler> fileHandlers;
	public float saveIntervalTime;

	void Awake()
	{
		StayAlive();
		InitDataFileManager();
	}

	protected void InitDataFileManager()
	{
		if(fileHandlers == null)
		{
			fileHandlers = new Dictionary<string, DataFileHandler>();
			DataFileHandler[] components = gameObject.GetComponents<DataFileHandler>();
			for(int i = 0; i < components.Length; i++)
			{
				string fileName = components[i].file.name.ToLower();
				// When two handlers share a name that differs only in case, the first one found is
				// kept.
				if(!fileHandlers.ContainsKey(fileName))
				{
					fileHandlers.Add(fileName, components[i]);
				}
			}
		}
	}

	public void AddDataInterface(string fileName, DataInterface intf)
	{
		InitDataFileManager();

		string saveFileName = fileName.ToLower();
		if(fileHandlers.ContainsKey(saveFileName))
		{
			fileHandlers[saveFileName].AddDataInterface(intf);
		}
		else
		{
			// AddComponent runs the new handler's Awake while file is still null, so that load
			// does nothing. LoadData is called again below once the name is set.
			DataFileHandler newFile = new GameObject(fileName).AddComponent<DataFileHandler>();
			newFile.file = new DataFileHandler.Data();
			newFile.file.name = fileName;
			newFile.saveIntervalTime = saveIntervalTime;

			newFile.LoadData();
			newFile.AddDataInterface(intf);
			
			fileHandlers.Add(saveFileName, newFile);
		}
	}
}
