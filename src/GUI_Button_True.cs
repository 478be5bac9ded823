/*
 * Swaps which of two buttons is visible: a click hides this object and shows otherButton, so a
 * pair of these acts as a toggle.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TrueBullet{
    public class GUI_Button_True : MonoBehaviour
    {

        public Button otherButton;

        public void MyButtonClicked(){
            this.gameObject.SetActive(false); 
            otherButton.gameObject.SetActive(true);
        }
    }
}
