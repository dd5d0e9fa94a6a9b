/*
 * Singleton popup that shows a positive change in fight power. Refresh shows the panel, places the
 * marker and arrow either side of the number, and counts the number up. Show(true) also starts a
 * 2.5-second timer that hides the panel. Hiding removes the "ui/fightpower" package and disposes
 * the panel, so the next Refresh rebuilds it along with a new MonoComponent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FairyGUI;

public class PowerChangePanel : GPanelBase
{
    MonoComponent mono;

    private static PowerChangePanel _instance;

    public static PowerChangePanel GetInstance()
    {
        if (_instance == null)
        {
            _instance = new PowerChangePanel();
        }
        return _instance;
    }

	public override void Init (GComponent c)
	{
		base.Init (c);
        mono = c.displayObject.gameObject.AddComponent<MonoComponent>();
    }

	public void Refresh(int value){
		// Zero and negative values are ignored, so nothing is shown for a drop in power.
		if(value >0){
			Show(true);
			gcom.text = value + string.Empty;
            // testPre and arrow are placed 0.75 × the title's width to the left and right of the
            // title's position.
            gcom.GetChild("testPre").position = gcom.GetChild("title").position-new Vector3(gcom.GetChild("title").width * 1.5f / 2 , 0, 0);
            gcom.GetChild("arrow").position = gcom.GetChild("title").position + new Vector3(gcom.GetChild("title").width * 1.5f / 2, 0, 0);
			gcom.GetTransition("num").Play();
		    // Show(true) has already run StopAllCoroutines, so this count-up is not cancelled by
		    // it. Running it before Show would get it cancelled.
		    mono.StartCoroutine(ani(value));	
		}
	}

	
	private IEnumerator ani(int value){
		float num = 0;
		for(int i =0;i<12;i++){
			// Twelve steps of value/12, each held for three fixed updates. For 100 the text shows
			// 8, 16, 25, … 100. At Unity's default 0.02 s fixed step this takes about 0.72 s.
			num+=value/12f;
			gcom.text = "[color=#FFFFFF,#FFD500]"+(int)num+"[/color]";
			yield return new WaitForFixedUpdate();
			yield return new WaitForFixedUpdate();
			yield return new WaitForFixedUpdate();
		}
		// The final write shows the exact value, in case float truncation left the last step
		// short.
		gcom.text ="[color=#FFFFFF,#FFD500]"+value+"[/color]";

	}
    private IEnumerator waitClose(float t)
    {
        yield return new WaitForSeconds(t);
        Show(false);
    }
		
	public override void Show (bool b)
	{
        if (gcom == null || transform == null)
        {
            UIPackage.AddPackage("ui/fightpower");
            GComponent gc = UIPackage.CreateObject("fightpower", "PowerChangePanel").asCom;
            GRoot.inst.AddChild(gc);
            Init(gc);
            gcom.fairyBatching = true;
            gcom.sortingOrder = 499;
        }
        base.Show (b);
        if (b)
        {
            // Any earlier close timer and count-up are stopped, so a repeated Refresh restarts the
            // full 2.5 seconds.
            mono.StopAllCoroutines();
            mono.StartCoroutine(waitClose(2.5f));
		}else{
            UIPackage.RemovePackage("ui/fightpower");
			Dispose();
		}
	}
    
}
