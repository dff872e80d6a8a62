public delegate void TestableMethod();

/// <summary>
/// Overloads by generic arity: F names the return type, T the argument.
/// </summary>
public delegate F TestableMethodF<F>();

public delegate F TestableMethodF<T,F>(T value);

public delegate void TestableMethod<T>(T value);
