/// <summary>
/// Parameterless method type, with a generic variant that takes one value of type T.
/// </summary>
public delegate void TestableMethod();

public delegate void TestableMethod<T>(T value);
