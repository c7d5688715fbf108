/*
 * Chooses an age threshold and a country id from the COPPA entries in online settings, using the
 * player's country or else the Default entry, and stores both in CustomPlayerPrefs.
 * BuildCoppaDictionary builds the lookup tables once and then runs CheckCountryAge, which also
 * sets IsOnlineAgeChecked. IsCoppaBehaviour then compares the stored age with the chosen
 * threshold.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class COPPAManager : SingletonMonoBehaviour<COPPAManager> 
{
    public Dictionary<String, int> COPPADictionary;
    public Dictionary<String, int> countryIdDictionary;
    public int ageTreshold;
    
    private SceneLoader sceneLoader;
    private string currentCountry;
    
    void Awake()
    {
        sceneLoader = new SceneLoader();
    }
    
    public string UserCountry 
    {
        get 
        {
            // Offline, the device locale region stands in for the country from online settings.
            if(Application.internetReachability == NetworkReachability.NotReachable)
            {
                return PreciseLocale.GetRegion();
            }
            else
            {
                return OnlineSettingsManager.Instance.userCountry;
            }
        }
    }
    
    public int UserAge
    {
        get 
        {
            // Returns 999 when no age is stored, so IsCoppaBehaviour stays false until an age is
            // set, unless the threshold is above 999.
            return CustomPlayerPrefs.GetInt("user_age", 999);
        }
        set 
        {
            CustomPlayerPrefs.SetInt("user_age", value);
        }
    }
    
    public bool IsCoppaBehaviour
    {
        get
        {
            // Age 10 with threshold 13 gives true; age 13 gives false.
            if(this.UserAge < ageTreshold)
                return true;
            else
                return false;
        }
    }
    
    public int CountryID
    {
        get
        {
            return CustomPlayerPrefs.GetInt("country_id", 0);
        }
        set
        {
             CustomPlayerPrefs.SetInt("country_id", value);
        }
    }
    
    public bool IsOnlineAgeChecked {get; set;}
    
    public int TresholdCheck
    {
        get
        {
            return CustomPlayerPrefs.GetInt("treshold_check", 0);
        }
        set
        {
            CustomPlayerPrefs.SetInt("treshold_check", value);
        }
    }

    /// <summary>
    /// The tables are built only on the first call, and a repeated country code makes
    /// Dictionary.Add throw. The country check runs on every call.
    /// </summary>
    public void BuildCoppaDictionary()
    {
        if(COPPADictionary == null)
        {
            COPPADictionary = new Dictionary<String, int>();
            countryIdDictionary = new Dictionary<String, int>();
            foreach (COPPAData data in OnlineSettingsManager.Settings.COPPADataSettings)
            {
                COPPADictionary.Add(data.country_Code, data.ageTreshold);
                countryIdDictionary.Add(data.country_Code, data.id);
            }
        
        }
        CheckCountryAge();
    }
    
    /// <summary>
    /// Countries missing from the table fall back to the entry keyed Default, which must exist. A
    /// threshold of 0 marks the COPPA screen as displayed on the scene loader. currentCountry is
    /// set only when the country itself is found.
    /// </summary>
    private void CheckCountryAge()
    {  
        Debug.Log(OnlineSettingsManager.Settings.FileVersion);

        if(COPPADictionary.ContainsKey(UserCountry))
        {
            ageTreshold = COPPADictionary[UserCountry];
            currentCountry = UserCountry;
            TresholdCheck = ageTreshold;
            CountryID = countryIdDictionary[UserCountry];
            if(COPPADictionary[UserCountry] == 0)
            {
                sceneLoader.IsCoppaDisplayed = true;
            }
        }
        else
        { 
            ageTreshold = COPPADictionary["Default"];
            TresholdCheck = ageTreshold;
            CountryID = countryIdDictionary["Default"];
            if(COPPADictionary["Default"] == 0)
            {
                sceneLoader.IsCoppaDisplayed = true;
            }
        }
        IsOnlineAgeChecked = true;
    }
}

/// <summary>
/// One settings entry mapping a country code to its age threshold and country id. The empty
/// constructor lets serializers create a blank instance.
/// </summary>
[Serializable]
public class COPPAData
{
    public string country;
    public string country_Code;
    public int ageTreshold;
    public int id;
    
    public COPPAData()
    {
        
    }
    
    public COPPAData(String _country, String _country_Code, int _ageTreshold, int _id)
    {
        country = _country;
        country_Code = _country_Code;
        ageTreshold = _ageTreshold;
        id = _id;
    }
}
