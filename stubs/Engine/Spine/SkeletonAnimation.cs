// Stand-in for spine-unity (Spine.Unity): the SkeletonAnimation component, which advances its AnimationState each frame.
using UnityEngine;

public class SkeletonAnimation : MonoBehaviour
{
    // Built per component, not copied by Instantiate (as in Unity, where they are not serialized).
    [System.NonSerialized]
    public Spine.Skeleton skeleton;
    [System.NonSerialized]
    public Spine.AnimationState state;
    public string initialSkinName;
    public float timeScale = 1f;

    public SkeletonAnimation()
    {
        Reset();
    }

    // Builds the skeleton and its animation state anew (tracks and event handlers are dropped); like the game's
    // skeleton assets, it starts on its looping "idle" animation.
    public void Reset()
    {
        this.skeleton = new Spine.Skeleton(new Spine.SkeletonData());
        this.state = new Spine.AnimationState(this.skeleton.data);
        this.state.SetAnimation(0, "idle", true);
    }

    protected void Update()
    {
        this.state.Update(Time.deltaTime * this.timeScale);
    }
}

// src names the component both globally and as Spine.Unity.SkeletonAnimation; this one (the name prefabs give)
// derives from the global one, so GetComponent finds it under either name.
namespace Spine.Unity
{
    public class SkeletonAnimation : global::SkeletonAnimation
    {
    }
}
