// Stand-in for the play platform's saved games (a sign-in service): keeps the last copy handed to it.
using UnityEngine;

public static class SavedGames
{
    public static string lastName;
    public static byte[] lastSave;

    public static void Commit(string name, byte[] data)
    {
        lastName = name;
        lastSave = data;
        Debug.Log("SavedGames: " + name + " committed, " + data.Length + " bytes");
    }
}
