/*
 * Emulates a touch gesture from keyboard input, so callers get the same TouchData they would get
 * from a screen. GetTouchData is polled once per frame. The isActive flag and the kept
 * keyboardTouchData carry one gesture between calls. A gesture starts on a direction press or a
 * held Action, is updated while keys are held, and ends when they are released.
 */
using System;
using UnityEngine;

public class KeyboardInput
{
    private KeyCode? currentKey;
    private TouchData keyboardTouchData;
    private Vector2 actionDir;
    bool isActive;

    public KeyboardInput()
    {

    }

    public TouchData GetTouchData()
    {
        float h = Input.GetAxisRaw("Horizontal");
        float v = Input.GetAxisRaw("Vertical");
        Vector2 currentTouchPos = new Vector2(h, v);

        bool anyDirKeyDown = Input.GetButtonDown("Up") || Input.GetButtonDown("Down") || Input.GetButtonDown("Left") || Input.GetButtonDown("Right");
        bool anyDirKey = Input.GetButton("Up") || Input.GetButton("Down") || Input.GetButton("Left") || Input.GetButton("Right");

        bool actionKey = Input.GetButton("Action");
        bool actionKeyUp = Input.GetButtonUp("Action");

        if (!isActive)
        {
            if (anyDirKeyDown || actionKey)
            {
                keyboardTouchData = new TouchData(Vector2.zero);

                if (anyDirKeyDown)
                {
                    // Raw axes are -1, 0 or 1 for keys, so scaling by 200 turns a held Right key
                    // into an offset of (200, 0) from the zero start.
                    keyboardTouchData.UpdateTouch(currentTouchPos * 200);

                    keyboardTouchData.IsSwipe = true;
                }
                    

                isActive = true;
            }

            else if (keyboardTouchData != null && keyboardTouchData.TouchEnded)
                keyboardTouchData = null; //dump
        }

        else if (isActive)
        {
            if (!anyDirKey)
            {
                if (actionKey)
                    keyboardTouchData.UpdateTouch(Vector2.zero); //sit still if we were moving and press direction. stops the user from ending a swipe by just hitting a direction we weren't moving
                else if (actionKeyUp)
                {
                    keyboardTouchData.EndTouch();
                    isActive = false;
                }
                else
                {
                    keyboardTouchData.EndTouch();
                    isActive = false;
                }
            }
            else
                keyboardTouchData.UpdateTouch(currentTouchPos * 200);
        }

        return keyboardTouchData;
    }
}
