/*
 * Shows one scrolling banner message. Show builds the banner from the Lib package on first use,
 * and RollMessage plays the "startroll" transition, scrolls the text across, then reverses the
 * transition and hides it. status is ROLLING from the call until the reverse transition finishes,
 * then READY.
 */
using FairyGUI;
using UnityEngine;

public class RollMessagePanel : GPanelBase
{
	public RollMessageStatus status;

	private GTextField textfield;

	private static RollMessagePanel _instance;

	public static RollMessagePanel GetInstance()
	{
		if (RollMessagePanel._instance == null)
		{
			RollMessagePanel._instance = new RollMessagePanel();
		}
		return RollMessagePanel._instance;
	}

	public override void Init(GComponent c)
	{
		base.Init(c);
		this.textfield = this.gcom.GetChild("n4").asCom.GetChild("title").asTextField;
	}

	public override void Dispose()
	{
		base.Dispose();
		RollMessagePanel._instance = null;
	}

	public void RollMessage(string s)
	{
		this.Show(true);
		this.status = RollMessageStatus.ROLLING;
		this.textfield.text = s;
		// The pivot on the right edge is used as the anchor, so an x equal to the width puts the
		// left edge at 0, and tweening x to 0 slides the text left by its full width.
		this.textfield.SetPivot(1f, 0f, true);
		this.textfield.SetPosition(this.textfield.width, 6f, 0f);
		PlayCompleteCallback action = delegate
		{
			// Scroll time is 0.25 s per character, with a floor of 5 s. For example, 12 characters
			// give 3 s, which is raised to 5 s, and 40 characters give 10 s.
			float duration = 0.25f * s.Length;
			if (duration < 5f)
			{
				duration = 5f;
			}
			this.textfield.TweenMoveX(0f, duration).SetDelay(1f).SetEase(EaseType.Linear);
			this.textfield.onPositionChanged.Add(delegate()
			{
				if (this.textfield.position.x <= 0f)
				{
					// Clearing the handler makes the reverse transition start only once.
					this.textfield.onPositionChanged.Clear();
					this.gcom.GetTransition("startroll").PlayReverse(delegate
					{
						this.Show(false);
						this.status = RollMessageStatus.READY;
					});
				}
			});
		};
		this.gcom.GetTransition("startroll").Play(action);
	}

	public override void Show(bool b)
	{
		if (this.gcom == null || this.transform == null)
		{
			GComponent gcom = UIPackage.CreateObject("Lib", "Rollmessage").asCom;
			GRoot.inst.AddChild(gcom);
			gcom.sortingOrder = 501;
			gcom.position = new Vector3(177f, 96f);
			this.Init(gcom);
		}
		base.Show(b);
	}
}
