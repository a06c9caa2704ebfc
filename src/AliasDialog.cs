/*
 * Collects a player alias through an input field and offers a generated name as placeholder text.
 * OkButton checks length and bad words locally, then disables the button and asks the server.
 * AliasOk stores the alias, schedules a save and starts the game. AliasUsed shows an error and
 * re-enables the button so another name can be tried.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AliasDialog : MonoBehaviour
{
  public InputField aliasInput;
  public Text placeholderText;
  public TextMeshProUGUI errorText;
  public static AliasDialog instance;
  public SimpleButton okButton;
  private string verifiedName = string.Empty;
  private string defaultName = string.Empty;

  private void Start()
  {
    instance = this;
    GenerateName();
  }

  public void Show()
  {
    GetComponent<PanelHideShow>().ShowAll();
  }

  public void GenerateName()
  {
    aliasInput.text = string.Empty;

    defaultName = NameMaker.instance.Generate();

    placeholderText.text = defaultName;
  }

  public void OkButton()
  {
    verifiedName = aliasInput.text;

    MyUtils.Log("verified name = " + verifiedName);
    // The placeholder is only displayed text, so an empty field is replaced by the generated name
    // before the checks.
    if(verifiedName == string.Empty )
    {
      verifiedName = defaultName;
    }

    // The generated name goes through the same length and bad-word checks as a typed one.
    if(verifiedName.Length < 6)
    {
      errorText.text = "Aliases must be at least 6 characters.";
      return;
    }

    string badWord = BadWords.ContainsBadWord(verifiedName);
    MyUtils.Log("badword = " + badWord);
    if(badWord != string.Empty)
    {
      errorText.text = "Aliases cannot contain the word '" + badWord + "'";
      return;
    }

    MyUtils.Log("disabling ok button");
    okButton.Disable();

    MyUtils.Log("calling check alias");
    ServerManager.instance.CheckAlias(verifiedName);
  }

  public void AliasOk()
  {
    MyUtils.Log("alias ok");
    GetComponent<PanelHideShow>().HideAll();
    LoginManager.instance.SetPlayerAlias(verifiedName);
    PlayerSaveManager.instance.SaveAtNextSceneChange();
    LoginManager.instance.StartGame();
  }

  public void AliasUsed()
  {
    MyUtils.Log("alias used");
    errorText.text = "This name is already being used, please choose another.";
    okButton.Enable();
  }
}
