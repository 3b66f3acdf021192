// Stand-in for Easy Save 2 (ES2Reader): reads back what ES2Writer wrote, from a BinaryReader.
using System;
using System.Collections.Generic;
using System.IO;

public class ES2Reader
{
    public BinaryReader reader;

    public ES2Reader(BinaryReader reader)
    {
        this.reader = reader;
    }

    public T Read<T>()
    {
        Type type = typeof(T);
        if (type == typeof(int))
        {
            return (T)(object)reader.ReadInt32();
        }
        if (type == typeof(bool))
        {
            return (T)(object)reader.ReadBoolean();
        }
        if (type == typeof(float))
        {
            return (T)(object)reader.ReadSingle();
        }
        return (T)ES2Type.For(type).Read(this);
    }

    public List<T> ReadList<T>()
    {
        int count = reader.ReadInt32();
        List<T> list = new List<T>(count);
        for (int i = 0; i < count; i++)
        {
            list.Add(Read<T>());
        }
        return list;
    }

    public T[] ReadArray<T>(ES2Type type)
    {
        int count = reader.ReadInt32();
        T[] array = new T[count];
        for (int i = 0; i < count; i++)
        {
            array[i] = (T)type.Read(this);
        }
        return array;
    }
}
