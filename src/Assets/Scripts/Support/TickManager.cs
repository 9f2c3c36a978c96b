/*
 * IsNextUpdate is true at most once per 200 ms of wall-clock time, and reading true restarts the
 * interval.
 */
using UnityEngine;

public class TickManager {
	private TickManager() {}

	private static long _ticks_start = System.DateTime.Now.Ticks;
	public static bool IsNextUpdate {
		get {
			long _ticks_current = System.DateTime.Now.Ticks;
			long _ticks = (_ticks_current - _ticks_start) / 10000;		// 100	- 0.1s	(1000 = 1s)
			
			if(_ticks >= 200) { 						// > 	x.xs	(1000 = 1s)
				// ustawiamy moment ostatniego updayu
				_ticks_start = _ticks_current;
				return true;
			}
			return false;
		}
	}
}
