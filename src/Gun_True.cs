using UnityEngine;

namespace TrueBullet {
    /// WARNING : NEVER DISABLE OR DESTROY BULLET OBJECTS !!!!!!!!
    public class Gun_True : MonoBehaviour 
    {
        /// <summary>
        /// Also fixes the pool size when Awake runs. Changing it afterwards is not picked up until
        /// a new Awake.
        /// </summary>
        public int bulletClipSize = 16; //how many bullets in clip
        public float bulletSpeed = 64.0f; //bullet muzzle speed [m/s]
        public float bulletMass = 0.009f; //bullet mass [kg]
        public float bulletDiameter = 0.009f; //bullet diameter [m]
        public float bulletLifeTime = 16.0f; //after 16s bullet mesh is removed
        [Range(0.0f, 1.0f)]
        public float Cd = 0.3f; //Drag coefficient
        [Range(0.0f, 20.0f)]
        public float hollywoodFactor = 4.0f; //Fudge factor to mimic aerodynamic drag
        /// <summary>
        /// Minimum seconds between shots while Fire1 is held in automatic mode.
        /// </summary>
        [Range(0.05f, 0.3f)]
        public float fireCycleTime = 0.15f; //Fire two bullets at time intervall of fireCycleTime. Has no meaning, if automaticGun == false
        [Range(0.0f,1.0f)]
        public float ricochetFactor = 0.5f; //How much energy is lost in bounce
        /// <summary>
        /// Range on an int field: the inspector shows 0 to 5.
        /// </summary>
        [Range(0.0f,5.0f)]
        public int ricochetMaxBounces = 2; //Maximum bullet bounces, to avoid infinite bouncing
        [Range(0.0f,1.0f)]
        public float ricochetSoundVolume = 0.3f; 
        [Range(0.0f,1.0f)]
        public float gunSoundVolume = 0.5f;
        public float bulletMarkSize = 0.2f; //bullet mark on ground size
        public bool autoReload = true;
        public bool automaticGun = true;
        public Transform bulletMeshPrefab, trailRendererPrefab; //Bullet mesh, bullet trail
        public AudioClip gunSound; //sound of a gun when firing, bullets sharing one gun share one gunSound
        public Material bulletMarkMaterial;  //bullets sharing one gun share one bullet mark material
        [Range(0.0f, 0.01f)]
        public float upAim; //Aim bullets up (relative to the gun) by this amount, [m]
        [Range(0.0f, 0.01f)]
        public float rightAim; //Aim bullets right (relative to the gun) by this amount, [m]
        
        [SerializeField]
        private bool noGravityDrop; //Inhibit gravity drop for testing.
        public Transform ricochetAudioPrefab;
        public AudioClip[] ricochetSounds;
        private Vector3 gunVelocity;
        [SerializeField]
        private bool useSpinDrift;
        [SerializeField]
        private bool useVelocityDependentCd;
        [SerializeField]
        private bool worldBallisticData; //Use ballistic data from aim direction instead from gun coordinates, default is false
         [SerializeField]
        private bool useFixedAirdensity = true;
        
        
        private AudioSource audioSource;
        private Vector3 lastGunPosition, lastGunVelocity;
        private float fireTime; //automatic gun
        [HideInInspector]
        public int bulletsCounter; //public for debugging purposes only
        [HideInInspector]
        public bool inhibitFire;
        [HideInInspector]
        public Transform[] bullets;
        /// <summary>
        /// Parallel to bullets: the same index is one pooled bullet and its script.
        /// </summary>
        private Bullet_True[] BulletScript;
        
        void Awake() 
        {
            BuildAudioSourceAndBullets();
            lastGunPosition = transform.position; //for gun velocity calculations
        }

        void Start() 
        {
            if(!Environment_True.active) //Add Environment script to the scene to get gravity drop, wind and air resistance in action instead of Vaccuum environment (what you get if you don't have an Environment=script on the scene)
                Debug.LogWarning("There is no Environment script in the scene.\nAdd it to the ground, or just any game object.\n");
        }

