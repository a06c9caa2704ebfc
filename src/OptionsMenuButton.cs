/*
 * At Start, creates one options menu from a prefab under the game canvas and hides it; it then
 * opens on OpenMenu or when Escape is pressed while the menu is closed.
 */
using UnityEngine;

public class OptionsMenuButton : MonoBehaviour
{
    public GameObject optionsMenuPrefab;
    GameObject optionsMenuObject;
    OptionsMenu optionsMenu;

    void Start()
    {
        // optionsMenu is only set after this test, so at Start it is null and the menu is always
        // instantiated.
        if (optionsMenu == null)
        {
            optionsMenuObject = Instantiate(optionsMenuPrefab);
            optionsMenuObject.transform.SetParent(GameCanvas.instance.transform, false);
        }
        optionsMenu = optionsMenuObject.GetComponent<OptionsMenu>();
        optionsMenuObject.SetActive(false);
    }

    public void OpenMenu()
    {
        optionsMenuObject.SetActive(true);
        // Moving the menu to the last sibling draws it above the canvas's other children.
        optionsMenuObject.transform.SetAsLastSibling();
        // Show reads the current settings into the controls (and shows the panel), which CloseMenu compares against.
        optionsMenu.Show();
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !optionsMenuObject.activeInHierarchy)
        {
            OpenMenu();
        }
    }
}
