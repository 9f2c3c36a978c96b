using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GameSparks;
using GameSparks.Core;
using UnityEngine;
using Xunit;

// The engine and the game keep their state in statics: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh engine, server stand-in and player data file for each test.
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		// One directory per test process; the tests run one at a time, so they share it.
		string dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
		Directory.CreateDirectory(dir);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dir);
		// A new file name for each test, so player prefs saved by one test are never read by the
		// next.
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", Path.Combine(dir, Guid.NewGuid() + ".json"));
		EngineLoop.Reset();
		GameSparksServer.Reset();
		// GS_Events keeps its request queue and cooldown in statics, across scenes, and ManagedAtlas its loaded atlases
		// (empty here, as the project holds no sprites): each test starts with them empty and ready.
		foreach (var field in new[] { (typeof(GS_Events), "events"), (typeof(GS_Events), "parameters"), (typeof(ManagedAtlas), "managedMemory") })
		{
			// The fields are private statics, hence reflection; a renamed field makes GetField
			// return null and fails every test here.
			object list = field.Item1.GetField(field.Item2, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			// Clear is found by name, as the lists' element types are not needed here.
			list.GetType().GetMethod("Clear").Invoke(list, null);
		}
		// With no request in flight and the timer at zero, a test's first request is not held back
		// by the test before it.
		GS_Events.requesting = false;
		typeof(GS_Events).GetField("requestTimer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0f);
	}

	protected static void RunFrames(int count, float delta = 1f / 30f)
	{
		for (int i = 0; i < count; i++)
			EngineLoop.RunFrame(delta);
	}

	// JSON written with single quotes, for short literals in the tests.
	protected static string J(string text)
	{
		// Every single quote turns into a double quote, so a string value in these literals cannot
		// hold an apostrophe.
		return text.Replace('\'', '"');
	}

	protected static GSData Data(string json)
	{
		return (GSData)GSJson.From(J(json));
	}

	// The server stand-in's answer to an event: its "DATA"."Success".
	protected static void Answer(string eventKey, string success)
	{
		// success is inserted as raw JSON: pass "true", a number, a quoted string, an object or an
		// array. "5" gives {"DATA":{"Success":5}}.
		GameSparksServer.SetAnswer(eventKey, J("{'DATA':{'Success':" + success + "}}"));
	}

	protected static GSData Sent(string eventKey)
	{
		// The latest send of that event wins; null when it was never sent.
		return GameSparksServer.Requests.LastOrDefault(r => r.GetString("eventKey") == eventKey);
	}

	// GS_Events sends what was asked and applies each answer, a request every frame or so.
	protected static void Request(SimpleDelegate eventMethod, params object[] parameters)
	{
		GS_Events.RequestEvent(eventMethod, parameters);
		// One-second frames, four of them, leave time for the send and for the answer to be
		// applied.
		RunFrames(4, 1f);
	}

	// The server tells of new messages (NOTIFY); GS_Listener has them pulled and handles each body.
	protected static void Push(string body)
	{
		// The answer is set before NOTIFY, so the pull it sets off finds it.
		Answer("PULL_MESSAGES", "[{'Date':1,'Body':" + body + "}]");
		GSData notify = new GSData();
		notify["Type"] = "NOTIFY";
		GameSparksServer.SendScriptMessage(notify);
		// The order matters: a frame delivers the NOTIFY, the listener then starts the pull, and
		// the frames after carry it out.
		RunFrames(1);
		GS_Listener.Update();
		RunFrames(4, 1f);
	}

	// A prefab of the project's Resources, as Resources.Load gives it.
	protected static GameObject Prefab(string path)
	{
		GameObject prefab = new GameObject(path);
		// Registered under both keys, so a typed and an untyped Resources.Load of the path find
		// the same object.
		Dictionary<string, UnityEngine.Object> loaded = (Dictionary<string, UnityEngine.Object>)typeof(Resources).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		loaded["UnityEngine.GameObject:" + path] = loaded["UnityEngine.Object:" + path] = prefab;
		return prefab;
	}

	protected static T Child<T>(GameObject parent) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = parent.transform;
		return go.AddComponent<T>();
	}

	// The dialog window as its prefab holds it: the texts, the button groups, the slider, one accept and one cancel button.
	protected static DialogWindow CreateDialogWindow()
	{
		GameObject go = new GameObject("DialogWindow");
		// Kept inactive while the references are set, so the window's Awake runs only once they
		// are all in place.
		go.SetActive(false);
		DialogWindow window = go.AddComponent<DialogWindow>();
		window.title = Child<TextBoxWidthScript>(go);
		window.title.TextBox = Child<CatlikeCoding.TextBox.TextBox>(go);
		// One text box serves as both body texts.
		window.bodyTextNormal = window.bodyTextItem = Child<CatlikeCoding.TextBox.TextBox>(go);
		window.buttonsNormalOk = new GameObject("buttonsNormalOk");
		window.buttonsNormalCancelable = new GameObject("buttonsNormalCancelable");
		window.buttonsSliderOk = new GameObject("buttonsSliderOk");
		window.buttonsSliderCancelable = new GameObject("buttonsSliderCancelable");
		window.bodyNormal = new GameObject("bodyNormal");
		window.bodySlider = new GameObject("bodySlider");
		window.bodyItem = new GameObject("bodyItem");
		window.bodyPassword = new GameObject("bodyPassword");
		window.slider = Child<SliderScript>(go);
		window.accept = new[] { Child<ButtonScript>(go) };
		window.cancel = new[] { Child<ButtonScript>(go) };
		// An empty array rather than null.
		window.misc = new ButtonScript[0];
		go.SetActive(true);
		return window;
	}

	// The frame every window opens in, as its prefab holds it: title, close and back buttons, the entry limiter.
	protected static void CreateWindowFrame()
	{
		GameObject go = new GameObject("GenericWindow");
		go.SetActive(false);
		GenericWindowPrefabProperties frame = go.AddComponent<GenericWindowPrefabProperties>();
		frame.closeButton = Child<ButtonScript>(go).gameObject;
		frame.backButton = Child<ButtonScript>(go).gameObject;
		frame.defaultView = new GameObject("DefaultView");
		frame.altView = new GameObject("AltView");
		frame.title = Child<CatlikeCoding.TextBox.TextBox>(go);
		frame.entryLimiter = Child<EntryLimiterScript>(go);
		frame.entryLimiter.countLabel = Child<CatlikeCoding.TextBox.TextBox>(go);
		frame.entryLimiter.speedPanel = new GameObject("SpeedPanel");
		go.SetActive(true);
		// Registered under the name the windows look the frame up by.
		ElementManager.Add("GenericWindow", go);
	}

	public virtual void Dispose()
	{
		// Only the engine is reset; the prefs files stay in the temp directory.
		EngineLoop.Reset();
	}
}
