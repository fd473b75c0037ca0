/*
 * Builds one data record per prefab for persistence. Each prefab's data is deep-cloned, passed
 * through UpdateData, and given the prefab name as its ID if the ID is empty. The result becomes
 * an entry that links prefab to data. AssembleData hands the serialized list to a saver. ApplyData
 * replaces it with loaded records, and LoadData matches them to entries by ID. Changes are
 * announced through onDataChanged and the registered callbacks.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


[System.Serializable]
public class PrefabObjData
{
    /// <summary>
    /// The key used to match saved records to entries.
    /// </summary>
    public string ID;
}

[System.Serializable]
public class PrefabObjEntry<A, B> where A : PrefabObjData where B : PrefabObj<A>
{
    public B prefab;
    public A data;
}

public class PrefabObj<T> : MonoBehaviour where T : PrefabObjData
{
    public T data;
    public virtual T UpdateData(T data)
    {
        // when assembler is called, pass data and add anything additional to it.
        return data;
    }
}

[System.Serializable]
public class PrefabObjList<A, B> : MonoBehaviour, DataInterface where A : PrefabObjData where B : PrefabObj<A>
{
    public string listName;

    public List<B> prefabList;
    public bool runTimeAdjustable;
    public List<PrefabObjEntry<A, B>> entryList;

    /// <summary>
    /// Lookups compare by reference and return null when nothing matches. Only the record currently
    /// linked to an entry is found, never a copy of it.
    /// </summary>
    public A GetDataOfPrefab(B prefab)
    {
        for (int i = 0; i < entryList.Count; i++) { if (entryList[i].prefab == prefab) { return entryList[i].data; } }
        return null;
    }

    public B GetPrefabOfData(A data)
    {
        for (int i = 0; i < entryList.Count; i++) { if (entryList[i].data == data) { return entryList[i].prefab; } }
        return null;
    }

    public PrefabObjEntry<A, B> GetEntryOfData(A data)
    {
        for (int i = 0; i < entryList.Count; i++) { if (entryList[i].data == data) { return entryList[i]; } }
        return null;
    }


    [System.Serializable]
    public class ListData
    {
        public List<A> data;
    }
    public List<A> data;
    public ListData serializedData;

    void Awake()
    {
        PrefabObjAwake();
    }

    void OnDestroy()
    {
        PrefabObjDestroy();
    }

    protected virtual void PrefabObjAwake()
    {
        AssembleDataList();
    }
    protected virtual void PrefabObjDestroy()
    {
        // backup data to persistence
        SaveData();
    }

    /// <summary>
    /// Guards AssembleDataList so it runs only once. Both AssembleData and ApplyData call it first.
    /// </summary>
    public bool assembled { get; set; }
    protected void AssembleDataList()
    {
        if (!assembled)
        {
            assembled = true;
            // Entries are rebuilt from prefabList, so their data starts as fresh clones rather
            // than loaded values.
            entryList = new List<PrefabObjEntry<A, B>>();

            serializedData = new ListData();
            serializedData.data = new List<A>();

            // assemble entry list
            for (int i = 0; i < prefabList.Count; i++)
            {
                PrefabObjEntry<A, B> entry = AddNewEntry(prefabList[i]);
                serializedData.data.Add(entry.data);
            }

            // link up just in case there is any overlap.
            data = serializedData.data;
        }
    }

    protected PrefabObjEntry<A, B> AddNewEntry(B prefab)
    {
        PrefabObjEntry<A, B> entry = new PrefabObjEntry<A, B>();
        entry.prefab = prefab;
        // Cloning leaves the prefab's own data untouched when the entry is later relinked to a
        // loaded record.
        entry.data = prefab.UpdateData(GameUtility.DeepClone(prefab.data));
        if (entry.data.ID == string.Empty) { entry.data.ID = prefab.name; }

        entryList.Add(entry);
        return entry;
    }

    public void AddNewPrefab(B newPrefab)
    {
        AddNewPrefab(newPrefab, false);
    }
    public void AddNewPrefab(B newPrefab, bool allowDuplicates)
    {
        // Ignored unless runTimeAdjustable is set. A prefab that is already listed is skipped
        // unless duplicates are allowed.
        if (!runTimeAdjustable || (prefabList.Contains(newPrefab) && !allowDuplicates)) { return; }

        // may be called before assemble and causes issues, so check for now.
        prefabList.Add(newPrefab);

        // if data is not assembled, it no op and will be included on format.
        if (entryList != null)
        {
            // Before assembly, entryList is null, so only prefabList changes and AssembleDataList
            // picks the prefab up later.
            PrefabObjEntry<A, B> entry = AddNewEntry(newPrefab);
            LoadSingleData(entry);
        }
    }

    protected void LoadData()
    {
        // build new list from serialize list
        List<A> idList = new List<A>();
        // Starts as every entry's current record. Matched records are removed, so the ones left
        // over are entries with no saved counterpart.
        for (int i = 0; i < entryList.Count; i++)
        {
            idList.Add(entryList[i].data);
        }
        bool dirty = false;

        for (int i = 0; i < serializedData.data.Count; i++)
        {
            // check if loaded data is from existing list of data, then reassign reference
            bool found = false;
            for (int j = 0; j < idList.Count; j++)
            {
                // The first ID match wins. If two saved records share an ID, the second finds
                // nothing left to match.
                if (serializedData.data[i].ID == idList[j].ID)
                {
                    // The entry is relinked to the loaded record, so later edits go to the object
                    // that gets saved.
                    GetEntryOfData(idList[j]).data = serializedData.data[i];

                    idList.RemoveAt(j);
                    j--;
                    found = true;
                    break;
                }
            }

            // not found remove loaded data.
            if (!found && !runTimeAdjustable)
            {
                // Saved records with no matching prefab are dropped unless runTimeAdjustable is
                // set. Keeping them lets a prefab added later adopt its record through
                // LoadSingleData.
                serializedData.data.RemoveAt(i);
                dirty = true;
                i--;
            }
        }

        // add the rest
        if (idList.Count > 0)
        {
            // Entries without a saved record add their fresh data, for example a prefab that did
            // not exist at the last save.
            for (int i = 0; i < idList.Count; i++)
            {
                serializedData.data.Add(idList[i]);
            }
            dirty = true;
        }

        // SaveData only raises the change notifications, so listeners save the corrected list.
        if (dirty) { SaveData(); }

        data = serializedData.data;
    }

    protected void LoadSingleData(PrefabObjEntry<A, B> entry)
    {
        bool found = false;
        for (int i = 0; i < serializedData.data.Count; i++)
        {
            // Adopts only a saved record that no other entry already holds. Two prefabs with the
            // same ID therefore each get their own record.
            if (serializedData.data[i].ID == entry.data.ID && GetEntryOfData(serializedData.data[i]) == null)
            {
                entry.data = serializedData.data[i];
                found = true;
                break;
            }
        }
        if (!found) 
        { 
            serializedData.data.Add(entry.data);
            SaveData();
        }

        data = serializedData.data;
    }

    public void SaveData()
    {
        // This does not write data itself. It notifies event subscribers first, then the
        // registered callbacks.
        onDataChanged(this, null);
        dataChangeCallback();
    }

    public event EventHandler onDataChanged = delegate { };
    protected DataInterfaceDelegate dataChangeCallback = delegate { };

    public string Identifier()
    {
        return listName;
    }

    public void AssembleData(List<object> data)
    {
        AssembleDataList();
        data.Add(serializedData);
    }

    public void ApplyData(object data)
    {
        AssembleDataList();
        // Entries must exist before the loaded data replaces the serialized list, because LoadData
        // relinks them against it.
        serializedData = DataPersistence.ApplyData(serializedData, data);
        LoadData();
    }

    public void RegisterDataChange(DataInterfaceDelegate callback)
    {
        dataChangeCallback += callback;
    }

    public void UnRegisterDataChange(DataInterfaceDelegate callback)
    {
        dataChangeCallback -= callback;
    }
}
