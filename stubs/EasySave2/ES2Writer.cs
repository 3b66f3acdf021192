// Stand-in for Easy Save 2 (ES2Writer): writes values to a BinaryWriter; lists and arrays as their
// count then the items.
using System.Collections.Generic;
using System.IO;

public class ES2Writer
{
    public BinaryWriter writer;

    public ES2Writer(BinaryWriter writer)
    {
        this.writer = writer;
    }

    public void Write(int value)
    {
        writer.Write(value);
    }

    public void Write(bool value)
    {
        writer.Write(value);
    }

    public void Write(float value)
    {
        writer.Write(value);
    }

    public void Write(List<int> value)
    {
        writer.Write(value.Count);
        foreach (int item in value)
        {
            writer.Write(item);
        }
    }

    public void Write(List<bool> value)
    {
        writer.Write(value.Count);
        foreach (bool item in value)
        {
            writer.Write(item);
        }
    }

    public void Write(float[] value)
    {
        writer.Write(value.Length);
        foreach (float item in value)
        {
            writer.Write(item);
        }
    }
}
