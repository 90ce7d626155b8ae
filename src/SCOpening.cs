/*
 * Stores the cover page controller passed to Setup; End asks it to skip the opening and does
 * nothing until Setup has run.
 */
using UnityEngine;

public class SCOpening : iMono
{
    CoverPageController coverPage;

    public SCOpening() { }

    public void Setup(CoverPageController coverPage)
    {
        this.coverPage = coverPage;
    }

    public void End()
    {
        if(coverPage != null)
        {
            coverPage.SkipOpening(true);
        }
    }
}
