/*
 * On Start, sets a UI Text to the localized string for key and adds the instance to a static list,
 * so ReloadAll can re-read the string for every started instance. OnDestroy takes the instance out
 * of the list.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class LocalizeText : MonoBehaviour
{
	public string key;
    private static List<LocalizeText> activeTexts = new List<LocalizeText>();

	UnityEngine.UI.Text text;
	
	void Start()
	{
		text = GetComponent<UnityEngine.UI.Text>();
		
		text.text = Localization.Get(key);

        activeTexts.Add(this);
	}

    void OnDestroy()
    {
        // Removes only the first match. An instance destroyed before Start was never added, so
        // nothing is removed.
        for (int i = 0; i < activeTexts.Count; ++i)
        {
            if (activeTexts[i] == this)
            {
                activeTexts.RemoveAt(i);
                break;
            }
        }
    }


    public static void ReloadAll()
    {
        for (int i = 0; i < activeTexts.Count; ++i)
        {
            activeTexts[i].text.text = Localization.Get(activeTexts[i].key);
        }
    }
}
