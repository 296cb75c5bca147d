using UnityEngine;
using System.Collections;
using Parse;
using System.Collections.Generic;

public class Networking
{
    public delegate void MapsCallback(Dictionary<int, string> arg);
    public delegate void MapCallback(string arg);
    public delegate void Callback(bool arg);
    private static MonoBehaviour _monoBehaviour;
    private static Callback _callback;

    public static void initialize(MonoBehaviour behaviour) {
        _monoBehaviour = behaviour;
    }

	/// <summary>
	/// Success of the config fetch counts as being online. Each call answers its own callback.
	/// </summary>
	public static void hasInternet(Callback callback)
	{
        _callback = callback;
        // The continuation runs off Unity's main thread, so callbacks must not touch Unity
        // objects.
        ParseConfig.GetAsync().ContinueWith(t => {
            if (t.IsFaulted)
            {
                callback(false);
            }
            else
            {
                callback(true);
            }
        });
	}

    /// <summary>
    /// Writes into GameConfig before invoking the callback; a failed query or a missing row
    /// answers null and leaves GameConfig as it was.
    /// </summary>
    public static void downloadMap(string id, MapCallback callback) {        
        ParseQuery<ParseObject> query = ParseObject.GetQuery("levels").WhereEqualTo("mapId", id);
        query.FirstAsync().ContinueWith(t => {
            if (t.IsFaulted || t.Result == null)
            {
                callback(null);
                return;
            }
            string map = t.Result.Get<string>("map");
            int mapid = 1;
            int.TryParse(id , out mapid);
            GameConfig.updateLevel(mapid, map);
            callback(map);
        });
    }

    public static void downloadMaps(MapsCallback callback)  {        
        ParseQuery<ParseObject> query = ParseObject.GetQuery("levels");
        query.FindAsync().ContinueWith(t => {
            if (t.IsFaulted)
            {
                callback(null);
                return;
            }
            Dictionary<int, string> maps = new Dictionary<int, string>();
            foreach(var level in t.Result) {
                int mapid = 1;
                int.TryParse(level.Get<string>("mapId") , out mapid);
                // When two rows share a mapId, or two unparsable ids both map to 0, the first row wins,
                // as in downloadMap.
                maps.TryAdd(mapid , level.Get<string>("map"));
            }
            callback(maps);
        });
    }

	static IEnumerator LoadMap(string id, MapCallback callback) {
        yield return null;
	}
}
