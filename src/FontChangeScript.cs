/*
 * Switches a child Text between the color captured in Awake and AlternativeColor, via EnterText
 * and ExitText.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontChangeScript : MonoBehaviour {

    private Text theText;
    private Color defaultColor;
    public Color AlternativeColor;

    void Awake()
    {
        theText = GetComponentInChildren<Text>();
        defaultColor = theText.color;
    }

    public void EnterText()
    {
        theText.color = AlternativeColor;
    }

    public void ExitText()
    {
        theText.color = defaultColor;
    }
}
