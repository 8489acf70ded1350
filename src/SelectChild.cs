/*
 * Shows at most one entry of selectPool: assigning SelectedIndex activates that entry and
 * deactivates every other non-null one. The serialized index is reapplied on enable and on
 * inspector edits.
 */
using UnityEngine;

public class SelectChild : MonoBehaviour {

    public GameObject[] selectPool;

    [SerializeField]
    int selectedIndex = -1;
    public int SelectedIndex {
        get {
            return selectedIndex;
        }
        set {
            if (selectPool == null) {
                selectedIndex = -1;
                return;
            }

            // An index past the end becomes -1; a negative index is kept as given. Either way no
            // entry matches.
            selectedIndex = value < selectPool.Length ? value : -1;

            for (int i = 0; i < selectPool.Length; i++) {
                if (selectPool[i] != null) selectPool[i].SetActive(i == selectedIndex);
            }
        }
    }

    void OnValidate() {
        UpdateSelection();
    }
    void OnEnable() {
        UpdateSelection();
    }
    void UpdateSelection() {
        SelectedIndex = selectedIndex;
    }
}
