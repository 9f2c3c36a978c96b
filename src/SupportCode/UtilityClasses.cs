/// <summary>
/// Small holders: an enum paired with an int value, and mutable boxes for an int or any value.
/// </summary>
public class EnumWithValue<EnumType>
{
    public EnumWithValue(EnumType en, int val)
    {
        Enum = en;
        Value = val;
    }

    public EnumType Enum { get; private set; }
    public int Value { get; private set; }
}

public class IntClass
{
    public int value;
}

public class RefClass<T>
{
    public T value;
}
