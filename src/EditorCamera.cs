/*
 * Destroys its own GameObject in Awake whenever a GameManager instance already exists.
 */
using UnityEngine;
/// <summary>
/// 编辑器专用的用于编辑的用于场景的相机，实际场景中不会出现
/// </summary>
public class EditorCamera: MonoBehaviour {

	void Awake () {
		if (GameManager.GetInstance() != null)
		{
			DestroyImmediate (this.gameObject);
		}
	}
	
	void Start () {

	}
}
