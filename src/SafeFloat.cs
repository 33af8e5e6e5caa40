/*
 * Holds a float as a double shifted by a random whole-number offset from -1000 to 1000, so the
 * stored field differs from the number itself. GetValue removes the offset again.
 */
using System;

public struct SafeFloat
{
	
	private double offset;
	private
		double value;

	public SafeFloat(float value = 0)
	{

		// Each instance draws its own offset, and the operators build new instances, so every
		// result gets a fresh offset.
		offset = new Random().Next(-1000,1001);
		this.value = value + offset;
	}

	public float GetValue()
	{
		return (float)(value - offset);
	}

    /// <summary>
    /// Zeroing both fields makes GetValue return 0.
    /// </summary>
    public void Dispose()
    {
        offset = 0;
        value = 0;
    }

	public override string ToString()
	{
		return GetValue()
		.ToString();
	}

	public static SafeFloat operator +(SafeFloat f1, SafeFloat f2)
    {
        return new SafeFloat(f1.GetValue() + f2.GetValue());
    }

    public static SafeFloat operator -(SafeFloat f1, SafeFloat f2)
    {
        return new SafeFloat(f1.GetValue() - f2.GetValue());
    }

    public static SafeFloat operator /(SafeFloat f1, SafeFloat f2)
    {
        return new SafeFloat(f1.GetValue() / f2.GetValue());
    }

    public static SafeFloat operator *(SafeFloat f1, SafeFloat f2)
    {
        return new SafeFloat(f1.GetValue() * f2.GetValue());
    }

    public static SafeFloat operator %(SafeFloat f1, SafeFloat f2)
    {
        return new SafeFloat(f1.GetValue() % f2.GetValue());
    }

    public static SafeFloat operator ++(SafeFloat f1)
    {
        return new SafeFloat(f1.GetValue() + 1);
    }

    public static SafeFloat operator --(SafeFloat f1)
    {
        return new SafeFloat(f1.GetValue() - 1);
    }

    /// <summary>
    /// Lets a SafeFloat be used wherever a float is expected.
    /// </summary>
    public static implicit operator float(SafeFloat f)
    {
        return f.GetValue();
    }
    
}
