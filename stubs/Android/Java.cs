// Stand-in for the Java interop types of Mono.Android: Java.Lang.Object (the base of Java-backed
// objects, which also wraps a .NET string or int put into a Tag or returned from GetItem) and
// Java.Util.Locale. Nothing else lives in Java.Lang, since the app imports it next to System.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        readonly object value;

        public Object() { }

        Object(object value) { this.value = value; }

        public static implicit operator Object(string value) { return value == null ? null : new Object(value); }
        public static implicit operator Object(int value) { return new Object(value); }

        public override bool Equals(object obj)
        {
            if (value == null) return ReferenceEquals(this, obj);
            Object other = obj as Object;
            return other != null && value.Equals(other.value);
        }

        public override int GetHashCode() { return value == null ? base.GetHashCode() : value.GetHashCode(); }

        public override string ToString() { return value == null ? base.ToString() : value.ToString(); }

        public void Dispose() { }
    }
}

namespace Java.Util
{
    public class Locale : Java.Lang.Object
    {
        public static readonly Locale TraditionalChinese = new Locale("zh", "TW");

        public Locale(string language, string country) { Language = language; Country = country; }

        public string Language { get; }
        public string Country { get; }
    }
}
