/*
 * Serializable per-environment settings; the light direction is stored as Euler angles and
 * converted to a Quaternion on every read.
 */
using UnityEngine;
[System.Serializable]
public class EnvironmentSkin
{
    public Skin Skin;
    [SerializeField]
    private Vector3 LightDirectionEuler;
    public Texture BackgroundTexture;
    public bool AreLeafParticlesEnabled;

    public Quaternion LightDirection
    {
        get
        {
            return Quaternion.Euler(LightDirectionEuler);
        }
    }
}
