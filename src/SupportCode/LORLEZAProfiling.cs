using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Measures the frame rate: FPS_Current of the last frame, FPS_Median of the last second's frames.
/// </summary>
public class LORLEZAProfiling : LORLEZASingleton<LORLEZAProfiling>
{
	private const int SAMPLES = 30;

	private Queue<float> samples = new Queue<float>();
	private float current;
	private float median;

	public static float FPS_Current
	{
		get { return Instance.current; }
	}

	public static float FPS_Median
	{
		get { return Instance.median; }
	}

	public override void Recreate()
	{
		samples.Clear();
	}

	private void Update()
	{
		if (Time.unscaledDeltaTime <= 0f)
		{
			return;
		}

		current = 1f / Time.unscaledDeltaTime;
		samples.Enqueue(current);
		if (samples.Count > SAMPLES)
		{
			samples.Dequeue();
		}

		float[] sorted = samples.OrderBy(s => s).ToArray();
		median = sorted[sorted.Length / 2];
	}
}
