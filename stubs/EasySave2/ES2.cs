// Stand-in for Easy Save 2 (ES2): save and load a value to a file named by the identifier under
// Application.persistentDataPath, through the ES2Type for its type.
using System.IO;

public static class ES2
{
    public static void Save<T>(T data, string identifier)
    {
        ES2Type type = ES2Type.For(typeof(T));
        string path = PathOf(identifier);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
        {
            type.Write(data, new ES2Writer(writer));
        }
    }

    public static T Load<T>(string identifier)
    {
        ES2Type type = ES2Type.For(typeof(T));
        using (BinaryReader reader = new BinaryReader(File.OpenRead(PathOf(identifier))))
        {
            return (T)type.Read(new ES2Reader(reader));
        }
    }

    public static bool Exists(string identifier)
    {
        return File.Exists(PathOf(identifier));
    }

    public static byte[] LoadRaw(string identifier)
    {
        return File.ReadAllBytes(PathOf(identifier));
    }

    private static string PathOf(string identifier)
    {
        return Path.Combine(UnityEngine.Application.persistentDataPath, identifier);
    }
}
