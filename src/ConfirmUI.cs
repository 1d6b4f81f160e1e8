using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the confirmui's behaviour.
/// Place this on the confirmui gameobject.
/// </summary>

public class ConfirmUI : MonoBehaviour
{
    public Button yesButton;
    public Button noButton;

    public Text questionText;
    public Text descriptionText;

    private Action<bool> _confirmCallback; //Keeps track of where the results go.

    public void Awake()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Unity calls Update only while the dialog is active, so Escape answers false only while it is
    /// shown.
    /// </summary>
    public void Update()
    {
        //Esc key is basically "No" button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            NoClick();
        }
    }

    /// <summary>
    /// Brings up confirmation ui, with questuion, description and callback.
    /// Callback option is a function with a boolean that returns true if 
    /// confirm is pressed, and false if otherwise.
    /// forceYes means there's no no button, so you have to choose yes.
    /// </summary>
    public void Show(string question, string description, Action<bool> confirmCallback, bool forceYes = false)
    {
        questionText.text = question;
        descriptionText.text = description;
        // This must be non-null, because YesClick and NoClick invoke it without a check.
        _confirmCallback = confirmCallback;

        // forceYes only hides the No button. Escape still calls NoClick.
        noButton.gameObject.SetActive(!forceYes);

        gameObject.SetActive(true);
    }

    private void Hide()
    {
        _confirmCallback = null;
        // This leaves the No button visible by default once a forceYes dialog closes.
        noButton.gameObject.SetActive(true);

        gameObject.SetActive(false);
    }

    public void YesClick()
    {
        GM.S.PlayClick();
        // The callback runs after Hide, so it may Show a follow-up question.
        Action<bool> callback = _confirmCallback;
        Hide();
        callback(true);
    }

    public void NoClick()
    {
        GM.S.PlayClick();
        Action<bool> callback = _confirmCallback;
        Hide();
        callback(false);
    }
}
