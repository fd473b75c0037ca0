/*
 * Writes DataFile objects as binary files in one save folder and reads them back. Each loaded file
 * is kept in memory, so later requests for the same type and name share one object. Every saved
 * file's name and deletable flag go into a separate index file. DeletePersistence uses that index
 * to delete deletable files on disk and then notifies every in-memory file. Awake must run first,
 * because GetDataFile and Save need the live instance and Save records into the index that Awake
 * loads.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class DataPersistence : BaseManager<DataPersistence>
{
    /// <summary>
    /// Index entry for one saved file. It lets deletion reach files that were not loaded in this
    /// session.
    /// </summary>
    [Serializable]
    public class SimpleFile
    {
        public string fileName;
        public bool deletable;
    }

	[Serializable]
	public class DataPersistenceFile : DataFile
	{
		public List<SimpleFile> savedFileBasics;

        protected override string GetFileName()
        {
            return "DataPersistence";
        }

        protected override bool GetDeletable()
        {
            // Not deletable, so NotifyFileDeletion never raises dataDeleted for the index.
            return false;
        }
    }

    protected List<DataFile> dataObjects; //A list of our current data in memory. When our current save is erased, actual files are deleted and our certain data files such as options, and maybe our local leaderboards are kept
    protected DataPersistenceFile savedDataFiles;

    void Awake()
	{
        StayAlive();
        if(instance.dataObjects == null)
        {
            instance.dataObjects = new List<DataFile>();
        }

        // Loads the index through the same cache, so it also sits in dataObjects.
        savedDataFiles = GetDataFile<DataPersistenceFile>();

        if(savedDataFiles.savedFileBasics == null)
        {
            savedDataFiles.savedFileBasics = new List<SimpleFile>();
        }
	}
	
	public static T GetDataFile<T>() where T : DataFile, new()
    {
        return GetDataFile<T>(null);
    }

    /// <summary>
    /// Returns a cached object that matches the type and file name. The name comes from dataObj, or
    /// from a new T when dataObj is null. Otherwise it loads the object and caches it. A passed
    /// dataObj is also the content kept when no readable file exists, which is how
    /// DataFileHandler's Data keeps its name on a first run.
    /// </summary>
    public static T GetDataFile<T>(T dataObj) where T : DataFile, new()
    {
        //If we have data in memory we can obtain it with out loading it
        if(instance == null)
        {
            // Returns null when no DataPersistence exists yet.
            return null;
        }

        if(instance.dataObjects == null)
        {
            instance.dataObjects = new List<DataFile>();
        }

        // A new T is made only to ask the subclass for its file name.
        string fileName = dataObj != null ? dataObj.fileName : new T().fileName;
        for(int c = 0; c < instance.dataObjects.Count; c++)
        {
            DataFile savedFile = instance.dataObjects[c];
            if(GameUtility.IsOfType(savedFile.GetType(), typeof(T)) && savedFile.fileName == fileName)
            {
                return (T)savedFile;
            }
        }

        //else load the data
        T output = Load<T>(dataObj);
        instance.dataObjects.Add(output);

        return output;
    }

    /// <summary>
    /// Starts from dataObj, or a new T, and replaces it with the deserialized object only when the
    /// file exists and reads as T. Otherwise the starting object is returned unchanged.
    /// </summary>
    protected static T Load<T>(T dataObj) where T : DataFile, new()
    {
        if(dataObj == null)
        {
            dataObj = new T();
        }

        string filePath = GetFilePath(dataObj.fileName);		
		if(File.Exists(filePath))
		{			
			FileStream file = File.Open(filePath, FileMode.OpenOrCreate);
		
			try
			{
				BinaryFormatter bf = new BinaryFormatter();
				// A file holding another type makes this cast throw, which also lands in the
				// catch.
				dataObj = (T)bf.Deserialize(file);
            }
			catch(Exception)
			{
				Debug.Log("Loading failed for file: " + dataObj.fileName);
				// The unreadable file is kept aside, so saving the new data does not lose it.
				file.Close();
				File.Copy(filePath, filePath + ".bak", true);
			}

			file.Close();
        }

        return dataObj;
    }

    /// <summary>
    /// Stamps lastSave before serializing, so the written data carries its own save time.
    /// </summary>
    public static void Save(DataFile dataObject)
    {
        // With no instance, nothing is written and the index is not updated.
        if(instance == null)
        {
            return;
        }

        string filePath = GetFilePath(dataObject.fileName);
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(filePath, FileMode.OpenOrCreate);

        dataObject.lastSave = System.DateTime.Now;

        try
        {
            bf.Serialize(file, dataObject);
        }
        finally
        {
            // The stream is closed even when serializing throws. The exception still leaves Save,
            // so RememberSavedFile is skipped.
            file.Close();
        }

        instance.RememberSavedFile(dataObject);

        if(Debug.isDebugBuild || Application.isEditor)
        {
            Debug.Log("Saved file: " + dataObject.fileName);
        }
    }

    protected void RememberSavedFile(DataFile dataObject)
    {
        if(savedDataFiles.savedFileBasics == null)
        {
            savedDataFiles.savedFileBasics = new List<SimpleFile>();
        }

        // Saving the index calls back into this method. This check stops that call, and it also
        // keeps the index out of its own list. The index is saved only when an entry is new or its
        // deletable flag changed.
        if(dataObject != savedDataFiles)
        {
            bool needsSave = false;

            //Do we know about this save file
            SimpleFile savefile = null;
            for(int f = 0; f < savedDataFiles.savedFileBasics.Count; f++)
            {
                if(savedDataFiles.savedFileBasics[f].fileName == dataObject.fileName)
                {
                    savefile = savedDataFiles.savedFileBasics[f];
                    if(savefile.deletable != dataObject.deleteable)
                    {
                        needsSave = true;
                        savefile.deletable = dataObject.deleteable;
                    }
                    break;
                }
            }

            if(savefile == null)
            {
                needsSave = true;
                savefile = new SimpleFile();
                savefile.fileName = dataObject.fileName;
                savefile.deletable = dataObject.deleteable;
                savedDataFiles.savedFileBasics.Add(savefile);
            }

            if(needsSave)
            {
                savedDataFiles.Save();
            }
        }
    }

    /// <summary>
    /// In the Windows or Mac editor, files go to a SaveGames folder under Application.dataPath,
    /// which is created on demand. Elsewhere they go to persistentDataPath. Example: the name
    /// options becomes that folder plus options.dat.
    /// </summary>
    protected static string GetFilePath(string fileName)
    {
		string path = Application.persistentDataPath;
		if(Application.platform == RuntimePlatform.WindowsEditor || Application.platform == RuntimePlatform.OSXEditor)
		{
			path = Application.dataPath + Path.DirectorySeparatorChar + "SaveGames";
			
			DirectoryInfo dirInfo = new DirectoryInfo(Application.dataPath);	
			if(dirInfo.GetDirectories("SaveGames").Length == 0)
			{
				Directory.CreateDirectory(path);
			}
		}
        return path + Path.DirectorySeparatorChar + fileName + ".dat";
    }

    /// <summary>
    /// Deletes on disk every file the index marks deletable, including files not loaded this
    /// session. It then calls NotifyFileDeletion on every in-memory file. The objects stay in
    /// dataObjects and the index entries stay in place.
    /// </summary>
    public static void DeletePersistence()
    {
        //Assures that save file basic data exists
        if(instance.savedDataFiles.savedFileBasics == null)
        {
            instance.savedDataFiles.savedFileBasics = new List<SimpleFile>();
        }

        //Remove the saved files, just not for example options
        for(int i = 0; i < instance.savedDataFiles.savedFileBasics.Count; i++)
        {
            if(instance.savedDataFiles.savedFileBasics[i].deletable)
            {
                File.Delete(GetFilePath(instance.savedDataFiles.savedFileBasics[i].fileName));
            }
        }

        //Notify change in file data
        for(int i = 0; i < instance.dataObjects.Count; i++)
        {
            instance.dataObjects[i].NotifyFileDeletion();
        }
    }

	/// <summary>
	/// Passes each stored item to the interface in stored order. A null list does nothing.
	/// </summary>
	public static void ApplyAllData(DataInterface dataInterface, List<object> applyData)
	{
		if(applyData != null)
		{
			for(int i = 0; i < applyData.Count; i++)
			{
				dataInterface.ApplyData(applyData[i]);
			}
		}
	}

	/// <summary>
	/// Returns data as T when GameUtility.IsOfType accepts its type, and otherwise returns original
	/// unchanged.
	/// </summary>
	public static T ApplyData<T>(T original, object data)
	{
		if(GameUtility.IsOfType(data, typeof(T)))
		{
			original = (T)data;
		}
		return original;
	}
}
