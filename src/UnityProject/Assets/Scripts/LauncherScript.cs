/*
 * Boots the game. Awake registers this object as self, records the scene camera's position and
 * size, creates or resets the global managers, and builds a 40 by 40 village map. It then either
 * loads LoadingScene or, when IsEnabled is false, sets up a development view in this scene. Start
 * writes the recorded camera values back and Update ticks AutoUpdater every frame. MeasureStart
 * and MeasureSave time code segments with a Stopwatch and store nanosecond samples per integer key
 * in MeasureData, which reports plain and trimmed means.
 */
using UnityEngine;
using CatlikeCoding.TextBox;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine.SceneManagement;

public class LauncherScript : SuperMonoBehaviour
{

	public static LauncherScript self;
	public bool IsEnabled = true;

	private Vector3 camPos;
	private float camSize;
    public TextBox textBox;
    /// <summary>
    /// Samples for each measurement key; an entry is created on the first MeasureSave for its key.
    /// </summary>
    Dictionary<int, MeasureData> times = new Dictionary<int, MeasureData>();

    class MeasureData
    {
        /// <summary>
        /// Fraction dropped from each end of the sorted samples; the upper cut is written as 0.75
        /// directly, so the two values must change together.
        /// </summary>
        const double trim = 0.25;

        List<long> times = new List<long>();

        public long GetAvgNs()
        {
            int count = times.Count;
            if (count == 0) return 0;

            // The sum is kept in double; an empty list returns 0.
            double sum = 0;
            for (int i = 0; i < count; i++)
                sum += times[i];

            return (long) (sum / count);
        }

        public long GetTrimmedMean()
        {
            double sum = 0;
            long lcount = times.Count;
            // The window runs from floor(n/4) up to, but not including, floor(3n/4). With 8
            // samples it uses indices 2 to 5, with 3 samples indices 0 and 1, and a single sample
            // gives an empty window and a result of 0.
            int stop = (int) (0.75 * lcount);
            int ccount = 0;

            // Sorting replaces the stored list with an ordered copy, so later calls see the
            // samples in sorted order.
            times = times.OrderBy(x => x).ToList();

            for (int i = (int)(trim * lcount); i < stop; i++)
            {
                sum += times[i];
                ccount++;
            }

            if (ccount == 0) return 0;

            return (long) (sum / ccount);
        }

        public long GetTrimmedMax()
        {
            long lcount = times.Count;
            // Uses the same window as GetTrimmedMean; an empty window returns 0.
            int stop = (int)(0.75 * lcount);
            long max = 0;

            times = times.OrderBy(x => x).ToList();

            for (int i = (int)(trim * lcount); i < stop; i++)
            {
                if (times[i] > max)
                    max = times[i];
            }

            return max;
        }

        public void Add(long v)
        {
            times.Add(v);
        }
    }

    Stopwatch sw = new Stopwatch();

    void Awake()
	{
		self = this;

        // Recorded before the managers below are created; Start writes them back onto
        // CameraElement's main camera component.
        camPos = Camera.main.transform.position;
        camSize = Camera.main.orthographicSize;

        //Zresetuj wykrywanie cheatów
        CheatDetectionManager.Reset();

		//Utwórz menedżer elementów
		ElementManager.Create();
		ElementManager.Add("MiscFolder", gameObject);
		ElementManager.Add("GUI", Camera.main.gameObject);

		//Utwórz auto updater
		AutoUpdater.Create();

		//Utwórz kamerę
		CameraElement.Create(false);

		//Utwórz instancję względem GS
		GS_Events.CreateInstance();

		//Utwórz tabelę ShieldLock
		LockManager.CreateLocks();

		//Utwórz zarządzanie osiągnięciami
		AchievementManager.CreateInstance();

		//Utwórz pamięć podręczną
		CacheManager.CreateInstance();

		//Utwórz zarządzanie zasobami
		ResourceManager.CreateInstance();

		//Utwórz menedżer przejść
		EasingManager.Create();

		//Utwórz menedżer opóźnień
		DelayDelegate.Create();

		//Usuń załadowaną mapę ruin
		DungeonHelper.Unload();

		//Utwórz dane gracza
		GameData.CreateInstance(false);

		//Utwórz menedżer inputu
		InputManager.CreateIfNullAndReset();

		//Zresetuj statyczne wartości instancji
		UpdatableBuilding.Reset();
		Unit.Reset();
		BuildingPrefab.Reset();
		ResourceGenerator.Reset();

		//Utwórz mapę wioski
		Map.CreateInstance(40, 40);

		//Utwórz graf chodzenia
		WalkableManager.CreateInstance();

		//Utwórz menedżer kazarm
		BarracksManager.CreateInstance();

		//Utwórz menedżer walki
		CombatLogic.CreateInstance();

		//Utwórz menedżer efektów
		XffectManager.CreateInstance();

		//Utwórz menedżer wież
		TowerManager.CreateInstance();

		// When IsEnabled is true, control passes to LoadingScene; otherwise this scene stays
		// loaded and gets the development setup.
		if (IsEnabled)
		{
			SceneManager.LoadScene("LoadingScene");
		}
		else
		{
            CameraForceScript script = CameraElement.MainCameraComponent.gameObject.AddComponent<CameraForceScript>();
            script.enabled = false;
            // The flag is set before AddComponent because Unity runs a new component's Awake
            // inside AddComponent when the GameObject is active.
            WindowManager.DevHaltCreate = true;
            gameObject.AddComponent<WindowManager>();

            DraggableCamera.Reset();
		}

		

	}

    /// <summary>
    /// Does something only in play mode: it shows a bottom select list of three items, each of
    /// which calls Nothing.
    /// </summary>
    [SuperMethodButton]
    public void TestSelectList()
    {
        if (Application.isPlaying)
            SelectList.CreateBottom(0, null, new SelectListItem(Nothing, "Button1", false, false, null, false),
                                                new SelectListItem(Nothing, "Button2", false, false, null, false),
                                                new SelectListItem(Nothing, "Button3", false, false, null, false));

    }

    void Nothing()
    {
        UnityEngine.Debug.LogWarning("CLICK");
    }

	// Use this for initialization
	void Start()
	{
		CameraElement.MainCameraComponent.transform.position = camPos;
		CameraElement.MainCameraComponent.orthographicSize = camSize;
	}
	
	// Update is called once per frame
	void Update ()
	{
		AutoUpdater.Update();
	}

    public void MeasureStart()
    {
        sw.Reset();
        sw.Start();
    }

    public void MeasureSave(int key)
    {
        sw.Stop();

        double ticks = (double)sw.ElapsedTicks;
        // Ticks are converted using Stopwatch.Frequency: at 10,000,000 ticks per second each tick
        // is 100 ns, so 50 ticks are stored as 5000.
        double nsecPerTick = ((double)1000000000) / Stopwatch.Frequency;

        double ns = ticks * nsecPerTick;

        if (!times.ContainsKey(key)) times.Add(key, new MeasureData());

        times[key].Add((long) ns);

        // Restarting here makes consecutive MeasureSave calls time back-to-back segments, each one
        // starting where the previous one ended.
        MeasureStart();
    }

}
