using UnityEngine;

namespace TrueBullet {
    
    /// <summary>
    /// Scene-wide settings published as static _s fields so every bullet reads one shared
    /// environment. Only one instance should exist, since each copy would overwrite the statics.
    /// </summary>
    public class Environment_True : MonoBehaviour 
    {                
    	[SerializeField]
    	private Vector3 gravity = Physics.gravity; //gravity vector, Newton coordinates [m/s^2]
    	[SerializeField]
        private Vector3 north = Vector3.forward; //unit vector pointing north, Newton coordinates
    	[SerializeField][Range(-30.0f, 30.0f)]
    	private float windNorth, windEast = 20.0f, windUp; //wind in m/s, north, east, up
    	[SerializeField][Range(-90.0f, 90.0f)]
    	private float latitude = 60.0f; //Latitude of scene [deg]
		[SerializeField][Range(-0.01f, 1.4f)]
    	private float airDensity = 1.204f;  //Air density in standard metric conditions [kg/m/m/m/ (20C, 1 Bar, dry at sea level)]            
    	[SerializeField]
    	private float hoursOfDay = 24.0f; //Hours of day gives the position of the sun [h]
    	[SerializeField]
    	private float altitude; //Altitude of scene [m]
    	[SerializeField]
    	private float temperature = 20.0f; //Temperature [degC]
    	[SerializeField]
    	private float barometricPressure = 1.013e5f; //[Pascal = N/m/m = J/m/m/m]
        //Environment returns these values in units [sec]x[m] to physics as properties
        public static bool active = false; //script is present somewhere
        /// <summary>
        /// Statics hold last-written values across scene loads because nothing here resets them.
        /// </summary>
        public static Vector3 gravity_s; //gravity vector [m/s^2]
        public static Vector3 gravity_Hat_s; //unit vector in gravity direction
        public static float gravityMagnitude_s; //magnitude of gravity vector [m/s^2]           
        public static Vector3 north_Hat_s; //unit vector pointing north
        public static Vector3 east_Hat_s; //unit vector pointing east
        public static Vector3 up_Hat_s; //unit vector pointing up, opposite of gravity            
        public static Vector3 windVelocity_s; //wind velocity vector      
        public static float windNorth_s; //wind north component [m/s]
        public static float windEast_s; //wind east component [m/s]
        public static float windUp_s; //wind up component [m/s]
        public static float latitude_s; //latitude of location [deg]
        public static float hoursOfDay_s; //hours of day [h]
        public static float airDensity_s; //air density in environment [kg/m/m/m/ (20C, 1 Bar, dry at sea level)]
        public static float altitude_s; //altitude of scene [m]
        public static float temperature_s; //temperature in environment [degC]
        public static float barometricPressure_s; //barometric pressure [Pa = J/m/m/m]                                           
        public static float M_s = 28.9644e-3f; //molar mass of air [kg/mol]
        public static float R_s = 8.31432f; //universal gas constant [J/K/mol]
        public static float L_s = -0.0065f; //temp lapse rate: temp = temp + altitude x L
        //private  
        private Vector3 lastGravity, lastNorth; //the last used (changed) gravity vector and north vector

        private float lastWindNorth, lastWindEast, lastWindUp, lastLatitude, lastHoursOfDay, lastAirDensity, lastAltitude,
                    lastTemperature, lastBarometricPressure;

        private Vector3 lastGravity_s, lastNorth_s; //the last used _s (changed) gravity vector and north vector
        private float lastWindNorth_s, lastWindEast_s, lastWindUp_s, lastLatitude_s, lastHoursOfDay_s, lastAirDensity_s, lastAltitude_s,
                    lastTemperature_s, lastBarometricPressure_s;
		
		int updateCounter;
    	/// <summary>
    	/// With a 0.02 s fixed step, 10 calls give a refresh every 0.2 s. A different fixed step
    	/// changes that period.
    	/// </summary>
    	int updateIntervall = 10; //10*0.02 => update every 0.2 seconds
        void Awake() 
        {
            // Bullets check this flag; without an Environment in the scene it stays false.
            active = true;
            //_s-fields used in physics, unused script fields (no _s) only for viewing
            
            //active physics <= constant Unity pane value
            gravity_s = gravity;
            north_Hat_s = north;
            windNorth_s = windNorth;
            windEast_s = windEast;
            windUp_s = windUp;
            latitude_s = latitude;
            hoursOfDay_s = hoursOfDay;
            airDensity_s = airDensity;
            altitude_s = altitude;
            temperature_s = temperature;
            barometricPressure_s = barometricPressure;
            //null update of physics
            lastWindNorth = lastWindNorth_s = windNorth;
            lastWindEast = lastWindEast_s = windEast;
            lastWindUp = lastWindUp_s = windUp;
            gravity_Hat_s = gravity.normalized;
            gravityMagnitude_s = gravity_s.magnitude;
            up_Hat_s = -gravity_Hat_s;
            // Removes the component of north along up and renormalizes, so north stays horizontal
            // even if the inspector vector tilts. If north is parallel to gravity, the result is
            // zero and east is zero too.
            north_Hat_s = (north_Hat_s - Vector3.Dot(north_Hat_s, up_Hat_s)*up_Hat_s).normalized;
            // Cross(up, north) gives east in Unity's left-handed frame, e.g. up=(0,1,0),
            // north=(0,0,1) gives east=(1,0,0).
            east_Hat_s = Vector3.Cross(up_Hat_s, north_Hat_s);
            windVelocity_s = windNorth_s*north_Hat_s + windEast_s*east_Hat_s + windUp_s*up_Hat_s;
        }