        void Update() 
        {
            
            bool fire = false;
            if( !inhibitFire )
            {
                // A press always fires; holding fires again only after fireCycleTime since the
                // last shot.
                if( Input.GetButtonDown("Fire1") ||	(automaticGun && Input.GetButton("Fire1") && (Time.time - fireTime>fireCycleTime)) )  //Assume these are known Input Manager values
                {
                    fire = true;
                    fireTime = Time.time;
                }
            }
            bool reload=false;
            if(Input.GetKeyDown(KeyCode.R)) 
            {
                reload =true;
            }
            
            // Finite-difference gun speed. A zero deltaTime, possible when paused, keeps the last
            // estimate.
            gunVelocity = Time.deltaTime > 0 ? (transform.position - lastGunPosition) / Time.deltaTime : lastGunVelocity;
            // Exponential smoothing: each frame keeps 75% of the previous estimate.
            gunVelocity = Vector3.Lerp(lastGunVelocity, gunVelocity, 0.25f); //smooth it out a bit
            lastGunVelocity = gunVelocity;
            lastGunPosition = transform.position;
            
            // Manual reload refills the whole pool index range, dropping any bullets still
            // unfired.
            if(reload)
			{
				bulletsCounter = bulletClipSize - 1;
			}
			else //out of ammo
			{
				// -1 means the clip is empty. Without autoReload the shot is cancelled, which
				// keeps the bullets index in range.
				if(bulletsCounter == -1)
				{
					if(autoReload)
					{
						bulletsCounter = bulletClipSize - 1;					
					}
					else
						fire = false;
				}
			}
           
            if(fire)
            {
                audioSource.PlayOneShot(gunSound, gunSoundVolume);
                // Detaching lets the bullet fly in world space instead of following the gun.
                bullets[bulletsCounter].parent = null; //free bullet
                // Settings are copied on each shot, so inspector edits apply to the next bullet
                // fired.
                BulletScript[bulletsCounter].gunVelocity = gunVelocity; //copy variables from gun to bullet
                BulletScript[bulletsCounter].ricochetSounds = ricochetSounds;
                BulletScript[bulletsCounter].ricochetFactor = ricochetFactor;
                BulletScript[bulletsCounter].ricochetMaxBounces = ricochetMaxBounces;
                BulletScript[bulletsCounter].ricochetSoundVolume = ricochetSoundVolume;
                BulletScript[bulletsCounter].bulletMarkMaterial = bulletMarkMaterial;
                BulletScript[bulletsCounter].bulletMarkSize = bulletMarkSize;
                BulletScript[bulletsCounter].noGravityDrop = noGravityDrop;
                BulletScript[bulletsCounter].bulletLifeTime = bulletLifeTime;
                BulletScript[bulletsCounter].bulletSpeed = bulletSpeed;
                BulletScript[bulletsCounter].bulletMass = bulletMass;
                BulletScript[bulletsCounter].hollywoodFactor = hollywoodFactor;
                BulletScript[bulletsCounter].Cd = Cd;
                BulletScript[bulletsCounter].d = bulletDiameter;
                BulletScript[bulletsCounter].useFixedAirdensity = useFixedAirdensity;

                BulletScript[bulletsCounter].ricochetScript = GetComponent<GoodRicochets_True>();
                BulletScript[bulletsCounter].useSpinDrift = false;
                // Assignment in the condition: the component is stored and tested for existence at
                // once.
                if( useSpinDrift )
                    if( BulletScript[bulletsCounter].spinDriftScript = GetComponent<SpinDrift_True>() )
                        BulletScript[bulletsCounter].useSpinDrift = true;
                BulletScript[bulletsCounter].useVelocityDependentCd = false;
                if( useVelocityDependentCd )
                    if( BulletScript[bulletsCounter].Cd_Script = GetComponent<VelocityDependentCd_True>() )
                        BulletScript[bulletsCounter].useVelocityDependentCd = true;
                if( BulletScript[bulletsCounter].trailRenderer )
                {
                    BulletScript[bulletsCounter].trailRendererTime = BulletScript[bulletsCounter].trailRenderer.time;
                    // Trail time is zeroed so the jump back to the muzzle draws no streak. The
                    // saved time lets the bullet restore it.
                    BulletScript[bulletsCounter].trailRenderer.time = 0.0f; //disable during recycle
                }
                else
                    BulletScript[bulletsCounter].trailRendererTime = 2.0f*Time.fixedDeltaTime;
                
                if(worldBallisticData)
                {
                    // Aim axes are built from gravity, not from the gun's roll. The gun pointing
                    // along gravity gives zero vectors.
                    BulletScript[bulletsCounter].aimRight_Hat = Vector3.Cross(transform.forward, Environment_True.gravity_Hat_s).normalized; //creates a right vector
                    BulletScript[bulletsCounter].aimUp_Hat = Vector3.Cross(transform.forward, BulletScript[bulletsCounter].aimRight_Hat); //creates up vector that is still perpendicular to transform.forward
                    BulletScript[bulletsCounter].aimForward_Hat = transform.forward;
                    
                    Vector3 right = Vector3.Cross(transform.forward, Environment_True.gravity_s).normalized; //Vector3 right is perpendicular to transform.forward and to gravity
                    Vector3 up = Vector3.Cross(transform.forward, right).normalized;
                    bullets[bulletsCounter].rotation = Quaternion.LookRotation(transform.forward + up*upAim + right*rightAim, up);
                    bullets[bulletsCounter].position = transform.position;
                } 
                else
                {
                    BulletScript[bulletsCounter].aimForward_Hat = transform.forward;
                    BulletScript[bulletsCounter].aimRight_Hat = transform.right;
                    BulletScript[bulletsCounter].aimUp_Hat = transform.up;
                    bullets[bulletsCounter].rotation = Quaternion.LookRotation(transform.forward + transform.up*upAim + transform.right*rightAim, transform.up);
                    bullets[bulletsCounter].position = transform.position;
                }
                // A bullet's first use activates it; later uses restart it through OnEnable, since
                // bullets must never be disabled.
                if(!BulletScript[bulletsCounter].gameObject.activeSelf) //new bullets are still inactive
                    BulletScript[bulletsCounter].gameObject.SetActive(true);
                else  //recycle
                {     
                    if(BulletScript[bulletsCounter].bulletMesh)                                                     
						BulletScript[bulletsCounter].bulletMesh.enabled = false; //hide bullet's mesh while recycling (see Bullet_True::OnEnable())
                    BulletScript[bulletsCounter].OnEnable();                         
                }                
                // Goes from clipSize-1 down to 0, then -1 marks empty.
                bulletsCounter--;
            }
        }

