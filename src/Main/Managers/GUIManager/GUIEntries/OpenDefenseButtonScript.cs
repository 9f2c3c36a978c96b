/*
 * Sets up the button that opens the defense worlds window. In the village it shows a chain and
 * disables the button while defense is locked, and otherwise sets the click action. In any other
 * gameplay type the button destroys its own game object.
 */
using UnityEngine;

public class OpenDefenseButtonScript : ButtonScript
{
    public GameObject chainLock;

    public override void Start()
    {
        if (Main.gameplayType == GameplayType.Village)
        {
            var defenseLocked = LockManager.IsLockedDefense();
            chainLock.SetActive(defenseLocked);
            // A locked button gets no click handler at all.
            if (defenseLocked == true)
            {
                Disable();
            }
            else
            {
                OnClickMethod = () =>
                {
                    WindowManager.OpenWindow(WindowType.DEFENSE_WORLDS, true);
                };
            }
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
