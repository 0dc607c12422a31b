/*
 * Turns left-mouse presses into calls on PC, passing the screen-pixel offset from the press point.
 */
using UnityEngine;

public class MainInput : MonoBehaviour
{
    public PlayerControl PC;
    bool duringPress = false;
    Vector3 from;
    Vector3 to;

    // Update is called once per frame
    void Update()
    {
        // Checked before the button-down test, so the press frame sends no drag, while the release
        // frame still sends one last drag before the shot.
        if (duringPress)
            OnMousePressAction();

        if (Input.GetMouseButtonDown(0))
        {
            OnMouseDownAction();
        }
        else if (Input.GetMouseButtonUp(0))
        {
            OnMouseUpAction();
        }
    }

    void OnMouseDownAction()
    {
        duringPress = true;
        from = Input.mousePosition;
    }
    
    void OnMousePressAction()
    {
        PC.DragRope(Input.mousePosition - from);
    }

    void OnMouseUpAction()
    {
        duringPress = false;
        to = Input.mousePosition;
        PC.ShootRope(to - from);
        PC.MouseEnd();
    }
}
