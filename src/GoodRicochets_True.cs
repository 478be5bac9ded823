using UnityEngine;

namespace TrueBullet {

/// <summary>
/// Computes the outgoing bullet velocity for a hit, including recoil of a hit rigidbody.
/// </summary>
public class GoodRicochets_True : MonoBehaviour
{
    /// <summary>
    /// 0 keeps the mirror reflection; 1 turns the bounce fully into the surface plane.
    /// </summary>
    [SerializeField][Range(0.0f, 1.0f)]
    private float flattenRicochet = 0.5f;

    public Vector3 GetRicochetVector(Vector3 vA1, float mA, RaycastHit bulletHit, float e) //Return new bullet velocity vector, Hollywood coordinates, [m/s]
    {
        // Mirror reflection about the surface normal, unit length.
        Vector3 naivelyCalculatedVector = (2.0f * Vector3.Dot(-vA1, bulletHit.normal)*bulletHit.normal + vA1).normalized; //[]										  
        // Projection of the incoming direction onto the surface plane. It is zero for a hit
        // straight along the normal.
        Vector3 flattenedRicochet = Vector3.Cross( Vector3.Cross(bulletHit.normal, vA1), bulletHit.normal).normalized; //[]  
        float m;
        Vector3 angularVelocityB, r, Ja, I1, I3, R;
        Quaternion Ra;
        Vector3 M1, rightHandSide;
        float Det;

        // Static geometry: speed is scaled by e alone, e.g. 100 m/s with e=0.5 leaves at 50 m/s.
        if(!bulletHit.rigidbody) //if hit has no rigidbody...
            return Vector3.Lerp(naivelyCalculatedVector, Vector3.Dot(naivelyCalculatedVector, flattenedRicochet)*flattenedRicochet, flattenRicochet)*(vA1.magnitude*e); //don't know reverse velocity since no rigidbody hit

        m = bulletHit.rigidbody.mass;//=mB [kg]
        // Equals 1/mA + 1/mB, the inverse reduced mass. Zero or negative masses give infinity or a
        // sign flip.
        float massSum_over_massProduct = (mA + m)/mA/m;  //part of the equation
        
        angularVelocityB = bulletHit.rigidbody.angularVelocity; //angular velocity of hit body [rad/s]
        r = bulletHit.point - bulletHit.rigidbody.worldCenterOfMass; //vector from center of mass of hit body to bullet hit point, [m]
        float rxy = r.x*r.y, rxz = r.x*r.z, ryz = r.y*r.z; //[m x m]
        Ja = bulletHit.rigidbody.inertiaTensor; //Ja vector of principal diagonal of diagonal inertia tensor [kg x m x m]
        
        //Local coordinate aligned inertia tensor => Vector3 Ja
        Vector3 R1, R2, R3; //Local body coordinates aligned with body
        R1 = bulletHit.transform.right; //Local body x axis vector
        R2 = bulletHit.transform.up; //Local body y axis vector
        R3 = bulletHit.transform.forward; //Local body z axis vector
        
        // Approximates the world-frame diagonal by weighting local principal moments with absolute
        // axis components. Off-diagonal terms are dropped.
        I1.x = Mathf.Abs(R1.x)*Ja.x + Mathf.Abs(R2.x)*Ja.y + Mathf.Abs(R3.x)*Ja.z; //inertia tensor diagonal in world coordinates
        I1.y = Mathf.Abs(R1.y)*Ja.x + Mathf.Abs(R2.y)*Ja.y + Mathf.Abs(R3.y)*Ja.z;
        I1.z = Mathf.Abs(R1.z)*Ja.x + Mathf.Abs(R2.z)*Ja.y + Mathf.Abs(R3.z)*Ja.z;
        I3 = massSum_over_massProduct*I1 + r.sqrMagnitude*Vector3.one - Vector3.Scale(r, r); //[]
        
        Ra = Quaternion.FromToRotation(vA1, Vector3.Lerp(naivelyCalculatedVector, Vector3.Dot(naivelyCalculatedVector, flattenedRicochet)*flattenedRicochet, flattenRicochet)); //axis angle rotation of full ricochet wrt original bullet direction
        M1 = Vector3.Cross(mA*r, vA1) + Vector3.Scale(I1, angularVelocityB); //torque, []

        //The right hand side of Cramers rule equation
        rightHandSide = massSum_over_massProduct*M1 - Vector3.Cross(r, e*(Ra*(vA1 - Vector3.Cross(angularVelocityB, r)))) + mA/m*Vector3.Cross(vA1, r);
        R = Vector3.one;
        
        //Solve with Cramers rule
        Det = 2.0f*rxy*rxz*ryz + ryz*ryz*I3.x + rxz*rxz*I3.y + rxy*rxy*I3.z - I3.x*I3.y*I3.z;
        R.x = ((ryz*ryz - I3.y*I3.z)*rightHandSide.x - (ryz*rxz+I3.z*rxy)*rightHandSide.y - (rxy*ryz+I3.y*rxz)*rightHandSide.z)/Det;
        R.y = ((rxz*rxz - I3.x*I3.z)*rightHandSide.y - (ryz*rxz+I3.z*rxy)*rightHandSide.x - (rxy*rxz+I3.x*ryz)*rightHandSide.z)/Det;
        R.z = ((rxy*rxy - I3.x*I3.y)*rightHandSide.z - (ryz*rxy+I3.y*rxz)*rightHandSide.x - (rxy*rxz+I3.x*ryz)*rightHandSide.y)/Det;

        //Backwards bullet velocity solution, translation + rotation [m/s]
        return (e*(Ra*(vA1 - Vector3.Cross(angularVelocityB, r))) + Vector3.Cross(R, r) + mA/m * vA1 ) / (1.0f + mA/m) + bulletHit.rigidbody.velocity;
    }
}
}
