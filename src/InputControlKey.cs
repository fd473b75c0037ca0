/*
 * Polls the keyboard for every key some handler registered. It passes each press, hold and release
 * to handlers from the highest priority down, until one returns true. Handlers live in a static
 * list kept in ascending priority order. registeredKeys counts the handlers that use each key, so
 * allkeys holds only the keys still in use. Each Update first drops handlers whose caller object
 * was destroyed and releases their key counts, then dispatches.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputControlKey : BaseManager<InputControlKey>
{
	protected static List<InputControlKeyHandler> handlers;
	protected static Dictionary<KeyCode,int> registeredKeys;//refcounts
	/// <summary>
	/// A snapshot of registeredKeys' keys, rebuilt on every add or remove, so the poll loop never
	/// iterates the dictionary.
	/// </summary>
	protected static List<KeyCode> allkeys;

	void Awake()
	{
		StayAlive();
		if(handlers == null)
			handlers = new List<InputControlKeyHandler>();
	}

	public static InputControlKeyHandler RegisterKeyHandler(MonoBehaviour caller, List<KeyCode> usedKeys, KeyDelegate keyInputDown)
	{
		return RegisterKeyHandler(caller, usedKeys, keyInputDown, null, null);
	}

	public static InputControlKeyHandler RegisterKeyHandler(MonoBehaviour caller,List<KeyCode> usedKeys, KeyDelegate keyInputDown, int inputPriority)
	{
		return RegisterKeyHandler(caller, usedKeys, keyInputDown, null, null, inputPriority);
	}

	public static InputControlKeyHandler RegisterKeyHandler(MonoBehaviour caller, List<KeyCode> usedKeys, KeyDelegate keyInputDown, KeyDelegate keyInput, KeyDelegate keyInputUp)
	{
		return RegisterKeyHandler(caller, usedKeys, keyInputDown, keyInput, keyInputUp, 0);
	}

	public static InputControlKeyHandler RegisterKeyHandler(MonoBehaviour caller, List<KeyCode> usedKeys, KeyDelegate keyInputDown, KeyDelegate keyInput, KeyDelegate keyInputUp, int inputPriority)
	{
		InputControlKeyHandler handler = new InputControlKeyHandler(caller.gameObject, usedKeys, keyInputDown, keyInput, keyInputUp, inputPriority);
		
		if(handlers == null)
			handlers = new List<InputControlKeyHandler>();
		
		// Stops at the first handler with a higher priority, so a new handler goes after existing
		// ones of equal priority. With priorities 0, 0, 5, a new 0 is inserted at index 2. Because
		// dispatch runs from the end, it is asked before the older 0s.
		int i;
		for(i = 0; i < handlers.Count; i++)
		{
			if(handlers[i].inputPriority > handler.inputPriority)
				break;
		}
		handlers.Insert(i,handler);

		AddRegisteredKeys(usedKeys);

		return handler;
	}

	protected static void AddRegisteredKeys(List<KeyCode> usedKeys)
	{
		if(registeredKeys == null)
			registeredKeys = new Dictionary<KeyCode, int>();

		// A key listed twice counts twice, which matches the two decrements it gets on removal.
		foreach(KeyCode kc in usedKeys)
		{
			if(registeredKeys.ContainsKey(kc))
				registeredKeys[kc]++;
			else
				registeredKeys.Add(kc, 1);
		}
		allkeys = new List<KeyCode>(registeredKeys.Keys);
	}

	protected static void RemoveRegisteredKeys(List<KeyCode> usedKeys)
	{
		if(registeredKeys != null)
		{
			foreach(KeyCode kc in usedKeys)
			{
				registeredKeys[kc]--;
				if(registeredKeys[kc] <= 0)
					registeredKeys.Remove(kc);
				
			}
			allkeys = new List<KeyCode>(registeredKeys.Keys);
		}
	}

	void Update()
	{
		InputUpdate();
	}

	protected void InputUpdate()
	{
		if(handlers == null)return;

		for(int i = 0; i < handlers.Count; i++)
		{
			// In Unity a destroyed object compares equal to null, so this catches callers
			// destroyed without unregistering. The i-- keeps the next handler from being skipped.
			if(handlers[i].caller == null)
			{
				RemoveRegisteredKeys(handlers[i].usedKeys);
				handlers.RemoveAt(i);
				i--;
			}
		}


		if(allkeys != null)
		{
			for(int i = 0; i < allkeys.Count; i++)
			{
				KeyCode key = allkeys[i];
				if(Input.GetKey(key))
				{
					// A handler returning true consumes the event, while false passes it down.
					// Hold, press and release dispatch separately, so one can be consumed while
					// another is not.
					for(int j = handlers.Count-1;j>=0;j--)
					{
						if(handlers[j].KeyInput(key))
							break;			
					}
				}
				if(Input.GetKeyDown(key))
				{
					for(int j = handlers.Count-1;j>=0;j--)
					{
						if(handlers[j].KeyInputDown(key))
							break;	
					}
				}
				if(Input.GetKeyUp(key))
				{
					for(int j = handlers.Count-1;j>=0;j--)
					{
						if(handlers[j].KeyInputUp(key))
							break;	
					}
				}
			}
		}
	}
}

[System.Serializable]
public class InputControlKeyHandler
{
	public int inputPriority;
	
	public InputControlKeyHandler(GameObject caller, List<KeyCode> usedKeys, KeyDelegate keyInputDown, KeyDelegate keyInput, KeyDelegate keyInputUp, int inputPriority)
	{
		this.caller = caller;
		this.usedKeys = usedKeys;
		this.keyInputDown = keyInputDown;
		this.keyInput = keyInput;
		this.keyInputUp = keyInputUp;
		this.inputPriority = inputPriority;
	}
	
	public GameObject caller{get;private set;}
	public List<KeyCode> usedKeys{get;private set;}
	public KeyDelegate keyInputDown{get;private set;}
	public KeyDelegate keyInput{get;private set;}
	public KeyDelegate keyInputUp{get;private set;}
	

	
	public bool KeyInputDown(KeyCode k)
	{
		if(keyInputDown != null && usedKeys.Contains(k))
			return keyInputDown(k);
		return false;
	}
	
	public bool KeyInput(KeyCode k)
	{
		if(keyInput != null && usedKeys.Contains(k))
			return keyInput(k);
		return false;
	}
	
	public bool KeyInputUp(KeyCode k)
	{
		if(keyInputUp != null && usedKeys.Contains(k))
			return keyInputUp(k);
		return false;
	}
}
