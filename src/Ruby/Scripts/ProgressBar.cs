/*
 * Shows a row of stage markers for the current level's group, centered and spaced 22 apart, with
 * stages up to the current one marked completed; Enable(false) hides every marker.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class ProgressBar : MonoBehaviour {
    public Sprite completed;
    public Sprite uncompleted;

    public List<Image> levelsImgs;

    public void Enable (bool val) {
        if (val) {
            ResetPositions ();
        } else {
            foreach (Image img in levelsImgs) {
                img.enabled = false;
            }
        }
    }

    void ResetPositions () {
        int amount = MasterFlow.allLevels[MasterFlow.currentLevel].manifest_totalStageCountInGroup;
        float gap = 22;
        float total = gap * (amount - 1);
        for (int i = 0; i < levelsImgs.Count; i++) {
            // Markers past the group's stage count are hidden, and a group with only one stage
            // shows no markers at all.
            if (i > amount - 1 || amount <= 1) {
                levelsImgs[i].enabled = false;
            } else {
                levelsImgs[i].enabled = true;
                // With 3 stages, total is 44, so the markers sit at x = -22, 0 and 22.
                levelsImgs[i].rectTransform.anchoredPosition = new Vector2 (-(total * 0.5f) + (gap * i), levelsImgs[i].rectTransform.anchoredPosition.y);
                levelsImgs[i].sprite = (MasterFlow.allLevels[MasterFlow.currentLevel].manifest_stageInGroup >= i ? completed : uncompleted);
            }
        }
    }
}
