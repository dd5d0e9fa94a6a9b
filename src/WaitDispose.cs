/*
 * Counts t seconds down in Update with scaled deltaTime, then disposes the GObject given to
 * StartDispose. Until StartDispose runs, the countdown starts at 1.
 */
using System.Collections;
using FairyGUI;
using UnityEngine;

public class WaitDispose : MonoBehaviour
{
    GObject gobj;
    float counting = 1;

    public void StartDispose(GObject obj, float t)
    {
        gobj = obj;
        counting = t;
    }

    void Update()
    {
        counting -= Time.deltaTime;
        if (counting <= 0)
        {
            gobj.Dispose();
        }
    }

    IEnumerator waitDispose(GObject obj, float time)
    {
        yield return new WaitForSeconds(time);
        obj.Dispose();
    }
}
