/*
 * Drives a Rigidbody around a horizontal circle about a fixed center at constant speed, and plays
 * its AudioSource when a bullet hit arrives. Awake caches the components, sets the audio to 3D
 * with linear rolloff and puts the body on the circle at its current height. After that,
 * FixedUpdate runs each physics step: it sets the tangential velocity to the speed and pulls the
 * body toward the center. The sign of speed picks the direction of travel.
 */
using UnityEngine;

namespace TrueBullet{

    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(AudioSource))]
    public class CircularMotion_True : MonoBehaviour
    {
        [SerializeField]
        private Vector3 center = Vector3.zero;

        [SerializeField]          
        private float radius = 10f;

        [SerializeField]          
        private float speed = 5f;

        [SerializeField]          
        private Rigidbody theRigidbody;

        private AudioSource audioSource;

       private void Awake()
        {
            // The assignment inside the condition caches the Rigidbody, and FixedUpdate uses it
            // without a null check.
            if(!( theRigidbody = GetComponent<Rigidbody>())){
                Debug.LogWarning("CircularMotion script on  " + name + " requires a Rigidbody component.\n");
            }
            if(audioSource = GetComponent<AudioSource>()){
                audioSource.spatialBlend = 1f;
                audioSource.rolloffMode = AudioRolloffMode.Linear;
           }

            // With the center near the origin, the body starts radius units along forward;
            // otherwise it goes to -center.normalized*(radius-|center|), e.g. center (20,0,0) and
            // radius 10 give (10,0,0).
            if(center.magnitude < 10f)transform.position = radius*Vector3.forward + transform.position.y*Vector3.up;
            else transform.position = -center.normalized*(radius-center.magnitude) + transform.position.y*Vector3.up;

            
      }
 
       void FixedUpdate()
        {
            // velocity is tangential to a line from the center to the point
            Vector3 fromCenter = transform.position - center;
            // Flattening the radial vector keeps the tangent and the pull horizontal whatever the
            // body's height.
            fromCenter.y = 0f;
            // Crossing the radial vector with up gives the horizontal tangent, and a negative
            // speed reverses it.
            Vector3 direction = Vector3.Cross(fromCenter, Vector3.up).normalized*Mathf.Sign(speed); 
            
            //change to the tangential velocity...
            Vector3 velocityChange = direction*(Mathf.Abs(speed) - Vector3.Dot(theRigidbody.velocity, direction));
            // radial acceleration is v^2 /r toward the center
            float radialAcceleration = -speed*speed/ Mathf.Abs(radius) + Mathf.Abs(radius) - fromCenter.magnitude;
            // The force point keeps x and z but takes y of zero.
            Vector3 position = transform.position  - transform.position.y*Vector3.up; // force on ground
            
            // keep the velocity constant
            theRigidbody.AddForceAtPosition(velocityChange, position, ForceMode.VelocityChange);   
            // add force toward the center, to make it curve
            theRigidbody.AddForceAtPosition( radialAcceleration * fromCenter.normalized, position, ForceMode.Acceleration);      
        }

            
        /// <summary>
        /// Only plays the hit sound, and does nothing without an AudioSource.
        /// </summary>
        void ReceiveBulletHit(BulletInfo_True bulletInfo){

            if(audioSource){
                audioSource.Play();
            }
        } 

 
    }


}
