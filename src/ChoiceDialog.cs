/*
 * Dialog with up to three choice buttons. Show sets the texts, hides any button or the header when
 * given an empty string, and remembers a target object and one method name per choice. Pressing a
 * choice closes the dialog, disables all three buttons and calls that choice's method on the
 * target through Unity's SendMessage, skipping the call when the target is null or the name is
 * empty.
 */
using UnityEngine;

using TMPro;

public class ChoiceDialog : MonoBehaviour
{

    public TextMeshProUGUI headerText;
    public TextMeshProUGUI bodyText;
    public GameObject headerObj;
    public GameObject toMessage;

    public SimpleButton choice1Button;
    public SimpleButton choice2Button;
    public SimpleButton choice3Button;

    string oneMessage = string.Empty;
    string twoMessage = string.Empty;
    string threeMessage = string.Empty;

    public void Show(string header, string body, string choice1, string choice2, string choice3, GameObject target, string onOne, string onTwo, string onThree)
    {
        this.gameObject.SetActive(true);
        this.GetComponent<PanelHideShow>().ShowAll();
        toMessage = target;

        oneMessage = onOne;
        twoMessage = onTwo;
        threeMessage = onThree;

        // Re-enables the buttons that the last choice disabled.
        choice1Button.Enable();
        choice2Button.Enable();
        choice3Button.Enable();

        if (choice1 != string.Empty)
        {
            choice1Button.buttonText.text = choice1;
            choice1Button.gameObject.SetActive(true);
        }
        else
        {
            choice1Button.gameObject.SetActive(false);
        }

        if (choice2 != string.Empty)
        {
            choice2Button.buttonText.text = choice2;
            choice2Button.gameObject.SetActive(true);
        }
        else
        {
            choice2Button.gameObject.SetActive(false);
        }

        if (choice3 != string.Empty)
        {
            choice3Button.buttonText.text = choice3;
            choice3Button.gameObject.SetActive(true);
        }
        else
        {
            choice3Button.gameObject.SetActive(false);
        }

        // An empty header hides the whole header object.
        if (header == string.Empty)
        {
            headerObj.SetActive(false);
        }
        else
        {
            headerObj.SetActive(true);
            headerText.text = header;
        }

        bodyText.text = body;
    }

    public void Close()
    {
        this.GetComponent<PanelHideShow>().Hide();
        ModalBlock.instance.Hide();
    }

    public void DisableButtons()
    {
        choice1Button.Disable();
        choice2Button.Disable();
        choice3Button.Disable();
    }

    public void Choice1()
    {
        Close();
        // The buttons stay disabled until the next Show re-enables them.
        DisableButtons();
        if(toMessage != null && oneMessage != string.Empty)
        {
            // SendMessage calls the method of this name on each component of the target object.
            toMessage.SendMessage(oneMessage);
        }
    }

    public void Choice2()
    {
        Close();
        DisableButtons();
        if (toMessage != null && twoMessage != string.Empty)
        {
            toMessage.SendMessage(twoMessage);
        }
    }

    public void Choice3()
    {
        Close();
        DisableButtons();
        if (toMessage != null && threeMessage != string.Empty)
        {
            toMessage.SendMessage(threeMessage);
        }
    }

}
