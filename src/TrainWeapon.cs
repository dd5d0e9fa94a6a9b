/*
 * Animates a projectile GObject on the training screen toward targetpos and then removes it. Start
 * runs a coroutine picked by type: BOW flies, waits and fades its sprite out, while LINE flies and
 * then plays a hit effect on TrainDetailPanel for two seconds. gobj and targetpos must be set
 * before Start runs, and other weapon types start no coroutine.
 */
using UnityEngine;
using System.Collections;
using FairyGUI;

public class TrainWeapon : MonoBehaviour {
	public FairyGUI.GObject gobj;
	public WeaponType type;
	public Vector3 targetpos;
	// Use this for initialization
	void Start () {
		switch(type)
		{
		case WeaponType.BOW:
			StartCoroutine(BowUpdate());
			break;
		case WeaponType.LINE:
			StartCoroutine(LineUpdate());
			break;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	IEnumerator BowUpdate() {
		SpriteRenderer spriterenderer = transform.GetComponentInChildren<SpriteRenderer>();
		// Moves 600 units per second along the direction to the target, turning the transform to
		// face it, until within 10 units; it advances once per fixed update.
		while (Vector3.Distance(gobj.position, targetpos) > 10)
		{
			Vector3 dir = (targetpos - gobj.position).normalized;
			gobj.position += dir * Time.deltaTime * 600;
			transform.rotation = Quaternion.LookRotation(transform.forward, dir);
			yield return new WaitForFixedUpdate();
		}

		yield return new WaitForSeconds(1);
		// Alpha drops by 2 per second toward transparent white, so a fully opaque sprite fades in
		// about half a second before the GObject is disposed.
		while (spriterenderer.color.a > 0)
		{
			spriterenderer.color = Vector4.MoveTowards(spriterenderer.color,new Color(1,1,1,0),Time.deltaTime * 2);
			yield return new WaitForFixedUpdate();
		}
		gobj.Dispose();
	}

	IEnumerator LineUpdate() {
		SpriteRenderer spriterenderer = transform.GetComponentInChildren<SpriteRenderer>();
		while (Vector3.Distance(gobj.position, targetpos) > 10)
		{
			Vector3 dir = (targetpos - gobj.position).normalized;
			gobj.position += dir * Time.deltaTime * 600;
			transform.rotation = Quaternion.LookRotation(transform.forward, dir);
			yield return new WaitForFixedUpdate();
		}

		// The effect graph sits at the hit point with a bottom-centre pivot and is added to
		// TrainDetailPanel, so it stays while the projectile is hidden; both are disposed after
		// two seconds.
		GGraph fxgraph = new GGraph();
		fxgraph.position = gobj.position;
		fxgraph.SetPivot(0.5f,1);
		TrainDetailPanel.GetInstance().gcom.AddChild(fxgraph);
		GameObject fx = Resources.Load("sgry/fx/hitfx09") as GameObject;
		GameObject thefx = Instantiate(fx);
		thefx.transform.localScale = new Vector3(100,100,100);
		FairyGUI.GoWrapper wrap = new GoWrapper(thefx);
		fxgraph.SetNativeObject(wrap);
		gobj.visible = false;
		yield return new WaitForSeconds(2);
		fxgraph.Dispose();
		gobj.Dispose();
	}
}
