using System;
using System.Collections.Generic;

[Serializable]
public class DataContainerList<T> where T : DataInterface
{
	public List<DataContainer<T>> dataList;
	public bool doNotClean;

	public static DataContainerList<T> LoadData(DataContainerList<T> self, List<T> dataInterfaces)
	{
		if(self == null)
		{
			self = new DataContainerList<T>();
		}
		self.LoadData(dataInterfaces);
		return self;
	}

	public void LoadData(List<T> dataInterfaces)
	{
		if(dataList == null)
		{
			dataList = new List<DataContainer<T>>();
		}

		//For each data container we have if it's not required then remove it, otherwise load data.
		//When we load the data it's added to a list. Check all the interfaces against that list. If they don't exist then create one

		List<int> loadedInterfaces = new List<int>();
		for(int c = 0; c < dataList.Count; c++)
		{
			DataContainer<T> data = dataList[c];

			bool foundInterface = false;
			for(int i = 0; i < dataInterfaces.Count; i++)
			{
				if(!loadedInterfaces.Contains(i)) //If we have not already loaded data for this interface
				{
					if(dataInterfaces[i].Identifier() == data.identifier) //If we found a possible interface
					{
						data.LoadData(dataInterfaces[i]);
						foundInterface = true;
						loadedInterfaces.Add(i);
						break;
					}
				}
			}

			//Should this data be removed
			if(!foundInterface && !doNotClean)
			{
				dataList.RemoveAt(c);
				// Steps back so the element that shifts into slot c is not skipped.
				c--;
			}
		}

		//Save all the there were not present
		if(dataInterfaces.Count > loadedInterfaces.Count)
		{
			for(int i = 0; i < dataInterfaces.Count; i++)
			{
				if(!loadedInterfaces.Contains(i))
				{
					DataContainer<T> data = new DataContainer<T>();
					dataList.Add(data);
					data.LoadData(dataInterfaces[i]);
				}
			}
		}
	}

	public void LoadSingleData(T dataInterface)
	{
		if(dataList == null)
		{
			dataList = new List<DataContainer<T>>();
		}

		bool interfaceLoaded = false;
		for(int c = 0; c < dataList.Count; c++)
		{
			DataContainer<T> data = dataList[c];
			
			// Only the first container with a matching identifier is loaded.
			if(dataInterface.Identifier() == data.identifier) //If we found a possible interface
			{
				data.LoadData(dataInterface); 
				interfaceLoaded = true;
				break;
			}
		}

		if(!interfaceLoaded)
		{
			var container = new DataContainer<T>();
			dataList.Add(container);
			container.LoadData(dataInterface);
		}
	}
}

[Serializable]
public class DataContainer<T> where T : DataInterface
{
	public List<object> data;
	public string identifier;

	public static DataContainer<T> LoadData(DataContainer<T> self, T dataInterface)
	{
		if(self == null)
		{
			self = new DataContainer<T>();
		}
		self.LoadData(dataInterface);
		return self;
	}

	public void LoadData(T dataInterface)
	{
		identifier = dataInterface.Identifier();
		// An empty container records the interface's current state; otherwise the stored values
		// are pushed back into the interface.
		if(data == null)
		{
			data = new List<object>();
			dataInterface.AssembleData(data);
		}
		else
		{
			DataPersistence.ApplyAllData(dataInterface, data);
		}
	}
}
