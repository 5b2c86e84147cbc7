/*
 * Shows a control hint: a panel slides to local x 0 carrying a lead text plus one or two
 * sprite-and-text pairs laid out in a centred row. It slides back to its start x after timeShown
 * seconds, or once HideInput is called. Each ShowPrompt stops the earlier hide countdown, so only
 * the newest one runs. Start records that start x and must run before a prompt hides.
 */
using UnityEngine;
using System.Collections;

public class ControlsPromptForCamera : MonoBehaviour
{
    public tk2dSprite parentTransform;
    private bool isShowing;
    public TMPro.TextMeshPro preInputText;
    public TMPro.TextMeshPro inputText1;
    public TMPro.TextMeshPro inputText2;
    public tk2dSprite inputSprite1;
    public tk2dSprite inputSprite2;
    public float timeShown;

    private float startX;

    // Use this for initialization
    void Start()
    {
        startX = parentTransform.transform.localPosition.x;
    }

    public void ShowPrompt(string _preinputText, string _inputText, string _inputSprite, float _time)
    {
        preInputText.text = _preinputText;
        inputText1.text = _inputText;
        // The one-input form hides inputSprite1 and the second text, and uses inputSprite2 as its
        // only sprite.
        inputText2.gameObject.SetActive(false);
        inputSprite1.gameObject.SetActive(false);
        inputSprite2.SetSprite(_inputSprite);
        timeShown = _time;
        isShowing = true;

        // Forces a rebuild so that renderedWidth reflects the new text before CenterPrompt
        // measures it.
        preInputText.ForceMeshUpdate();
        inputText1.ForceMeshUpdate();
        CenterPrompt();

        LeanTween.moveLocalX(parentTransform.gameObject, 0.0f, 0.5f);

        StopAllCoroutines();
        StartCoroutine(WaitToHide());
    }

    public void ShowPrompt(string _preinputText, string _inputText1, string _inputText2, string _inputSprite1, string _inputSprite2, float _time)
    {
        preInputText.text = _preinputText;
        inputText1.text = _inputText1;
        inputText2.gameObject.SetActive(true);
        inputText2.text = _inputText2;
        inputSprite1.gameObject.SetActive(true);
        inputSprite1.SetSprite(_inputSprite1);
        inputSprite2.SetSprite(_inputSprite2);
        timeShown = _time;
        isShowing = true;
        
        preInputText.ForceMeshUpdate();
        inputText1.ForceMeshUpdate();
        inputText2.ForceMeshUpdate();
        
        CenterPrompt2();

        LeanTween.moveLocalX(parentTransform.gameObject, 0.0f, 0.5f);
        
        StopAllCoroutines();
        StartCoroutine(WaitToHide());
    }

    public void HideInput()
    {
        isShowing = false;
    }

    /// <summary>
    /// Lays out text, sprite and text starting half the total width to the left. Widths 2, 1 and 3
    /// give a half of 3, putting the lead text at -3.1, the sprite centre at -0.5 and the final
    /// text at 0.1.
    /// </summary>
    private void CenterPrompt()
    {
        float textWidth = preInputText.renderedWidth;
        float spriteWidth = inputSprite2.GetBounds().size.x;
        float finalTextWidth = inputText1.renderedWidth;

        float totalSize = (textWidth + spriteWidth + finalTextWidth) / 2f;

        preInputText.transform.localPosition = new Vector3(-totalSize - 0.1f, 0, 0);
        inputSprite2.transform.localPosition = new Vector3(-totalSize + textWidth + spriteWidth / 2f, 0, 0);
        inputText1.transform.localPosition = new Vector3(-totalSize + textWidth + spriteWidth + 0.1f, 0, 0);
    }

    /// <summary>
    /// Uses the same layout for text, sprite1, text1, sprite2 and text2, with the second pair
    /// shifted a further 0.1 to the right.
    /// </summary>
    private void CenterPrompt2()
    {
        float textWidth = preInputText.renderedWidth;
        float sprite1Width = inputSprite1.GetBounds().size.x;
        float sprite2Width = inputSprite2.GetBounds().size.x;
        float finalTextWidth = inputText1.renderedWidth;
        float finalTextWidth2 = inputText2.renderedWidth;

        float totalSize = (textWidth + sprite1Width + sprite2Width + finalTextWidth + finalTextWidth2) / 2f;

        preInputText.transform.localPosition = new Vector3(-totalSize - 0.1f, 0, 0);
        inputSprite1.transform.localPosition = new Vector3(-totalSize + textWidth + sprite1Width / 2f, 0, 0);
        inputText1.transform.localPosition = new Vector3(-totalSize + textWidth + sprite1Width, 0, 0);
        inputSprite2.transform.localPosition = new Vector3(-totalSize + textWidth + sprite1Width + finalTextWidth + sprite2Width / 2f + 0.1f, 0, 0);
        inputText2.transform.localPosition = new Vector3(-totalSize + textWidth + sprite1Width + finalTextWidth + sprite2Width + 0.1f, 0, 0);
    }

    private IEnumerator WaitToHide()
    {
        float timeBeforeHiding = timeShown;

        // Counts down by frame time and stops early when HideInput clears isShowing.
        while (timeBeforeHiding > 0.0f && isShowing)
        {
            yield return new WaitForEndOfFrame();
            timeBeforeHiding -= Time.deltaTime;
        }

        LeanTween.moveLocalX(parentTransform.gameObject, startX, 0.5f);
    }
}
