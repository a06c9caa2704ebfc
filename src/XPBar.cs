/*
 * Sets up the hero's level progress bar once, on Start, from XPTable: the slider spans the current
 * level's XP range, the label shows the level and the tooltip the XP still needed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class XPBar : MonoBehaviour
{
    public Slider slider;
    public TextMeshProUGUI sliderText;
    public Tooltip toolTip;

    void Start()
    {
        int curXP = Player.instance.selectedHero.xp;
        int curLevel = XPTable.instance.GetLevel(curXP);

        int nextLevelXP = XPTable.instance.GetXP(curLevel+1);

        int lastLevelXP = 0;
        // Below level 2 the bar starts at zero XP; if level 3 starts at 300 and level 4 at 600 and
        // the hero has 450, the bar runs from 300 to 600 and the tooltip asks for 150.
        if(curLevel >= 2)
        {
            lastLevelXP = XPTable.instance.GetXP(curLevel);
        }

        MyUtils.Log("xp = "+curXP+" level = "+curLevel +" nextlevel = "+nextLevelXP+" lastlevelXP = "+lastLevelXP, false);


        slider.minValue = lastLevelXP;
        slider.maxValue = nextLevelXP;
        slider.value = curXP;

        sliderText.text = "Level "+curLevel;
        toolTip.tooltipText = (nextLevelXP-curXP)+"XP needed for level "+(curLevel+1);
    }
}
