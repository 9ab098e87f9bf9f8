/*
 * Keeps one SaveCell stored as JSON in data.json under persistentDataPath. It is loaded in Awake
 * and survives scene loads. A missing file is created from the current values. Int fields can be
 * read and written by name through reflection.
 */
using System;
using UnityEngine;

[Serializable]
public class SaveManager : MonoBehaviour {
    private static SaveManager _instance;
    public static SaveManager Instance {
        get {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SaveManager>();
            }
            return _instance;
        }
    }

    public SaveCell saveCell;

    private void Awake() {
        LoadData();
        DontDestroyOnLoad(this);
    }

    public void LoadData() {
        var file = System.IO.Path.Combine(Application.persistentDataPath, "data.json");
        if (System.IO.File.Exists(file)) {
            saveCell = Load(file);
        }
        else
            SaveData();
    }

    public void SaveData() {
        Save(System.IO.Path.Combine(Application.persistentDataPath, "data.json"));
    }

    private void Save(string path) {
        var json = JsonUtility.ToJson(saveCell);
        System.IO.File.WriteAllText(path, json);
    }

    private SaveCell Load(string path) {
        // Overwrites the fields of the existing saveCell in place instead of creating a new
        // object, so references held elsewhere stay valid.
        JsonUtility.FromJsonOverwrite(System.IO.File.ReadAllText(path), saveCell);
        return saveCell;
    }

    public int GetValueByName(string fieldName) {
        if (saveCell == null)
        {
            return -1;
        }
        
        // GetField with no binding flags finds public instance fields only.
        var fieldInfo = saveCell.GetType().GetField(fieldName);

        if (fieldInfo != null)
        {
            // Returns -1 when there is no data and 0 for an unknown name, so a stored 0 looks like
            // a missing field; a non-int field makes the cast throw.
            return (int)fieldInfo.GetValue(saveCell);
        }

        return 0;
    }

    public bool SetIntValueByName(string fieldName, int value) {
        if (saveCell == null)
        {
            return false;
        }
        
        var fieldInfo = saveCell.GetType().GetField(fieldName);

        if (fieldInfo != null)
        {
            // Throws if the named field cannot hold an int.
            fieldInfo.SetValue(saveCell, value);
            return true;
        }

        return false;
    }
    
    public void ClearData() {
        if (saveCell == null)
        {
            return;
        }
        
        saveCell.MONEY = 0;
        saveCell.skins = new SkinData[0];
        saveCell.balls = new BallData[0];
        saveCell.rackets = new RacketData[0];
        
        // Clears every PlayerPrefs key, including the volume settings written by SettingsManager.
        PlayerPrefs.DeleteAll();
        
        SaveData();
    }
}
