/*
 * On Awake, registers every DataInterface component on this object with the assigned file handler.
 */
using UnityEngine;

public class DataFileAdder : MonoBehaviour
{
	public DataFileHandler fileHandler;

	void Awake()
	{
		DataInterface[] dataInterface = gameObject.GetComponents<DataInterface>();
		for(int i = 0; i < dataInterface.Length; i++)
		{
			fileHandler.AddDataInterface(dataInterface[i]);
		}
	}
}
