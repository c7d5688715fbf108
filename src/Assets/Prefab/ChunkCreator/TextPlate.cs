/*
 * Decides on each enable whether a plate shows a localised text, and which. Once enough seconds
 * have passed since the last plate recorded in StatisticsManager, it shows either the large or the
 * small plate with equal odds, fills its label from a key with a random number, and records the
 * time. OnDisable hides both, so a reused plate starts empty. The last number per size is static,
 * shared by all plates.
 */
using UnityEngine;
using TMPro;

public class TextPlate : LevelComponent
{
    [SerializeField]
    private Transform largeTextPlateRootTransform;
    [SerializeField]
    private Transform smallTextPlateRootTransform;
    [SerializeField]
    private GameObject largeTextPlateRootGameObject;
    [SerializeField]
    private GameObject smallTextPlateRootGameObject;
    [SerializeField]
    private TextMeshPro largeTextLabel;
    [SerializeField]
    private TextMeshPro smallTextLabel;
    [SerializeField]
    private string largeTextKey;
    [SerializeField]
    private string smallTextKey;
    [SerializeField]
    private int largeCount;
    [SerializeField]
    private int smallCount;
    [SerializeField]
    private int secondsBetweenTextPlateLowerLimit = 30;
    [SerializeField]
    private int secondsBetweenTextPlateUpperLimit = 60;
    private StatisticsManager statisticsManager;
    private static int _lastBigText = 0;
    private static int _lastSmallText = 0;


    /// <summary>
    /// The threshold is rolled anew on each read: with limits 30 and 60 the integer Random.Range
    /// gives 30 to 59 seconds.
    /// </summary>
    private bool IsPlateAvailable
    {
        get
        {
            int randomSecond = UnityEngine.Random.Range(secondsBetweenTextPlateLowerLimit, secondsBetweenTextPlateUpperLimit);
            bool result = statisticsManager.LastTextPlateInterval.TotalSeconds >= randomSecond;
            return result;
        }
    }

    /// <summary>
    /// Cached in Awake, which Unity runs before the first OnEnable.
    /// </summary>
    private void Awake()
    {
        statisticsManager = SingletonMonoBehaviour<StatisticsManager>.Instance;
    }

    private void OnEnable()
    {
        if (IsPlateAvailable)
        {
            GenerateRandomParameters();
            statisticsManager.LastTextPlate = SingletonMonoBehaviour<GameManager>.Instance.Date;
        }
    }

    private void OnDisable()
    {
        DisableTextPlate();
    }

    private void GenerateRandomParameters()
    {
        if (UnityEngine.Random.value > 0.5f)
        {
            largeTextPlateRootGameObject.SetActive(true);
            largeTextLabel.text = GenerateRandomText(largeTextKey, largeCount, isBigText: true);
        }
        else
        {
            smallTextPlateRootGameObject.SetActive(true);
            smallTextLabel.text = GenerateRandomText(smallTextKey, smallCount, isBigText: false);
        }
    }

    private void DisableTextPlate()
    {
        largeTextPlateRootGameObject.SetActive(false);
        smallTextPlateRootGameObject.SetActive(false);
    }

    /// <summary>
    /// Rerolls while the number equals the last one of that size, unless max is 1 or less, where a
    /// repeat is unavoidable. With max 3 and last 2, a roll of 2 is rejected and a roll of 1 gives
    /// the key prefix.1.
    /// </summary>
    private string GenerateRandomText(string keyPrefix, int max, bool isBigText)
    {
        int randomNumber = UnityEngine.Random.Range(1, max + 1);
        int lastText = isBigText ? _lastBigText: _lastSmallText;

        do
        {
            randomNumber = UnityEngine.Random.Range(1, max + 1);
        }
        while (randomNumber == lastText && max > 1);

        if (isBigText)
        {
            _lastBigText = randomNumber;
        }
        else
        {
            _lastSmallText = randomNumber;
        }

        string key = string.Format("{0}.{1}", keyPrefix, randomNumber);
        return SingletonMonoBehaviour<LocalisationManager>.Instance.GetTextByKey(key);
    }
}
