/*
 * Serializes SaveData field by field for ES2. Write emits eighteen values in a fixed order, and
 * Read takes them back in exactly the same order and types. Adding, removing or reordering a field
 * therefore needs a matching change in both, or existing saved data is read into the wrong fields.
 * Read(reader) creates a new SaveData and fills it through Read(reader, object), which can also
 * load into an existing instance.
 */
using UnityEngine;

public class ES2UserType_SaveData : ES2Type {
    /// <summary>
    /// Registers this handler for the SaveData type.
    /// </summary>
    public ES2UserType_SaveData() : base(typeof(SaveData)) { }

    public override void Write(object obj, ES2Writer writer) {
        SaveData data = (SaveData)obj;
        writer.Write(data.rank);
        writer.Write(data.objective1);
        writer.Write(data.objective2);
        writer.Write(data.objective3);
        writer.Write(data.coinMultiplier);
        writer.Write(data.scoreMultiplier);
        writer.Write(data.highScore);
        writer.Write(data.currency);
        writer.Write(data.totalCoinsCollected);
        writer.Write(data.totalCars);
        writer.Write(data.survivedTotalEvents);
        writer.Write(data.powerupsCollected);
        writer.Write(data.maxZoneReached);
        // The three lists are written after the scalar fields and before unlockedCars and
        // removeAds.
        writer.Write(data.powerupSave);
        writer.Write(data.powerupBool);
        writer.Write(data.carList);
        writer.Write(data.unlockedCars);
        writer.Write(data.removeAds);

    }

    public override object Read(ES2Reader reader) {
        SaveData data = new SaveData();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object c) {
        SaveData data = (SaveData)c;
        // Each Read<T> must match the type written for that field: ints for counters, bools for
        // objectives and removeAds, floats for the multipliers and highScore.
        data.rank = reader.Read<int>();
        data.objective1 = reader.Read<bool>();
        data.objective2 = reader.Read<bool>();
        data.objective3 = reader.Read<bool>();
        data.coinMultiplier = reader.Read<float>();
        data.scoreMultiplier = reader.Read<float>();
        data.highScore = reader.Read<float>();
        data.currency = reader.Read<int>();
        data.totalCoinsCollected = reader.Read<int>();
        data.totalCars = reader.Read<int>();
        data.survivedTotalEvents = reader.Read<int>();
        data.powerupsCollected = reader.Read<int>();
        data.maxZoneReached = reader.Read<int>();
        // powerupSave and carList are read as int lists, and powerupBool is read as a bool list.
        data.powerupSave = reader.ReadList<int>();
        data.powerupBool = reader.ReadList<bool>();
        data.carList = reader.ReadList<int>();
        data.unlockedCars = reader.Read<int>();
        data.removeAds = reader.Read<bool>();

    }
}
