// Stand-in for Easy Save 2 (ES2Type): the base of a type's writer/reader, found by the type it handles.
using System;
using System.Collections.Generic;

public abstract class ES2Type
{
    public byte key;
    internal readonly Type handledType;

    private static readonly Dictionary<Type, ES2Type> found = new Dictionary<Type, ES2Type>();

    protected ES2Type(Type type)
    {
        handledType = type;
    }

    public abstract void Write(object data, ES2Writer writer);

    public abstract object Read(ES2Reader reader);

    public virtual void Read(ES2Reader reader, object c)
    {
        throw new NotSupportedException(GetType().Name + " cannot read into an existing object");
    }

    // The ES2Type subclass in this assembly that handles the given type, made with its
    // parameterless constructor.
    internal static ES2Type For(Type type)
    {
        ES2Type es2Type;
        if (found.TryGetValue(type, out es2Type))
        {
            return es2Type;
        }
        foreach (Type candidate in typeof(ES2Type).Assembly.GetTypes())
        {
            if (candidate.IsAbstract || !typeof(ES2Type).IsAssignableFrom(candidate)
                || candidate.GetConstructor(Type.EmptyTypes) == null)
            {
                continue;
            }
            ES2Type made = (ES2Type)Activator.CreateInstance(candidate);
            if (made.handledType == type)
            {
                found[type] = made;
                return made;
            }
        }
        throw new InvalidOperationException("No ES2Type for " + type.FullName);
    }
}
