/*
 * Opens and closes a chat SideBar and stores the choice in PlayerPrefs under "chatopen", where 1
 * means open. On WebGL the button deactivates itself. Awake restores the saved state and defaults
 * to open when the key is missing.
 */
using UnityEngine;

public class ButtonChat : MonoBehaviour {
    public SideBar chatBar;                            
    public bool open = true;                           
    
    private void Awake() {
        if (Application.platform == RuntimePlatform.WebGLPlayer) {  // skip for webgl
            gameObject.SetActive(false);
        } else {
            if (PlayerPrefs.HasKey("chatopen")) {
                int intOpen = PlayerPrefs.GetInt("chatopen");
                if (intOpen == 1) {
                    open = true;
                    // Keeps the ToggleButton visual in step with the restored open state.
                    GetComponent<ToggleButton>().startingState = true;
                } else {
                    open = false;
                }
            } else {
                open = true;
                GetComponent<ToggleButton>().startingState = true;
            }

            // Toggle flips open, so open is cleared first and the call sets it back and saves it.
            if (open) {
                open = false;
                Toggle();
            }
        }
    }

    public void Toggle() {
        // The bar is activated on every call, closing included, and ToggleState then switches it.
        chatBar.gameObject.SetActive(true);
        chatBar.ToggleState();
        open = !open;
        if (open) {
            PlayerPrefs.SetInt("chatopen", 1);
        } else {
            PlayerPrefs.SetInt("chatopen", 0);
        }
        // Writes the preference immediately instead of waiting for application quit.
        PlayerPrefs.Save();
    }
}
