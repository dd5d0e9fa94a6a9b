using UnityEngine;

//TWEEN缩放(物体变大变小的脚本)
public class TweenScale : MonoBehaviour
{
	/// <summary>
	/// 是否循环
	/// </summary>
	public  bool loop ;
	/// <summary>
	/// 只一次
	/// </summary>
	public  bool once;

	/// <summary>
	/// 动画速度
	/// </summary>
	public float speed = 1f;

	public float start;
	public float to;


	private bool top = false;
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (once)
		{
			//只放大一次到目标大小
            if (transform.localScale.x < to)
            {
                float flSpeed = to - start;
                transform.localScale = new Vector3(transform.localScale.x + flSpeed * Time.deltaTime*10*speed, transform.localScale.y + flSpeed * Time.deltaTime * 10 * speed, 1f);
            }
		}
		else
		{
			//来回缩放
		    float flSpeed = to - start;
            if (!top)
            {
             
				     transform.localScale = new Vector3(transform.localScale.x 
				     + flSpeed * Time.deltaTime*10*speed, transform.localScale.y + flSpeed * Time.deltaTime* 10* speed, 1f);

                if (transform.localScale.x >= to)
                {
                    //Switch the current state: from small to large or from large to small
                    top = true;
                }
            }
            else
            {
				    transform.localScale = new Vector3(transform.localScale.x - flSpeed * Time.deltaTime * 10 * speed, transform.localScale.y - flSpeed * Time.deltaTime * 10 * speed, 1f);

                if (transform.localScale.x <= start)
                {
                    //Repeat the change animation
                    if (loop) 
                        top = false;
                    //Destroy the current animation
                    else
                        Destroy(this);
               }
            }

		}
	}

}