        void FixedUpdate () 
        {
            // The post-increment makes the first FixedUpdate run the update, since 0 % 10 == 0.
            if(updateCounter++ % updateIntervall==0) 
            { //every 0.2s update updateable fields
                // Keeps hoursOfDay at 0.05 h or more, so zero or negative inspector values never
                // reach the physics.
                hoursOfDay = Mathf.Max(hoursOfDay, 0.05f); //use 00:03 at least for hoursOfDay
                // A zero gravity vector would normalize to zero and leave up, north and east
                // undefined, so a tiny upward vector stands in.
                if(gravity == Vector3.zero)
                    gravity = Vector3.up*0.00001f; //disable gravity by setting it to a tiny value pointing straight up
                
                // Each pair is synced both ways. A change made through the static wins over a
                // change in the inspector field.
                UpdateFields(ref gravity_s, ref gravity, ref lastGravity_s, ref lastGravity);
                UpdateFields(ref north_Hat_s, ref north, ref lastNorth_s, ref lastNorth);
                UpdateFields(ref windNorth_s, ref windNorth, ref lastWindNorth_s, ref lastWindNorth);
				UpdateFields(ref windEast_s, ref windEast, ref lastWindEast_s, ref lastWindEast);
				UpdateFields(ref windUp_s, ref windUp, ref lastWindUp_s, ref lastWindUp);
				UpdateFields(ref latitude_s, ref latitude, ref lastLatitude_s, ref lastLatitude);
				UpdateFields(ref hoursOfDay_s, ref hoursOfDay, ref lastHoursOfDay_s, ref lastHoursOfDay);
				UpdateFields(ref airDensity_s, ref airDensity, ref lastAirDensity_s, ref lastAirDensity);
				UpdateFields(ref altitude_s, ref altitude, ref lastAltitude_s, ref lastAltitude);
				UpdateFields(ref temperature_s, ref temperature, ref lastTemperature_s, ref lastTemperature);
				UpdateFields(ref barometricPressure_s, ref barometricPressure, ref lastBarometricPressure_s, ref lastBarometricPressure);                               
                // Unit vectors are rebuilt only on the 0.2 s tick, but wind below uses them every
                // step.
                gravity_Hat_s = gravity.normalized;
                gravityMagnitude_s = gravity_s.magnitude;
                up_Hat_s = -gravity_Hat_s;
                north_Hat_s = (north_Hat_s - Vector3.Dot(north_Hat_s, up_Hat_s)*up_Hat_s).normalized;
                east_Hat_s = Vector3.Cross(up_Hat_s, north_Hat_s);                                              
            }//wind always updated
            // Recomputed every step so code that writes windNorth_s and the others directly is
            // reflected at once.
            windVelocity_s = windNorth_s*north_Hat_s + windEast_s*east_Hat_s + windUp_s*up_Hat_s;
        }

        //same updatefield function for float and Vector3. Function checks for changes and updates field_s if needed.
        void UpdateFields(ref float field_s, ref float field, ref float lastField_s, ref float lastField) 
        {
            // Float equality is exact here on purpose: any write counts as a change, and the
            // static side is checked first so it wins when both differ.
            if(field_s != lastField_s)
                field = field_s;
            else if(field!=lastField)
                field_s = field;
            // Both "last" copies end equal to the current value, so the next call detects only new
            // edits.
            lastField_s = lastField = field_s;
        }

        /// <summary>
        /// Same rule as the float overload. Vector3 != uses Unity's approximate comparison, so very
        /// small edits may go unseen.
        /// </summary>
        void UpdateFields(ref Vector3 field_s, ref Vector3 field, ref Vector3 lastField_s, ref Vector3 lastField) 
        {
            if(field_s != lastField_s)
                field = field_s;
            else if(field != lastField)
                field_s = field;
            lastField_s = lastField = field_s;
        }
    }
}
