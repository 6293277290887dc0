/*
 * At start, imports the map whose number is stored in player prefs, keeps its block set and map
 * across scene changes, computes sunlight, then loads the map's scene plus the game scene.
 */
using UnityEngine;

public class LoadingManager : MonoBehaviour {

	void Awake () {
	}

    void Start() {
        LoadMap(PlayerPrefs.GetInt("LevelToBeLoaded"));
    }

    void LoadMap(int mapID)
    {
        TextAsset mapAsset = Resources.Load<TextAsset>("Maps/map_" + mapID);
        byte[] data = mapAsset.bytes;
        MapLoader.Import(data);

        BlockSet set = BlockSet.instance;
        Map m = Map.instance;

        // Without these calls, the scene load below would destroy the imported block set and map.
        DontDestroyOnLoad(set);
        DontDestroyOnLoad(m);

        MapLightComputer.ComputeSunLight(SunLightmap.instance, m);
        m.gameObject.AddComponent<RuntimeBuilder>();

        Application.LoadLevel(Strings.Maps[mapID]);
        // Loaded additively, so the game scene joins the map scene instead of replacing it.
        Application.LoadLevelAdditiveAsync("Game");

    }
}
