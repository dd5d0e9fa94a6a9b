/*
 * Key debugging script: Home asks the current Android activity to run GoHome, Escape quits, and
 * OnGUI logs and displays the code of the last key event.
 */
using UnityEngine;
using DG.Tweening;
public class TestKeyEvent : MonoBehaviour {
    KeyCode keycode;
	// Use this for initialization
	void Start () {
	
	}

    // Update is called once per frame
    void Update () {
        if (Input.GetKeyDown(KeyCode.Home))
        {
            AndroidJavaClass pluginClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");          //获取Unity环境
            AndroidJavaObject jo = pluginClass.GetStatic<AndroidJavaObject>("currentActivity");             //当前activity  Unity和Android相互调用的关键
            jo.Call("GoHome");        

        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Application.Quit();
        }
    }
    void OnGUI()
    {
        Event e = Event.current;
        if (e.isKey)
        {
            // Kept in a field so the label still shows the last key on frames with no key event.
            this.keycode = e.keyCode;
            Debug.Log("上1个按下的键" + (int)e.keyCode + e.keyCode);
        }

        var myStyle = new GUIStyle();
        myStyle.fontSize = 35;
        myStyle.normal.textColor = Color.white;

        // Drawn on every OnGUI call; before any key is pressed it shows KeyCode.None, which is 0.
        GUI.Label(new Rect(100, 200, 500, 200), "上1个按下的键" + (int)keycode + keycode, myStyle);
    }
}
