/*
 * Checks saving across simulated restarts. DataPersistence hands out one instance per DataFile
 * type, Save writes it as name.dat under Application.persistentDataPath, and NextRun wipes objects
 * and static registries while leaving the files so the next GetDataFile reads them back. The
 * handler, adder and manager tests check that game data interfaces are written on a first step, on
 * a timer and at quit, and are given back when registered again. The last test drives the
 * list-matching rules directly on in-memory data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Saved data files and the handlers that save the game's data interfaces, across runs.
/// </summary>
public class DataTests : EngineTest
{
	[Serializable]
	class Progress : DataFile
	{
		public int level;
		protected override string GetFileName() { return "Progress"; }
	}

	/// <summary>
	/// Options opts out of deletion, so DeletePersistence keeps its file and does not raise its
	/// dataDeleted.
	/// </summary>
	[Serializable]
	class Options : DataFile
	{
		public float volume = 1f;
		protected override string GetFileName() { return "Options"; }
		protected override bool GetDeletable() { return false; }
	}

	string FilePath(string name)
	{
		// Built to match where saved files are expected, so the tests can check, delete or corrupt
		// them on disk.
		return Path.Combine(Application.persistentDataPath, name + ".dat");
	}

	/// <summary>
	/// The app quits and starts again: every object and the scripts' static state go, the files
	/// stay.
	/// </summary>
	static void NextRun()
	{
		// Every object goes, and the two static registries are emptied, so nothing from the
		// previous run can be found. A new DataPersistence stands in for the one made at startup.
		Engine.Reset();
		Singleton.singletons.Clear();
		AutoInstancer.instances.Clear();
		Make<DataPersistence>();
	}

	/// <summary>
	/// The handler is built inactive so that its file name, interfaces and 1 s save interval are
	/// set before it activates.
	/// </summary>
	static DataFileHandler Handler(params MonoBehaviour[] interfaceObjects)
	{
		GameObject go = new GameObject("SettingsFile");
		go.SetActive(false);
		DataFileHandler handler = go.AddComponent<DataFileHandler>();
		handler.file = new DataFileHandler.Data { name = "Settings" };
		handler.interfaceObjects = interfaceObjects.ToList();
		handler.saveIntervalTime = 1f;
		go.SetActive(true);
		return handler;
	}

	[Fact]
	public void S5_DataFilesSaveLoadOnTheNextRunAndDeleteOnlyDeletables()
	{
		Make<DataPersistence>();
		Progress progress = DataPersistence.GetDataFile<Progress>();
		Assert.Same(progress, DataPersistence.GetDataFile<Progress>());
		bool progressDeleted = false, optionsDeleted = false;
		progress.dataDeleted += (s, e) => progressDeleted = true;   // a listener is not saved
		progress.level = 3;
		progress.Save();
		Options options = DataPersistence.GetDataFile<Options>();
		options.volume = 0.5f;
		options.Save();

		NextRun();
		progress = DataPersistence.GetDataFile<Progress>();
		options = DataPersistence.GetDataFile<Options>();
		Assert.Equal(3, progress.level);
		Assert.Equal(0.5f, options.volume);
		// savedFileBasics lists each saved file by name and deletable flag, in the order they were
		// first saved.
		List<DataPersistence.SimpleFile> saved = DataPersistence.GetDataFile<DataPersistence.DataPersistenceFile>().savedFileBasics;
		Assert.Equal(new[] { "Progress True", "Options False" }, saved.Select(f => f.fileName + " " + f.deletable));

		// The loaded files have no listeners yet.
		DataPersistence.DeletePersistence();
		// Subscribing only now shows that a delete raises dataDeleted on the deletable Progress
		// and stays silent for Options.
		progress.dataDeleted += (s, e) => progressDeleted = true;
		options.dataDeleted += (s, e) => optionsDeleted = true;
		DataPersistence.DeletePersistence();
		Assert.True(progressDeleted);
		Assert.False(optionsDeleted);
		Assert.False(File.Exists(FilePath("Progress")));
		Assert.True(File.Exists(FilePath("Options")));

		// After a restart, the deleted Progress comes back new with level 0, while Options keeps
		// 0.5.
		NextRun();
		Assert.Equal(0, DataPersistence.GetDataFile<Progress>().level);
		Assert.Equal(0.5f, DataPersistence.GetDataFile<Options>().volume);
	}

	[Fact]
	public void AnUnreadableFileLoadsAsNewAndIsKeptAside()
	{
		File.WriteAllText(FilePath("Progress"), "not a save");
		Make<DataPersistence>();
		Progress progress = DataPersistence.GetDataFile<Progress>();
		Assert.NotNull(progress);
		Assert.Equal(0, progress.level);
		// Saving over an unreadable file first keeps the old content beside it as a .bak file.
		progress.Save();
		Assert.Equal("not a save", File.ReadAllText(FilePath("Progress") + ".bak"));
	}

	[Fact]
	public void S6_HandlerSavesSoundGroupsAtIntervalsAndOnQuitAndGivesThemBack()
	{
		Make<DataPersistence>();
		GameSoundManager manager = SoundTests.Manager();
		GameSoundGroup sfx = manager.prefabList[1];
		Handler(manager);
		// The first frame writes the settings file even without any change.
		Engine.Step();
		Assert.True(File.Exists(FilePath("Settings")));

		// A change is saved once saveIntervalTime (1 s) has passed since the last save.
		File.Delete(FilePath("Settings"));
		manager.CheckLoaded(sfx);
		sfx.volume = 0.3f;
		manager.SaveData();
		// Half a second after SaveData is too soon; at 1.1 s the interval has passed.
		Seconds(0.5f);
		Assert.False(File.Exists(FilePath("Settings")));
		Seconds(0.6f);
		Assert.True(File.Exists(FilePath("Settings")));

		File.Delete(FilePath("Settings"));
		sfx.pitch = 2f;
		// Quitting writes at once. The pitch change had no SaveData call, yet it is still stored.
		Application.Quit();
		Assert.True(File.Exists(FilePath("Settings")));

		NextRun();
		manager = SoundTests.Manager();
		Handler(manager);
		// Registering a handler on the new run gives the saved volume and pitch back to the
		// matching group.
		GameSoundGroupData data = manager.GetDataOfPrefab(manager.prefabList[1]);
		Assert.Equal(0.3f, data.volume);
		Assert.Equal(2f, data.pitch);
	}

	/// <summary>
	/// A second saved list, of one entry.
	/// </summary>
	static PrefabObjList<GameSoundGroupData, GameSoundGroup> Levels()
	{
		GameObject go = new GameObject("Levels");
		go.SetActive(false);
		PrefabObjList<GameSoundGroupData, GameSoundGroup> levels = go.AddComponent<PrefabObjList<GameSoundGroupData, GameSoundGroup>>();
		levels.listName = "Levels";
		levels.prefabList = new List<GameSoundGroup> { Engine.CreatePrefab("Level1").AddComponent<GameSoundGroup>() };
		go.SetActive(true);
		return levels;
	}

	[Fact]
	public void DataFileAdderAndDataFileManagerSaveEachFileAndGiveItBack()
	{
		Make<DataPersistence>();
		DataFileHandler handler = Handler();
		GameSoundManager prefab = SoundTests.ManagerPrefab();
		// The adder on the prefab ties each instance to the handler, so the copy's volume ends up
		// in Settings without a direct call.
		prefab.gameObject.AddComponent<DataFileAdder>().fileHandler = handler;
		GameSoundManager manager = UnityEngine.Object.Instantiate(prefab);
		manager.CheckLoaded(manager.prefabList[1]);
		manager.prefabList[1].volume = 0.3f;
		PrefabObjList<GameSoundGroupData, GameSoundGroup> levels = Levels();
		levels.data[0].volume = 0.7f;
		// Registered under the file name Progress; one step writes it.
		Make<DataFileManager>().AddDataInterface("Progress", levels);
		Engine.Step();
		Assert.True(File.Exists(FilePath("Progress")));

		NextRun();
		manager = SoundTests.Manager();
		levels = Levels();
		DataFileManager files = Make<DataFileManager>();
		// Each interface gets its saved data as soon as it is registered.
		files.AddDataInterface("Settings", manager);
		files.AddDataInterface("Progress", levels);
		Assert.Equal(0.3f, manager.GetDataOfPrefab(manager.prefabList[1]).volume);
		Assert.Equal(0.7f, levels.data[0].volume);
	}

	[Fact]
	public void SavedListsMatchByIdentifierThenEntriesById()
	{
		GameSoundManager manager = SoundTests.Manager();
		GameSoundGroup sfx = manager.prefabList[1];
		int changes = 0;
		manager.RegisterDataChange(() => changes++);
		DataContainerList<DataInterface> saved = new DataContainerList<DataInterface>
		{
			dataList = new List<DataContainer<DataInterface>>
			{
				new DataContainer<DataInterface> { identifier = "Gone", data = new List<object>() },
				new DataContainer<DataInterface> { identifier = "SoundGroups", data = new List<object> { Groups("Sfx", "Unknown") } },
			},
		};

		// Not runTimeAdjustable: the unknown list and entry are dropped, Sfx is rebound, the rest appended.
		saved.LoadData(new List<DataInterface> { manager });
		// The container for the unknown identifier Gone is removed from the list itself.
		Assert.Equal("SoundGroups", saved.dataList.Single().identifier);
		Assert.Equal(new[] { "Sfx", "Master", "Music" }, manager.data.Select(d => d.ID));
		// Sfx takes 0.1 from the first saved item, and the whole load raises a single data-change
		// notification.
		Assert.Equal(0.1f, manager.GetDataOfPrefab(sfx).volume);
		Assert.Equal(1, changes);

		// runTimeAdjustable keeps unknown entries; two entries with one ID take one saved item each.
		manager.runTimeAdjustable = true;
		manager.AddNewPrefab(sfx, true);
		// The saved items are Sfx 0.1, Unknown 0.2 and Sfx 0.3, so the two Sfx entries get 0.1 and
		// 0.3 in order, and Unknown is kept with 0.2.
		manager.ApplyData(Groups("Sfx", "Unknown", "Sfx"));
		Assert.Equal(new[] { "Sfx", "Unknown", "Sfx", "Master", "Music" }, manager.data.Select(d => d.ID));
		Assert.Equal(new[] { 0.1f, 0.3f }, manager.entryList.Where(e => e.prefab == sfx).Select(e => e.data.volume));
	}

	/// <summary>
	/// Saved group settings with the given IDs, volumes 0.1, 0.2, 0.3...
	/// </summary>
	static GameSoundManager.ListData Groups(params string[] ids)
	{
		// The volume is (index + 1) / 10: ids at positions 0, 1 and 2 get 0.1, 0.2 and 0.3.
		return new GameSoundManager.ListData { data = ids.Select((id, i) => new GameSoundGroupData { ID = id, volume = (i + 1) / 10f }).ToList() };
	}
}
