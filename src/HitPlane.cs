/*
 * Places a hit plane behind each child target, facing the camera, and shows a fading bullet mark
 * where a hit lands. The distributor's Awake creates one plane from the prefab for each child and
 * assigns that child as its follow target. Each plane's Update moves it behind its target on the
 * camera line, scales the mark by the firing distance and zoom, and lowers the mark's alpha.
 * ReceiveBulletHit moves the mark to the hit point and restores its color.
 */
using UnityEngine;

namespace TrueBullet{
  
    public class HitPlaneDistributor_True : MonoBehaviour{

        public Transform hitPlanrPrefab;

        void Awake(){  
            if(!hitPlanrPrefab){
                Debug.LogWarning("Assign hitPlanePrefab on " + name + "\n");
                return;
            }
            // The count is read before the loop because each new plane is parented here, which
            // raises childCount; new children are appended, so GetChild(i) still reaches the
            // original targets.
            int count = transform.childCount;
            for(int i = 0; i < count; ++i){
                Transform hitPlane = Instantiate(hitPlanrPrefab, Vector3.zero, Quaternion.identity);
                hitPlane.parent = transform;              
                hitPlane.GetComponent<HitPlane_True>().followTransform = transform.GetChild(i);
            }
        }
    }

    public class HitPlane_True : MonoBehaviour{
 
        public Transform followTransform; 
        
        [SerializeField] float distanceBehind = 1f;

        [SerializeField] float sizeOfPlane = 4f;

        [SerializeField] float fadeSpeed = 0.5f;

        [SerializeField] float markSize = 0.02f; 

        private Transform bulletMark;

        private Material bulletMarkMaterial;

        private Color bulletMarkColor; 

        private Vector3 markScale;

        private float firingDistance;

        private float inverseStartFieldOfView;

        void Awake(){  
            // The inverse of the current world scale, times sizeOfPlane, sets the plane's size; z
            // is kept thin at a tenth.
            Vector3 scale = new Vector3(1f/transform.lossyScale.x, 1f/transform.lossyScale.y, 0.1F/transform.lossyScale.z);
            transform.localScale = scale*sizeOfPlane;
            // The mark's scale starts as the inverse of the plane's new local scale and then
            // divides by each ancestor's scale, so markSize acts roughly in world units.
            scale.x = 1f/transform.localScale.x;
            scale.y = 1f/transform.localScale.y;
            scale.z = 1f/transform.localScale.z;
            Transform parent = transform;
            if(transform.parent){
                // The assignment in the condition walks up one parent each pass until it passes
                // the root.
                while (parent = parent.parent){
                    scale.x *= 1f/parent.localScale.x;
                    scale.y *= 1f/parent.localScale.y;
                    scale.z *= 1f/parent.localScale.z;
                }
            }   
            
            bulletMark = transform.GetChild(0); 
            bulletMark.localScale = scale*markSize; 
            bulletMark.gameObject.SetActive(true); // must be TRUE to show the bulletMark!!!             
            bulletMarkMaterial = bulletMark.gameObject.GetComponent<Renderer>().material;
            bulletMarkColor = bulletMarkMaterial.GetColor("_Color");
            markScale = bulletMark.localScale;
            // Update and ReceiveBulletHit use Camera.main, so without one the plane disables
            // itself.
            if(Camera.main) inverseStartFieldOfView = 1f/Camera.main.fieldOfView;
            else this.gameObject.SetActive(false);


        }
         
        void Start(){ 
             // A plane placed directly under its target uses the parent; planes made by the
             // distributor already have followTransform set.
             if(transform.parent && !followTransform) followTransform = transform.parent;
             else if( ! followTransform ) Debug.LogWarning("Assign followTransform on " + name + "\n");
        }
 
		void Update(){
            if(!followTransform) return;
            Color fade = Color.black;
            
            Camera camera = Camera.main;
            Vector3 directionFromCamera = followTransform.position - camera.transform.position ;  
            transform.position = followTransform.position + directionFromCamera.normalized*distanceBehind;                    
            // The plane faces along the camera-to-target line and uses the target root's up as its
            // roll reference.
            transform.rotation = Quaternion.LookRotation(directionFromCamera, followTransform.root.up); 
            // The mark scales with the last firing distance and the current field of view against
            // the starting one, e.g. a distance of 100 at half the starting FOV gives 50 times
            // markScale; before any hit the distance is 0, so the mark has zero size.
            bulletMark.localScale = markScale*firingDistance*camera.fieldOfView*inverseStartFieldOfView; 
            fade.a = fadeSpeed*Time.deltaTime;
            // Because fade is black with only alpha set, each frame lowers alpha by fadeSpeed per
            // second and leaves the color channels alone.
            bulletMarkMaterial.SetColor("_Color", bulletMarkMaterial.GetColor("_Color") - fade );
		}
        
        void ReceiveBulletHit(BulletInfo_True bulletInfo){
             bulletMark.position = bulletInfo.bulletRaycastHit.point;
             bulletMarkMaterial.SetColor("_Color", bulletMarkColor);
             // This measures from the camera to the plane, not to the hit point, and Update uses
             // it for mark scaling.
             firingDistance = (Camera.main.transform.position - transform.position).magnitude;
        }           
    }
 }