        /// <summary>
        /// Builds the audio source and the bullet pool. Always returns true.
        /// </summary>
        bool BuildAudioSourceAndBullets()
        {
            // Uses any child AudioSource first; otherwise makes a non-spatial one offset to the
            // lower right.
            if(! (audioSource = GetComponentInChildren<AudioSource>()) ) 
            {
                GameObject audioPosition = new GameObject("audioPosition");
                audioPosition.transform.position = transform.position + (transform.right - transform.up)*0.5f;
                audioPosition.transform.parent = transform;
                audioSource = audioPosition.AddComponent<AudioSource>();
                audioSource.volume = 1.0f;
                audioSource.spatialBlend = 0.0f;
                audioSource.playOnAwake = false;
            }

            if(GetComponent<Camera>()) //warn if the camera on this gun is not tagged as main camera
            {
                Transform camera = GetComponent<Camera>().transform;
                if(camera && !camera.tag.Equals("MainCamera") ) 
                    Debug.LogWarning("Tag " + camera.name + " \"MainCamera\"\n");
            }
            if(!Camera.main)
                Debug.LogWarning("There is no main Camera in the scene\n");

            if( !audioSource.clip && gunSound ) //audioSource not yet set
                audioSource.clip = gunSound;

            // Resize keeps existing entries but the loop replaces them all, so calling this again
            // would orphan old bullets.
            System.Array.Resize(ref bullets, bulletClipSize);
            System.Array.Resize(ref BulletScript, bulletClipSize);
            for(int x=0; x<bulletClipSize; x++) //Assemble bullets
            {
                if(bulletMeshPrefab)
                {
                    bullets[x] = Instantiate(bulletMeshPrefab);
                    bullets[x].parent = transform;
                    bullets[x].localPosition = Vector3.zero;
                    bullets[x].rotation = transform.rotation;
                    bullets[x].GetComponent<MeshRenderer>().enabled = false;
                } else //no renderer here, hence can't call disable.
                {
                    bullets[x] = new GameObject("bullet" + x.ToString()).transform;
                    bullets[x].parent = transform;
                    bullets[x].localPosition = Vector3.zero;
                }
                BulletScript[x] = bullets[x].gameObject.AddComponent<Bullet_True>();
                BulletScript[x].parent = transform;
                BulletScript[x].bulletMesh = bullets[x].GetComponent<Renderer>();
                BulletScript[x].ricochetSounds = ricochetSounds;
                BulletScript[x].ricochetSoundVolume = ricochetSoundVolume;
                BulletScript[x].ricochetFactor = ricochetFactor;
                BulletScript[x].ricochetMaxBounces = ricochetMaxBounces;
                BulletScript[x].bulletMarkMaterial = bulletMarkMaterial;
                BulletScript[x].bulletMarkSize = bulletMarkSize;
                BulletScript[x].noGravityDrop = noGravityDrop;
                BulletScript[x].bulletLifeTime = bulletLifeTime;
                BulletScript[x].bulletSpeed = bulletSpeed;
                BulletScript[x].bulletMass = bulletMass;
                BulletScript[x].hollywoodFactor = hollywoodFactor;
                BulletScript[x].Cd = Cd;
                BulletScript[x].d = bulletDiameter;
                BulletScript[x].useFixedAirdensity = useFixedAirdensity;
                if(ricochetAudioPrefab) //add ricochets audio prefab directly
                { 
                    BulletScript[x].ricochetAudioPrefab = ricochetAudioPrefab;
                }
                // Logs a notice when drift is wanted but the component is missing.
                if((BulletScript[x].spinDriftScript = GetComponent<SpinDrift_True>()) && useSpinDrift)
                    BulletScript[x].useSpinDrift = true;
                else if(useSpinDrift)
                    Debug.Log("No SpinDrift script on " + name + ".\nSpin drift cannot be used\n");
                if((BulletScript[x].Cd_Script = GetComponent<VelocityDependentCd_True>()) && useVelocityDependentCd)
                    BulletScript[x].useVelocityDependentCd = true;
                else if(useVelocityDependentCd)
                    Debug.Log("No VelocityDependentCd script on " + name + ".\nVelocity dependent Cd cannot be used\n");

                if(trailRendererPrefab) //Add trail 
                {
                    Transform trailRenderer = Instantiate(trailRendererPrefab).transform;
                    trailRenderer.parent = bullets[x];
                    trailRenderer.localPosition = Vector3.zero;
                    trailRenderer.rotation = transform.rotation;
                    trailRenderer.gameObject.SetActive(true);
                    BulletScript[x].trailRenderer = trailRenderer.GetComponentInChildren<TrailRenderer>();
                }
                else
                    BulletScript[x].trailRendererTime = 2.0f*Time.fixedDeltaTime;
                
            }
            bulletsCounter = bulletClipSize - 1; //start firing always from clip's last bullet
            return true;
        }
    }
}
