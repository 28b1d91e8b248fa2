/*
 * Static helpers store four dictionaries as separate BinaryFormatter files under
 * Application.persistentDataPath: account data, channel catalogues, EPG data and favourites. Each
 * Save rewrites the whole file from the dictionary it is given. Each Get reads the whole file back
 * and returns an empty dictionary when the file does not exist. The username overloads load every
 * entry and return only that user's, or null. Nothing is cached between calls, so callers load,
 * change and save the full dictionary.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;


public class DataHandler : MonoBehaviour
{


    /// <summary>
    /// FileMode.Create truncates any existing file, so keys missing from report are lost; pass the
    /// complete dictionary.
    /// </summary>
    public static void SaveUsersdata(Dictionary<string,USERDATA> report)
    {
        using (Stream Fstream = File.Open(Path.Combine(Application.persistentDataPath + "/", "USERDATABASE.bin"), FileMode.Create))
        {
            BinaryFormatter bformatter = new BinaryFormatter();
            bformatter.Serialize(Fstream, report);
        }
    }

    public static Dictionary<string, USERDATA> GetUsersdata()
    {
        Dictionary<string, USERDATA> Data = new Dictionary<string, USERDATA>();
        // Without this check File.Open with FileMode.Open would throw on first run; instead the
        // empty dictionary is returned.
        if (File.Exists(Application.persistentDataPath + "/USERDATABASE.bin"))
        {

            using (Stream DatabFstream = File.Open(Path.Combine(Application.persistentDataPath + "/", "USERDATABASE.bin"), FileMode.Open))
            {
                BinaryFormatter DatabFormatter = new BinaryFormatter();
                // The cast assumes the file holds exactly this dictionary type; other contents
                // fail here instead of returning data.
                Data = (Dictionary<string, USERDATA>)DatabFormatter.Deserialize(DatabFstream);
            }
        }
        return Data;
    }

    public static void SaveUsers_ChannelInfo(Dictionary<string, ServerAPIDATA> report)
    {
        using (Stream Fstream = File.Open(Path.Combine(Application.persistentDataPath, "USERCHANNELDATABASE.bin"), FileMode.Create))
        {
            BinaryFormatter bformatter = new BinaryFormatter();
            bformatter.Serialize(Fstream, report);
        }
    }

    /// <summary>
    /// Deserializes every user's catalogue to return one entry. TryGetValue leaves the result null
    /// when the file or the username is missing.
    /// </summary>
    public static ServerAPIDATA GetChannelInfo(string username)
    {
        Dictionary<string, ServerAPIDATA> UsersChannelData = new Dictionary<string, ServerAPIDATA>();
        if (File.Exists(Application.persistentDataPath + "/USERCHANNELDATABASE.bin"))
        {

            using (Stream DatabFstream = File.Open(Path.Combine(Application.persistentDataPath + "/", "USERCHANNELDATABASE.bin"), FileMode.Open))
            {
                BinaryFormatter DatabFormatter = new BinaryFormatter();
                UsersChannelData = (Dictionary<string, ServerAPIDATA>)DatabFormatter.Deserialize(DatabFstream);
            }
        }
        ServerAPIDATA mServerAPIDATA = null;
        UsersChannelData.TryGetValue(username, out mServerAPIDATA);
        return mServerAPIDATA;
    }

    /// <summary>
    /// Returns the full dictionary, which is what a caller needs to change one user and pass back
    /// to SaveUsers_ChannelInfo.
    /// </summary>
    public static Dictionary<string, ServerAPIDATA> GetChannelInfo()
    {
        Dictionary<string, ServerAPIDATA> UsersChannelData = new Dictionary<string, ServerAPIDATA>();
        if (File.Exists(Application.persistentDataPath + "/USERCHANNELDATABASE.bin"))
        {

            using (Stream DatabFstream = File.Open(Path.Combine(Application.persistentDataPath + "/", "USERCHANNELDATABASE.bin"), FileMode.Open))
            {
                BinaryFormatter DatabFormatter = new BinaryFormatter();
                UsersChannelData = (Dictionary<string, ServerAPIDATA>)DatabFormatter.Deserialize(DatabFstream);
            }
        }
        return UsersChannelData;
    }

    public static void SaveEPG(Dictionary<string, EPGDATA> report)
    {
        using (Stream Fstream = File.Open(Path.Combine(Application.persistentDataPath, "EPGDATABASE.bin"), FileMode.Create))
        {
            BinaryFormatter bformatter = new BinaryFormatter();
            bformatter.Serialize(Fstream, report);
        }
    }

    /// <summary>
    /// Null when no file exists or the username has no entry, so callers must check before use.
    /// </summary>
    public static EPGDATA GetEpgData(string username)
    {
        Dictionary<string, EPGDATA> UsersEpgData = new Dictionary<string, EPGDATA>();
        if (File.Exists(Application.persistentDataPath + "/EPGDATABASE.bin"))
        {

            using (Stream DatabFstream = File.Open(Path.Combine(Application.persistentDataPath + "/", "EPGDATABASE.bin"), FileMode.Open))
            {
                BinaryFormatter DatabFormatter = new BinaryFormatter();
                UsersEpgData = (Dictionary<string, EPGDATA>)DatabFormatter.Deserialize(DatabFstream);
            }
        }
        EPGDATA mEPGDATA = null;
        UsersEpgData.TryGetValue(username, out mEPGDATA);
        return mEPGDATA;
    }

    public static Dictionary<string, EPGDATA> GetEpgInfo()
    {
        Dictionary<string, EPGDATA> UsersEpgData = new Dictionary<string, EPGDATA>();
        if (File.Exists(Application.persistentDataPath + "/EPGDATABASE.bin"))
        {

            using (Stream DatabFstream = File.Open(Path.Combine(Application.persistentDataPath + "/", "EPGDATABASE.bin"), FileMode.Open))
            {
                BinaryFormatter DatabFormatter = new BinaryFormatter();
                UsersEpgData = (Dictionary<string, EPGDATA>)DatabFormatter.Deserialize(DatabFstream);
            }
        }
        return UsersEpgData;
    }

    #region FAVDATA
    public static Dictionary<string, FAVDATA> GetFavInfo()
    {
        Dictionary<string, FAVDATA> UsersFAVData = new Dictionary<string, FAVDATA>();
        if (File.Exists(Application.persistentDataPath + "/FAVDATABASE.bin"))
        {

            using (Stream DatabFstream = File.Open(Path.Combine(Application.persistentDataPath + "/", "FAVDATABASE.bin"), FileMode.Open))
            {
                BinaryFormatter DatabFormatter = new BinaryFormatter();
                UsersFAVData = (Dictionary<string, FAVDATA>)DatabFormatter.Deserialize(DatabFstream);
            }
        }
        return UsersFAVData;
    }

    /// <summary>
    /// Overwrites FAVDATABASE.bin with exactly the entries given, so call it with the dictionary
    /// from GetFavInfo after changing it.
    /// </summary>
    public static void SaveFav(Dictionary<string, FAVDATA> report)
    {
        using (Stream Fstream = File.Open(Path.Combine(Application.persistentDataPath, "FAVDATABASE.bin"), FileMode.Create))
        {
            BinaryFormatter bformatter = new BinaryFormatter();
            bformatter.Serialize(Fstream, report);
        }
    }

    /// <summary>
    /// Null result means no favourites file or no entry for this username yet.
    /// </summary>
    public static FAVDATA GetFavData(string username)
    {
        Dictionary<string, FAVDATA> UsersFAVData = new Dictionary<string, FAVDATA>();
        if (File.Exists(Application.persistentDataPath + "/FAVDATABASE.bin"))
        {

            using (Stream DatabFstream = File.Open(Path.Combine(Application.persistentDataPath + "/", "FAVDATABASE.bin"), FileMode.Open))
            {
                BinaryFormatter DatabFormatter = new BinaryFormatter();
                UsersFAVData = (Dictionary<string, FAVDATA>)DatabFormatter.Deserialize(DatabFstream);
            }
        }
        FAVDATA mFAVDATA = null;
        UsersFAVData.TryGetValue(username, out mFAVDATA);
        return mFAVDATA;
    }
    #endregion FAVDATA


}
