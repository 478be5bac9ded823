/*
 * Toggles slow motion with N and cursor lock with L, keeping a private flag for each so every key
 * press flips that state.
 */
using UnityEngine;

namespace TrueBullet {

public class ToggleLockCursor_True : MonoBehaviour
{
    bool slomo;
    bool cursorLocked;
    public float slomoOnKeyN = 0.3f;

    void Awake()
    {
        // cursorLocked is private and not serialized, so it starts false here.
        if(cursorLocked) //was locked in initial settings
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    void Update()
    {
        if(Input.GetKeyDown(KeyCode.N))
        {
            if(!slomo)
            {
                // slomoOnKeyN is written to Time.timeScale as is, so 0.3 runs game time at three
                // tenths of real speed.
                Time.timeScale = slomoOnKeyN;
                slomo = true;
            } else
            {
                // Leaving slow motion always restores 1.0, not whatever scale was set before.
                Time.timeScale = 1.0f;
                slomo = false;
            }
        }
        if(Input.GetKeyDown(KeyCode.L)) //toggle cursor lock
        { 
            if(!cursorLocked)
            {
                Debug.Log("Cursor locked");
    			// Locking hides the cursor and unlocking shows it, so visibility follows
    			// cursorLocked.
    			Cursor.lockState = CursorLockMode.Locked;
				Cursor.visible = false;
                cursorLocked = true;
            } else
            {
                Debug.Log("Cursor unlocked");
				Cursor.lockState = CursorLockMode.None;
				Cursor.visible = true;
                cursorLocked = false;
            }
        }                                                                                                                                           
    }
}
}
