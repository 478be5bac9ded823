/*
 * Shows a slider's squared value in its child Text while the mouse is over the handle or after the
 * value changes, and puts the original label back when the cursor leaves the handle. This pairs
 * with the square-root mapping used for quadratic settings.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TrueBullet{

    public class GUI_SliderQuadratic_True : MonoBehaviour
    {
        private Slider slider; 
        private Text text;
        private string startText;
        private RectTransform handleRect;
        void Awake(){
            slider = GetComponent<Slider>();
            text = GetComponentInChildren<Text>();
            startText = text.text;
            handleRect = slider.handleRect;
        }
        

        /// <summary>
        /// Starting true lets the first OnGUI pass outside the handle restore the label once; after
        /// that only a hover-to-outside change resets it.
        /// </summary>
        private bool cursorInHandle = true;

        void OnGUI(){
            // GUI coordinates run down from the top, so the handle's y is flipped against
            // Screen.height; its transform position is taken as pixels.
            Rect handleScreenSpace = new Rect(new Vector2(handleRect.transform.position.x, Screen.height 
                        - handleRect.transform.position.y) + handleRect.rect.position, handleRect.rect.size);
            if (handleScreenSpace.Contains(Event.current.mousePosition)){
                cursorInHandle = true;
                float v = slider.value;
                v *= v;
                text.text = v.ToString();
            }else if(cursorInHandle){
                cursorInHandle = false;
                text.text = startText;
            }
        }

        public void MySliderChanged(float newValue){
            // The label shows the squared value, e.g. a slider at 30 reads 900.
            text.text = Mathf.Pow(newValue,2f).ToString();
        }
    }
}
