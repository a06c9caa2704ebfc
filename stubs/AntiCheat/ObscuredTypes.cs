// Stand-in for Code Stage Anti-Cheat Toolkit (asset-store package, not here): the obscured types hold their value in
// plain form (nothing here reads memory), convert both ways, and compare and hash by value.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt
    {
        int value;

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt { value = value }; }
        public static implicit operator int(ObscuredInt value) { return value.value; }
        public static ObscuredInt operator ++(ObscuredInt input) { return input.value + 1; }
        public static ObscuredInt operator --(ObscuredInt input) { return input.value - 1; }

        public override bool Equals(object obj) { return obj is ObscuredInt o && o.value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable]
    public struct ObscuredFloat
    {
        float value;

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat { value = value }; }
        public static implicit operator float(ObscuredFloat value) { return value.value; }

        public override bool Equals(object obj) { return obj is ObscuredFloat o && o.value.Equals(value); }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    [Serializable]
    public struct ObscuredBool
    {
        bool value;

        public static implicit operator ObscuredBool(bool value) { return new ObscuredBool { value = value }; }
        public static implicit operator bool(ObscuredBool value) { return value.value; }

        public override bool Equals(object obj) { return obj is ObscuredBool o && o.value == value; }
        public override int GetHashCode() { return value.GetHashCode(); }
        public override string ToString() { return value.ToString(); }
    }

    // A class, as in the package: a dictionary key that plain strings find through the implicit conversion.
    [Serializable]
    public sealed class ObscuredString
    {
        string value;

        public static implicit operator ObscuredString(string value) { return value == null ? null : new ObscuredString { value = value }; }
        public static implicit operator string(ObscuredString value) { return value?.value; }

        public static bool operator ==(ObscuredString a, ObscuredString b) { return (string)a == (string)b; }
        public static bool operator !=(ObscuredString a, ObscuredString b) { return !(a == b); }

        public override bool Equals(object obj) { return obj is ObscuredString o && o.value == value; }
        public override int GetHashCode() { return value == null ? 0 : value.GetHashCode(); }
        public override string ToString() { return value; }
    }
}

namespace CodeStage.AntiCheat.Storage
{
    // src names this namespace in a `using` only (src/CrewOptions.cs); a namespace needs a type to exist.
    public static class NamespacePlaceholder { }
}
