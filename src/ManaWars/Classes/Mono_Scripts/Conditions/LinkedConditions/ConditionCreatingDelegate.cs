/// <summary>
/// Creates a condition from its parameters (LinkedCondition gives the linked unit, the attribute value and its index).
/// </summary>
public delegate Condition ConditionCreatingDelegate(params object[] parameters);
