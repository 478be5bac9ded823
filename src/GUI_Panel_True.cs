/*
 * Binds a panel of sliders to shot settings on a Gun_True component and to static Environment_True
 * values. Start collects the child sliders and fills them from the current settings, and each
 * change handler writes a slider value back. Speed, diameter and mass are shown as square roots
 * and squared on the way back, which gives finer control at small values. The pointer enter and
 * exit handlers block firing while the cursor is over the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TrueBullet{
    public class GUI_Panel_True : MonoBehaviour{ 

        [HideInInspector]
        public Gun_True gunScript;

        public Transform Gun;

        private Slider[] sliders;

        void Start(){
            // The indexes 0 to 9 used below rely on the child order returned here and assume at
            // least ten sliders.
            sliders = GetComponentsInChildren<Slider>();
            
            // If Gun is missing, gunScript stays null and every gun handler below does nothing; in
            // each failing case the sliders keep their default values.
            if( !Gun  ||  !( gunScript =Gun.GetComponent<Gun_True>()) || !Gun.gameObject.activeInHierarchy){
                Debug.LogWarning("The slider GUI does not work unless you assign, in the panel, an active transform with a Gun script on it\n");
                return;
            }

            sliders[0].value = Environment_True.windEast_s;
            sliders[1].value = Environment_True.windNorth_s;
            sliders[2].value = gunScript.fireCycleTime;
            // The square root undoes the squaring in BulletSpeed_Changed, e.g. a speed of 900 sets
            // the slider to 30.
            sliders[3].value = Mathf.Sqrt(gunScript.bulletSpeed);  
            sliders[4].value = gunScript.Cd; 
            sliders[5].value = Mathf.Sqrt(gunScript.bulletDiameter); 
            sliders[6].value = Mathf.Sqrt(gunScript.bulletMass);    
            sliders[7].value = Environment_True.latitude_s;
            sliders[8].value = gunScript.ricochetMaxBounces;
            sliders[9].value = gunScript.ricochetSoundVolume;
        }


        public void PointerEnterPanel(){
            // if the cursur is in the panel, don't fire the gun
            if(gunScript) gunScript.inhibitFire = true;
        }

        public void PointerExitPanel(){
            //okay, fire the gun
            if(gunScript) gunScript.inhibitFire = false;
        }

        public void WindEast_Changed(float newValue){
            Environment_True.windEast_s = newValue;
        }

        public void WindNorth_Changed(float newValue){
            Environment_True.windNorth_s = newValue;
        }   

        public void Cd_Changed(float newValue){
            if(gunScript) gunScript.Cd = newValue;
        }

        public void CycleTime_Changed(float newValue){
            if(gunScript) gunScript.fireCycleTime = newValue;
        }

        /// <summary>
        /// For example, a slider maximum of 40 caps this at 1600, so a speed above 1600 set
        /// elsewhere makes the slider ignored.
        /// </summary>
        public void BulletSpeed_Changed(float newValue){
            // Applies only while the current speed is not above the slider's maximum squared.
            if(gunScript && gunScript.bulletSpeed <= Mathf.Pow(sliders[3].maxValue,2f)) gunScript.bulletSpeed = newValue*newValue;
        }

        public void BulletDiameter_Changed(float newValue){
            if(gunScript) gunScript.bulletDiameter = newValue*newValue;
        }

        public void BulletMass_Changed(float newValue){
            if(gunScript) gunScript.bulletMass = newValue*newValue;
        }

        public void Latitude_Changed(float newValue){
            Environment_True.latitude_s = newValue; 
        }

        public void Ricochets_Changed(float newValue){
            // The cast truncates, so a slider value of 2.7 gives 2 bounces.
            if(gunScript) gunScript.ricochetMaxBounces = (int) newValue;
        }

         public void RicochetSoundVolume_Changed(float newValue){
            if(gunScript) gunScript.ricochetSoundVolume = newValue;
        }

        public void Autoreload_Clicked(){
            // Flips the gun's current value rather than reading a control state, so each click
            // inverts whatever the gun holds.
            if(gunScript) gunScript.autoReload = !gunScript.autoReload;
        }
        
        public void Autofire_Clicked(){
            if(gunScript) gunScript.automaticGun = !gunScript.automaticGun;
        }
 
    }
}
