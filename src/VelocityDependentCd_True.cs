using UnityEngine;

namespace TrueBullet {

public class VelocityDependentCd_True : MonoBehaviour
{
    [Range(0.5f, 2.0f)]
    public float CdMultiplier = 1.0f;
    /// <summary>
    /// Keys on Mach number: flat 0.2 subsonic, a peak near Mach 1.1, then easing off.
    /// </summary>
    public AnimationCurve CdCurve = new AnimationCurve(new Keyframe(0.0f, 0.2f), new Keyframe(0.9f, 0.2f), new Keyframe(1.1f, 0.4f), new Keyframe(3.0f, 0.3f)); //Cd as a function of Mach number
}
}
