/*
 * Shows at most one random decoration child each time this object is enabled. It asks
 * RandomStuffManager which types are available, keeps the last available one in enum order, picks
 * a random child of that type, records the show time and activates only that child.
 */
using System.Collections.Generic;
using UnityEngine;
public class RootRandomStuff : MonoBehaviour
{
    private RandomStuffComponent[] children;

    private RandomStuffComponent[] Children
    {
        get
        {
            if (children == null)
            {
                // Includes inactive children, since the loop below deactivates all but one of
                // them.
                children = gameObject.GetComponentsInChildren<RandomStuffComponent>(true);
            }
            return children;
        }
    }

    private void OnEnable()
    {
        RandomStuffType availableStuffType = RandomStuffType.None;
        // Later available types overwrite earlier ones, so only one type is used.
        foreach (RandomStuffType type in System.Enum.GetValues(typeof(RandomStuffType)))
        {
            if (SingletonMonoBehaviour<RandomStuffManager>.Instance.IsAvailableRandomStuff(type))
            {
                availableStuffType = type;
            }
        }
        IList<int> availableIndicies = new List<int>();
        if (availableStuffType != RandomStuffType.None)
        {
            for (int i = 0; i < Children.Length; i++)
            {
                if (Children[i].StuffType == availableStuffType)
                {
                    availableIndicies.Add(i);
                }
            }
        }
        // Stays -1 when nothing matches, which makes the loop below deactivate every child.
        int randomIndex = -1;
        if (availableIndicies.Count > 0)
        {
            SingletonMonoBehaviour<RandomStuffManager>.Instance.LastStuffShowTime = SingletonMonoBehaviour<GameManager>.Instance.Date;
            randomIndex = ArrayExtention.RandomObject(availableIndicies);
        }
        for (int i = 0; i < Children.Length; i++)
        {
            Children[i].gameObject.SetActive(i == randomIndex);
        }
    }
}
