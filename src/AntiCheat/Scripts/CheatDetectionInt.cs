/*
 * Wraps an int so that changes to its stored field made outside SetValue can be detected: each
 * write goes through SetValue, which also stores three values derived from the int by separate
 * formulas. The constructor registers the instance with CheatDetectionManager. Each Update call
 * counts down an unscaled timer and, every 2.5 to 3 seconds, recomputes the three values and
 * returns true if any no longer matches.
 */
using UnityEngine;
#pragma warning disable 660, 661

public class CheatDetectionInt {
  private const float UPDATE_CHECK_INTERVAL = 2.5f;

  private int value;

  /// <summary>
  /// Per-instance modulus for checkC, drawn from 201 to 253 because the integer Random.Range
  /// excludes its upper bound.
  /// </summary>
  private int checkChelper;

  private double checkA;
  private long checkB;
  private byte checkC;

  float updateTimer;

  public CheatDetectionInt(int defaultValue = 0) {
    this.checkChelper = Random.Range(201, 254);
    // The random extra 0 to 0.5 seconds keeps instances created together from all checking on the
    // same frame.
    this.updateTimer = UPDATE_CHECK_INTERVAL + Random.Range(0.0f, 0.5f);
    this.SetValue(defaultValue);
    CheatDetectionManager.Register(this);
  }

  public int Value {
    get {
      return this.value;
    }
    set {
      this.SetValue(value);
    }
  }

  /// <summary>
  /// The only writer of value; changing value any other way leaves checkA, checkB and checkC stale,
  /// and Update then reports a mismatch.
  /// </summary>
  private CheatDetectionInt SetValue(int newValue) {
    this.value = newValue;
    this.checkA = this.CalculateCheckA(newValue);
    this.checkB = this.CalculateCheckB(newValue);
    this.checkC = this.CalculateCheckC(newValue);

    return this;
  }

  public bool Update() {
    this.updateTimer -= Time.unscaledDeltaTime;
    if (this.updateTimer <= 0) {
      this.updateTimer = UPDATE_CHECK_INTERVAL + Random.Range(0.0f, 0.5f);

      return this.checkA != this.CalculateCheckA(this.value) ||
             this.checkB != this.CalculateCheckB(this.value) ||
             this.checkC != this.CalculateCheckC(this.value);
    }
    return false;
  }

  public bool ForceUpdate() {
    // Zeroing the timer makes the next subtraction reach zero, so the check runs now and the timer
    // is re-armed.
    this.updateTimer = 0.0f;
    return this.Update();
  }

  private double CalculateCheckA(int newValue) {
    return ((newValue + 20) / 2.13) - 192.39;
  }

  private long CalculateCheckB(int newValue) {
    return (-newValue + 4) * 3;
  }

  /// <summary>
  /// Example: with checkChelper 210, value 300 gives 90, and -5 gives -5, which the default
  /// unchecked byte cast turns into 251.
  /// </summary>
  private byte CalculateCheckC(int newValue) {
    return (byte)(newValue % this.checkChelper);
  }

  public override bool Equals(object obj) {
    return object.ReferenceEquals(this, obj);
  }

  public override int GetHashCode() {
    return this.value.GetHashCode();
  }

  public static explicit operator int(CheatDetectionInt cdint) {
    return cdint.value;
  }

  /// <summary>
  /// Arithmetic operators change and return the left operand, so a + 1 changes a even if the result
  /// is discarded; dividing by zero throws.
  /// </summary>
  public static CheatDetectionInt operator +(CheatDetectionInt cdint, int i) {
    return cdint.SetValue(cdint.value + i);
  }

  public static CheatDetectionInt operator -(CheatDetectionInt cdint, int i) {
    return cdint.SetValue(cdint.value - i);
  }

  public static CheatDetectionInt operator ++(CheatDetectionInt cdint) {
    return cdint.SetValue(cdint.value + 1);
  }

  public static CheatDetectionInt operator --(CheatDetectionInt cdint) {
    return cdint.SetValue(cdint.value - 1);
  }

  public static CheatDetectionInt operator *(CheatDetectionInt cdint, int i) {
    return cdint.SetValue(cdint.value * i);
  }

  public static CheatDetectionInt operator /(CheatDetectionInt cdint, int i) {
    return cdint.SetValue(cdint.value / i);
  }

  public static bool operator <(CheatDetectionInt cdint, int i) {
    return cdint.value < i;
  }

  public static bool operator <=(CheatDetectionInt cdint, int i) {
    return cdint.value <= i;
  }

  public static bool operator >(CheatDetectionInt cdint, int i) {
    return cdint.value > i;
  }

  public static bool operator >=(CheatDetectionInt cdint, int i) {
    return cdint.value >= i;
  }

  public static bool operator ==(CheatDetectionInt cdint, int i) {
    return cdint.value == i;
  }

  public static bool operator !=(CheatDetectionInt cdint, int i) {
    return cdint.value != i;
  }
}
