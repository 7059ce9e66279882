/*
 * Forwards a menu click to the controller, which SetController must assign first.
 */
using UnityEngine;
using UnityEngine.UI;
public class MenuItemHandler : MonoBehaviour{
    public MenuItemData menuItemData;
    protected GameController controller;
    public void OnClick()
    {
        Debug.Log("Menu clicked");
        // Passes the GameObject's name, not menuItemData.name.
        controller.LoadGame(this.name);
    }
    public void SetController(GameController gc)
    {
        controller = gc;
    }

}
