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
	/// Success of the config fetch counts as being online. The callback is kept in a static field,
	/// so overlapping calls share the latest one.
	/// </summary>
	public static void hasInternet(Callback callback)
	{
        _callback = callback;
        // The continuation runs off Unity's main thread, so callbacks must not touch Unity
        // objects.
        ParseConfig.GetAsync().ContinueWith(t => {
            if (t.IsFaulted)
            {
                _callback(false);
            }
            else
            {
                _callback(true);
                var config = t.Result;

   
            }
        });
	}

    /// <summary>
    /// Writes into GameConfig before invoking the callback; a missing row makes Result null and
    /// throws.
    /// </summary>
    public static void downloadMap(string id, MapCallback callback) {        
        ParseQuery<ParseObject> query = ParseObject.GetQuery("levels").WhereEqualTo("mapId", id);
        query.FirstAsync().ContinueWith(t => {
            ParseObject result = t.Result;
            string map = result.Get<string>("map");
            int mapid = 1;
            int.TryParse(id , out mapid);
            GameConfig.updateLevel(mapid, map);
            callback(map);
        });
    }

    public static void downloadMaps(MapsCallback callback)  {        
        ParseQuery<ParseObject> query = ParseObject.GetQuery("levels");
        query.FindAsync().ContinueWith(t => {
            Dictionary<int, string> maps = new Dictionary<int, string>();
            IEnumerable<ParseObject> Levels = t.Result;
            foreach(var level in Levels) {
                int mapid = 1;
                int.TryParse(level.Get<string>("mapId") , out mapid);
                // Add throws when two rows share a mapId, or when two unparsable ids both map to
                // 0.
                maps.Add(mapid , level.Get<string>("map"));
            }
            callback(maps);
        });
    }

	static IEnumerator LoadMap(string id, MapCallback callback) {
        yield return null;
	}
}
