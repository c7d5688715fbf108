/*
 * Holds a high score in one static property readable from anywhere.
 */
using UnityEngine;
using Newtonsoft.Json;

public class CloudVariables : MonoBehaviour 
{
    public static int HighScore { get; set; }
}
