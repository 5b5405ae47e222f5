using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Owns the player profile: loads it on Awake and writes it back on quit.
/// </summary>
public class MApplication : MonoBehaviour
{
    public static MApplication instance;
    public BaseProfile profile;

    private string _profilePath;

    void Awake()
    {
        // Set in Awake so other scripts' Awake and Start can read the profile.
        instance = this;
        _profilePath = Application.persistentDataPath + "/Profile.xml";

        if (File.Exists(_profilePath))
        {
            var serializer = new XmlSerializer(typeof(BaseProfile));
            using (var stream = new FileStream(_profilePath, FileMode.Open))
            {
                profile = serializer.Deserialize(stream) as BaseProfile;
            }
        }
        else
        {
            profile = new BaseProfile();
        }
    }

    /// <summary>
    /// GameManagerScript.Dump has filled the profile on pause, which comes before quit.
    /// </summary>
    void OnApplicationQuit()
    {
        var serializer = new XmlSerializer(typeof(BaseProfile));
        // FileMode.Create overwrites an existing file.
        using (var stream = new FileStream(_profilePath, FileMode.Create))
        {
            serializer.Serialize(stream, profile);
        }
    }
}
