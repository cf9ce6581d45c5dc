using UnityEngine;
using System;

/// <summary>
/// Global game manager initialising all global sytsems, and controlling start up behaviour.
/// Is the parent of SceneManager.
/// </summary>
public class GameManager : MonoBehaviour {
	/// <summary>
	/// The singleton game manager.
	/// </summary>
	public static GameManager Instance;
	
	public PlatformManager platformManagerPrefab;
	public GameObject[] managerPrefabs;
	public DemoDefaults[] demoDefaults;
	public string demoSplashTerm = "DEMO_SPLASH";
	public string demoTransitionImageName = "gui_transition_avalanche";
	public float demoSplashMinDuration = 3;
	public float noFocusDemoResetDelay = 10;

	public static bool ApplicationHasFocus { get; private set; }
	public static bool HasApplicationQuit { get; private set; }
	
    [Serializable]
    public class DemoDefaults
	{
		public string onlineFlag;
		public Mission[] missions;
		public Item_Costume[] costumes;
		public Item[] scarves;
		public Item_Equipment[] equipment;
		public Item[] vehicles;
		public string[] startingMounts;
	}
	
	public bool Initialising { get { return m_state == State.Initialising; } }

	public System.Action<State> OnStateChanged;
	private State m_state;

	private void Initialise()
	{
		
		// Runs once, after Location.Instance exists; SetState(Title) stops Update from calling
		// this again.
		Singleton<RankManager>.Instance.Load();
		
		SetState(State.Title);
	}

	private void SetState(State state)
	{
		// Repeated requests for the current state neither fire OnStateChanged nor rerun the
		// switch.
		if (state == m_state)
			return;
		
		m_state = state;
		if (OnStateChanged != null)
			OnStateChanged.Invoke(state);
		
		switch (m_state)
		{
		case State.Initialising:
			break;
		case State.Title:
			break;
		}
	}

	private void Awake()
	{
		Instance = this;
		
		ApplicationHasFocus = true;
		
		// The platform's managers, kept between scenes as the project managers below are.
		if (platformManagerPrefab && !GameObject.Find(platformManagerPrefab.name))
			Instantiate(platformManagerPrefab.gameObject).name = platformManagerPrefab.name;

		// Instantiate project parent managers for this scene if they dont already exist
		// These managers will persist between scene transitions
		foreach (GameObject prefab in managerPrefabs)
		{
			// Matches by object name, so each instance is renamed to the prefab name to drop the
			// "(Clone)" suffix and be found on the next scene load.
			if (GameObject.Find(prefab.name))
				continue;
			
			GameObject go = Instantiate(prefab) as GameObject;
			// Parented beside this manager rather than under it, so they are not destroyed with
			// it.
			go.transform.parent = transform.parent;
			go.name = prefab.name;
		}
		
		// ensure unique randominess is used every play session
		RandomUtils.InitialSeed = UnityEngine.Random.seed;
		
	}

	private void OnEnable()
	{
		// Restores time scale and volume each time the manager is enabled, before start-up begins.
		TimeSpelraTixager.Reset();
		AudioListener.volume = 1;
		
		SetState(State.Initialising);
	}

	private void OnDisable()
	{
	}

	private void Start()
	{
		
	}

	private void Update ()
	{
		switch (m_state)
		{
		case State.Initialising:
			// Waits for Location to exist before loading rank data, polling every frame while
			// initialising.
			if (Location.Instance)
				Initialise();
			break;
		case State.Title:
			break;
		}
	}
	
	void OnApplicationFocus(bool isFocused)
	{
		ApplicationHasFocus = isFocused;
	}
	
	void OnApplicationQuit()
	{
		HasApplicationQuit = true;
	}

	public enum State
	{
		Initialising = 0,
		Title = 1,
	}
}
