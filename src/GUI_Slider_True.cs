/*
 * Shows a slider's raw value in its child Text while the mouse is over the handle or after the
 * value changes, and restores the original label once the cursor leaves the handle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TrueBullet{

    public class GUI_Slider_True : MonoBehaviour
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
        /// Starting true makes the first pass outside the handle restore the label once; later
        /// resets happen only on leaving the handle.
        /// </summary>
        private bool cursorInHandle = true;

        void OnGUI(){
            // The y is flipped because GUI coordinates grow downward while the handle position is
            // read as bottom-up pixels.
            Rect handleScreenSpace = new Rect(new Vector2(handleRect.transform.position.x, Screen.height 
                        - handleRect.transform.position.y) + handleRect.rect.position, handleRect.rect.size);
            if (handleScreenSpace.Contains(Event.current.mousePosition)){
                cursorInHandle = true;
                text.text = slider.value.ToString();
            }else if(cursorInHandle){
                cursorInHandle = false;
                text.text = startText;
            }
        }

        public void MySliderChanged(float newValue){
            // The label follows the slider value directly, with no mapping.
            text.text = newValue.ToString();
        }

    }
}
