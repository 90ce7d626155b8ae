/*
 * Fills one status slot with an icon and a label for a CoinsStatus and places it on a two-column
 * grid. Marking statuses use element and level in the sprite path and append a layer label.
 * Element-damage-down statuses use the element and get an element character as a prefix. All
 * others use only the status number.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatusSlot : MonoBehaviour {

    const float SLOT_X=82.9f;
    const float SLOT_Y=169.9f;

    const float SLOT_W=146.3f;
    const float SLOT_H=-40.1f;

    public Image icon;
    public Text name;
    public void setup(int i, CoinsStatus coinsStatus)
    {
        if (coinsStatus.theStatus == CoinsStatus.status.Marking)
        {
            int l = ((StatusMarking)coinsStatus).level;
            int i2 = (int)((StatusMarking)coinsStatus).curElement;
            icon.sprite = Common.LoadSprite("CoinsStatus/status_"+(int)coinsStatus.theStatus+"_"+i2+"_"+l);

            string s = string.Empty;
            // Levels 1 to 4 get a layer label; any other level leaves s empty, so the name ends in
            // "()".
            if(l==1)
            {
                s = "一層";
            }
            if (l == 2)
            {
                s = "二層";
            }
            if (l == 3)
            {
                s = "三層";
            }
            if (l == 4)
            {
                s = "四層";
            }
            name.text = UIResource.GetStatusName(coinsStatus.theStatus, i2) + "(" + s + ")";
        }
        else if (coinsStatus.theStatus == CoinsStatus.status.ElementDamageDown)
        {
            int i2 = (int)((StatusElementDeduction)coinsStatus).element;
            icon.sprite = Common.LoadSprite("CoinsStatus/status_" + (int)coinsStatus.theStatus + "_" + i2);
            string s = string.Empty;
            // Element codes 1 to 5 map to a one-character prefix; other codes leave no prefix.
            if (i2 == 1)
            {
                s= "水";
            }
            if (i2 == 2)
            {
                s = "火";
            }
            if (i2 == 3)
            {
                s = "木";
            }
            if (i2 == 4)
            {
                s = "光";
            }
            if (i2 == 5)
            {
                s = "暗";
            }
            name.text = s + UIResource.GetStatusName(coinsStatus.theStatus, i2);

        }
        else
        {
            icon.sprite = Common.LoadSprite("CoinsStatus/status_" + (int)coinsStatus.theStatus);
            name.text = UIResource.GetStatusName(coinsStatus.theStatus, 0);
        }
        // Even indices go to the left column and odd ones to the right, and each row steps down by
        // 40.1: i = 3 gives x = 1, y = 1, so the slot sits at (229.2, 129.8).
        int x = i % 2;
        int y = i / 2;

        transform.localPosition=new Vector3(SLOT_X+x*SLOT_W,
                                          SLOT_Y+y*SLOT_H,
                                          0);

    }
}
