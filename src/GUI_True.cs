/*
 * Runs a timed shooting game and draws a ballistics readout for the last hit. Other code fills the
 * public hidden fields after each shot. FixedUpdate counts down the timer and detects a new hit
 * from a change in distance, then scores it. OnGUI draws the readout and a score box that switches
 * color on each scored hit, and it shows a restart button once time is up.
 */
using UnityEngine;

namespace TrueBullet{
    public class GUI_True : MonoBehaviour{

        [HideInInspector]
        public string hitTransform;

        [HideInInspector]
        public float distance;
        
        [HideInInspector]
        public float Velocity;

        [HideInInspector]
        public float timeOfFlight;

        [HideInInspector]
        public float totalLead;

        [HideInInspector]
        public float totalBulletDrop;

        [HideInInspector]
        public float totalBulletDriftRight;

        [HideInInspector]
        public float coriolisDrop;

        [HideInInspector]
        public float coriolisRight;

        [HideInInspector]
        public float windRight;

        [HideInInspector]
        public float windDrop;

        [HideInInspector]
        public float spinDriftDrop;

        [HideInInspector]
        public float spinDriftRight;

        /// <summary>
        /// The length of a game in seconds, counted down in fixed steps.
        /// </summary>
        [SerializeField] float gameDuration = 120f;
        private float lastDistance;

        private float score = 0f;

        private float thesePoints;

        private float timeLeft;

        /// <summary>
        /// This is remembered so that hitting the same object twice in a row scores zero.
        /// </summary>
        private string lastHitBox = "";

        private string info = "Shoot, don't miss!";

        /// <summary>
        /// Flipped on each new hit so that the score box alternates cyan and yellow, which marks a
        /// new result even when the text repeats.
        /// </summary>
        private bool shift;

        void Awake(){ 

            timeLeft = gameDuration;
        }

        void FixedUpdate(){
            timeLeft -= Time.fixedDeltaTime;
            // After time runs out, every step returns here, so the score stays frozen until a
            // restart.
            if(timeLeft < 0f){
                    thesePoints =  score;
                    info = "Your final score is " + thesePoints.ToString() +" points";
                    timeLeft = 0f;
                    return;
                } 
            // A change in distance is the only hit signal, so two hits at exactly the same
            // distance count once.
            if(distance != lastDistance){
                // Ignored names return before lastDistance is updated, so the check repeats each
                // step until the distance changes.
                if( hitTransform.Equals("HitPlane(Clone)") || hitTransform.Equals("Target88")) return;
                shift = !shift;
                
                if( hitTransform.Equals("Ground")){
                    thesePoints =  -2f;
                    info = "You missed " + thesePoints.ToString() +" points";
                }else if( hitTransform.Equals(lastHitBox) ){
                    thesePoints = 0f;
                    info = "Same box, zero points!";
                }else {                    
                    lastHitBox = hitTransform;
                    // Points are distance over hit velocity times ten, e.g. 300 at 600 gives 5
                    // points.
                    thesePoints = distance/Velocity*10f;
                    info = "You hit " + thesePoints.ToString() +" points";
                 }
                score += thesePoints; 

                lastDistance = distance;
            } 
        } 


 
        void OnGUI(){
            GUI.Box(new Rect(1f, 1f, 300f, 130f), 
                    "Distance to hit = " + distance.ToString() + 
                    "\nBullet hit velocity = " + Velocity.ToString() +
                    "\nTime of flight = " + timeOfFlight.ToString() +
                    "\nTotal lead = " + totalLead.ToString() +
                    "\nBullet hit transform = " + hitTransform +
                    "\nTotal bullet drop = " + totalBulletDrop.ToString() +
                    "\nTotal bullet drift right = " + totalBulletDriftRight.ToString() +
                    "\nBullet drop from Coriolis = " + coriolisDrop.ToString() +
                    "\nCoriolis drift right = " + coriolisRight.ToString() +
                    "\nBullet drop from Wind = " + windDrop.ToString() +
                    "\nWind drift right = " + windRight.ToString() +
                    "\nBullet drop from spin drift= " + spinDriftDrop.ToString() +
                    "\nSpin drift right = " + spinDriftRight.ToString()
                    , GUIStyle.none); 

            if(shift){
                GUI.color = Color.cyan;
            }else{
                GUI.color = Color.yellow;
            }

            GUI.Box(new Rect(350f, 1f, 300f, 60f),
                    "Score = " + score.ToString()  +
                    "\nTime left = " + timeLeft.ToString() + 
                    "\n" + info
                    );
                    
            // The button exists only after the game ends. Setting hitTransform to an ignored name
            // keeps the next FixedUpdate from scoring the last hit again.
            if(timeLeft <= 0f && GUI.Button(new Rect(240f, 1f, 100f, 60f), "Right click\nto restart game" ) ){

                timeLeft = gameDuration;
                info = "Restarted game";
                score = 0f;
                hitTransform = "HitPlane(Clone)";

            }
         }
 

    }
 }
