/*
 * Orders cloud-save rows for the list. Saves from this device come first, and within each group a
 * newer LastWriteTime comes before an older one; equal times compare as equal.
 */
using System.Collections.Generic;
using FairyGUI;
public class SaveListIconComparor : IComparer<SaveListIcon>
{
    public int Compare(SaveListIcon x, SaveListIcon y)
    {
        if (x.isSameDevice==y.isSameDevice)
        {
            if (x.gamearchiving.LastWriteTime > y.gamearchiving.LastWriteTime)
            {
                return -1;
            }else if (x.gamearchiving.LastWriteTime == y.gamearchiving.LastWriteTime)
            {
                return 0;
            }else
            {
                return 1;
            }

        }else
        {
            if (x.isSameDevice && !y.isSameDevice)
            {
                return -1;
            }else
            {
                return 1;
            }
        }

    }
}
