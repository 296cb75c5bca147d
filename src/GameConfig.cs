/*
 * Keeps the twelve level maps in memory by number, mirrored in 1.json to 12.json under the
 * persistent data path, and supplies a per-install user id. Initialize loads every file,
 * updateLevel replaces an entry, and saveLevels writes what is in memory back to disk.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class GameConfig
{
    private static string userId;
    private static Dictionary<int, string> levels = new Dictionary<int, string>();

    public static string getUserId()
    {
        // Cached once read; a new id is generated and saved only when none is stored, so the same
        // id is used on later launches.
        if (string.IsNullOrEmpty(userId))
        {
            userId = PersistentData.getValue("id");
            if (string.IsNullOrEmpty(userId))
            {
                userId = generateUserId();
                PersistentData.setValue("id", userId);
            }
        }
        return userId;
    }

    public static void Initialize() {
        for(int i = 1; i <= 12; i++) {
            // File.ReadAllText throws if any of the twelve files is missing.
            levels[i] = File.ReadAllText( Application.persistentDataPath + Path.DirectorySeparatorChar + i + ".json" );
        }
    }

    public static string getLevel(int id) {
        return levels[id];
    }

    public static void updateLevel(int id, string content) {
        levels[id] = content;
    }

    public static void saveLevels() {
        for(int i = 1; i <= 12; i++) {
            if(levels.ContainsKey(i)) {
                Debug.Log("saving data: level: " + i  + " map: " + levels[i]);
                File.WriteAllText( Application.persistentDataPath + Path.DirectorySeparatorChar + i + ".json" , levels[i] );
            }
        }
    }

    private static string generateUserId()
    {
        string id = string.Empty;
        // Seven characters, each first choosing digit, upper case or lower case evenly. Range
        // excludes its upper bound, which gives '0'-'9', 'A'-'Z' and 'a'-'z'.
        for (int i = 0; i < 7; i++)
        {
            char letter = '0';
            switch (Random.Range(0, 3))
            {
                case 0: letter = (char)Random.Range(48, 58); break;
                case 1: letter = (char)Random.Range(65, 91); break;
                case 2: letter = (char)Random.Range(97, 123); break;
            }
            id += letter;
        }
        Debug.Log(id);
        return id;
    }
}
