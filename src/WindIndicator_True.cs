/*
 * Spawns optional wind and north arrows as children of this object and, each frame, points them
 * along the wind velocity and north direction held in Environment_True, with up opposite gravity.
 * Awake creates the arrows; Update only touches arrows that were created.
 */
using UnityEngine;

namespace TrueBullet
{
    public class WindIndicator_True : MonoBehaviour
    {
        public Vector3 windArrowPosition = new Vector3(0, -0.17f, 0.4f);
        public Vector3 northArrowPosition = new Vector3(0, -0.17f, 0.4f);

        public float windArrowScale = 0.01f;
        public float northArrowScale = 0.04f;

        public Transform windArrowPrefab;
        public Transform northArrowPrefab;
        public bool showWind = true;
        public bool showNorth = false;

        Transform windArrow;
        Transform northArrow;
        Vector3 inverseLossyScale;

        void Awake ()
        {
            // The reciprocal of the world scale cancels inherited scaling, so arrow sizes are in
            // world units.
            inverseLossyScale = new Vector3 (1 / transform.lossyScale.x, 1 / transform.lossyScale.y, 1 / transform.lossyScale.z);
            if (!windArrowPrefab && showWind) {
                Debug.LogWarning ("No windArrowPrefab assigned on " + name + "\n");
            } else if (showWind) {
                windArrow = Instantiate (windArrowPrefab);
                windArrow.parent = transform;
                // Each offset component is divided by the world scale so the arrow sits that far
                // in world units.
                windArrow.localPosition = new Vector3 (windArrowPosition.x / transform.lossyScale.x, windArrowPosition.y / transform.lossyScale.y, windArrowPosition.z / transform.lossyScale.z);
            }
            if (!northArrowPrefab && showNorth) {
                Debug.LogWarning ("No northArrowPrefab assigned on " + name + "\n");
                return;
            } else if (showNorth && northArrowPrefab) {
                northArrow = Instantiate (northArrowPrefab);
                northArrow.parent = transform;
                northArrow.localPosition = new Vector3 (northArrowPosition.x / transform.lossyScale.x, northArrowPosition.y / transform.lossyScale.y, northArrowPosition.z / transform.lossyScale.z);
                northArrow.localScale = inverseLossyScale * northArrowScale;
            }
        }

        void Update ()
        {
            if (windArrow) {
                // Length grows with the square root of wind speed: speed 4 gives twice
                // windArrowScale, and zero wind shrinks the arrow to nothing.
                windArrow.localScale = inverseLossyScale * windArrowScale * Mathf.Sqrt (Environment_True.windVelocity_s.magnitude);
                // LookRotation needs a nonzero direction, so in calm air the arrow keeps its last
                // rotation.
                if (Environment_True.windVelocity_s != Vector3.zero) {
                    windArrow.rotation = Quaternion.LookRotation (Environment_True.windVelocity_s, -Environment_True.gravity_s);
                }
            }
            if (northArrow) {
                northArrow.rotation = Quaternion.LookRotation (Environment_True.north_Hat_s, -Environment_True.gravity_s);
            }
        }
    }
}
