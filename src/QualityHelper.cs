/*
 * Keeps only the preset whose index equals the hardware level as an int: Awake activates it and
 * destroys every other one. Both properties read that same slot, so the array needs an entry at
 * that index.
 */
using UnityEngine;

public class QualityHelper : MonoBehaviour {

    public GameObject[] presets;

    public GameObject enabledPresetGo { get { return presets[(int)Platform.hardwareLevel]; } }
    public Transform enabledPreset { get { return presets[(int)Platform.hardwareLevel].transform; } }

   void Awake () {
        for (int i = 0; i < presets.Length; i++) {
            if(i == (int)Platform.hardwareLevel)
                presets[i].SetActive(true);
            else
                Destroy(presets[i]);
        }
	}
	
}
