using UnityEngine;

namespace TrueBullet {

/// <summary>
/// Holds coefficients only; bullets read them when spin drift is on.
/// </summary>
public class SpinDrift_True : MonoBehaviour
{
    public float dM_dAlpha = 0.005f; //Coeff dM wrt yaw of repose AOA
    public float dCd_dAlphaSquared = 0.02f;
    public float riflePitch_in_calibers = 30.0f; //Higher the number, lower the drift on average
}
}
