// Stand-in for the Zstring plug-in (zero-allocation strings): a plain immutable wrapper over string; Block() is a no-op scope.
using System;
using System.Globalization;

public sealed class Zstring
{
    private readonly string mValue;

    private Zstring(string value) { mValue = value ?? string.Empty; }

    private sealed class Scope : IDisposable { public void Dispose() { } }
    private static readonly Scope sScope = new Scope();

    /// <summary>The plug-in pools the strings made inside the block; the stand-in pools nothing.</summary>
    public static IDisposable Block() => sScope;

    public static Zstring Format(string format, params object[] args) =>
        new Zstring(string.Format(CultureInfo.InvariantCulture, format ?? string.Empty, args));

    public Zstring Replace(Zstring oldValue, Zstring newValue) =>
        new Zstring(mValue.Replace(oldValue.mValue, newValue?.mValue ?? string.Empty));

    public int Length => mValue.Length;

    public override string ToString() => mValue;
    public override bool Equals(object obj) => obj is Zstring z ? z.mValue == mValue : obj is string s && s == mValue;
    public override int GetHashCode() => mValue.GetHashCode();

    public static Zstring operator +(Zstring a, Zstring b) => new Zstring((a?.mValue ?? string.Empty) + (b?.mValue ?? string.Empty));

    public static implicit operator string(Zstring z) => z?.mValue;
    public static implicit operator Zstring(string s) => s == null ? null : new Zstring(s);
    public static implicit operator Zstring(bool v) => new Zstring(v ? "True" : "False");
    public static implicit operator Zstring(int v) => new Zstring(v.ToString(CultureInfo.InvariantCulture));
    public static implicit operator Zstring(uint v) => new Zstring(v.ToString(CultureInfo.InvariantCulture));
    public static implicit operator Zstring(long v) => new Zstring(v.ToString(CultureInfo.InvariantCulture));
    public static implicit operator Zstring(ulong v) => new Zstring(v.ToString(CultureInfo.InvariantCulture));
    public static implicit operator Zstring(float v) => new Zstring(v.ToString(CultureInfo.InvariantCulture));
    public static implicit operator Zstring(double v) => new Zstring(v.ToString(CultureInfo.InvariantCulture));
}
