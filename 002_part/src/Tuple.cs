/*
 * Serializable mutable pair with public fields, built through the static Create.
 */
using System;

[Serializable]
public class Tuple<T1, T2>
{
    public T1 value1;
    public T2 value2;

    public static Tuple<T1, T2> Create(T1 v1, T2 v2)
    {
        return new Tuple<T1, T2>() { value1 = v1, value2 = v2 };
    }
}
