/*
 * Mapping helpers: importer and exporter delegates in untyped internal and typed public forms,
 * PropertyMetadata pairing a reflected member with its type and field flag, and Condition states.
 */
using System;
using System.Reflection;

namespace LitJson
{
    internal delegate object ImporterFunc(object input);
    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    internal struct PropertyMetadata
    {
        public MemberInfo Info;
        public bool       IsField;
        public Type       Type;
    }

    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }

    internal delegate void ExporterFunc(object obj, JsonWriter writer);
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);
}
