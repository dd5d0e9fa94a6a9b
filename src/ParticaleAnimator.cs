/*
 * Steps the sibling ParticleSystem by hand every frame using real elapsed time, so the effect
 * keeps moving when Time.timeScale is slowed or zero.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class ParticaleAnimator : MonoBehaviour
{
    ParticleSystem particle;
    double lastTime;
    // Use this for initialization
    void Awake()
    {
        particle = GetComponent<ParticleSystem>();
    }
    void Start()
    {
        lastTime = Time.realtimeSinceStartup;       
    }

    // Update is called once per frame
    void Update()
    {
        float realdeltatime = Time.realtimeSinceStartup - (float)lastTime;
        // Simulate leaves the system paused, so it advances only through these calls; restart
        // false continues from the current state.
        particle.Simulate(realdeltatime, true, false);
        lastTime = Time.realtimeSinceStartup;
    }
}
