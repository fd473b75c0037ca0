/*
 * Base class for serializable save data. Subclasses give the file name and say whether it may be
 * wiped, and Save passes the object to DataPersistence to write.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

[Serializable]
public abstract class DataFile
{
	public DateTime lastSave;

	/// <summary>
	/// Putting NonSerialized on the backing field keeps subscribers out of the binary file.
	/// </summary>
	[field: NonSerialized]
	public event EventHandler dataDeleted = delegate { };

	//Save name
	public string fileName
	{
		get
		{
			return GetFileName();
		}
	}

	public bool deleteable
	{
		get
		{
			return GetDeletable();
		}
	}

	public void NotifyFileDeletion()
	{
		if(deleteable)
		{
			dataDeleted?.Invoke(this, null);
		}
	}

	protected virtual bool GetDeletable()
	{
		return true;
	}

	protected abstract string GetFileName();

	public void Save()
	{
		DataPersistence.Save(this);
	}
}
