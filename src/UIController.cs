/*
 * Drives the HUD across a level. On entry it shows the level name for a delay, then fades the name
 * and a black overlay out, returns control to the player and adds the LevelBoundary mask. When
 * exitingLevel is set from outside, it fades the overlay back in and loads the next level. Every
 * frame it tints the backpack icon and the item icons by whether the player holds the backpack.
 * AddItem and RemoveItem keep one icon per collected item in a row to the right of the backpack,
 * 100 units apart.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIController : MonoBehaviour {
    private Player player;

    /// <summary>
    /// Alpha of the level-name text and the overlay on entry, counting down from 1 to 0.
    /// </summary>
    private float alphaFadeInValue = 1f;
    /// <summary>
    /// Overlay alpha on exit, counting up from 0 to 1, after which the next level loads.
    /// </summary>
    private float alphaFadeOutValue = 0f;
    public bool exitingLevel = false;
    /// <summary>
    /// Seconds each fade takes, since alpha moves by deltaTime/fadeInTime per frame.
    /// </summary>
    private float fadeInTime = 1f;
    /// <summary>
    /// Seconds the level name stays fully shown before the fade starts: 1 normally, 10 in build
    /// index 1.
    /// </summary>
    private float levelNameTimer = 1f;
    public bool enteringLevel = true;
    /// <summary>
    /// True only while the entry fade runs after the name timer; both flags clear together when the
    /// fade ends.
    /// </summary>
    public bool enteredLevel = false;

    public Image guiitem;
    private GameObject HUDFade;
    private GameObject HUDLevelName;
    private GameObject HUDBackpack;

    /// <summary>
    /// Maps each collected world item to its HUD icon. AddItem and RemoveItem keep it in step, and
    /// Update rewrites every icon's alpha.
    /// </summary>
    private Dictionary<GameObject, Image> guiitems = new Dictionary<GameObject, Image>();
    /// <summary>
    /// While true, Update leaves the hidden backpack icon alone until the player first has the
    /// backpack.
    /// </summary>
    private bool isStartOfTutorial = false;

    // Use this for initialization
    void Start () {
        player = FindObjectOfType<Player>();

        // The HUD objects are found by name, so these names must exist in the scene for Update to
        // work.
        HUDFade = GameObject.Find("HUD_Fade");
        HUDLevelName = GameObject.Find("HUD_LevelName");
        HUDBackpack = GameObject.Find("HUD_Backpack");

        // Moving the fade and then the name to the end of the sibling list draws both over the
        // other HUD children, with the name on top.
        HUDFade.transform.SetAsLastSibling();
        HUDLevelName.transform.SetAsLastSibling();

        //tut1
        if (SceneManager.GetActiveScene().buildIndex == 1) {
            // The first tutorial scene hides the backpack icon entirely.
            HUDBackpack.GetComponent<Image>().color = new Color(0f, 0f, 0f, 0f);
            isStartOfTutorial = true;
            levelNameTimer = 10.0f;
        }
    }

    // Update is called once per frame
    void Update () {
        //entering level
        if (enteringLevel) {
            // The overlay is resized every frame to cover the current screen.
            HUDFade.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);

            // Clamp01 caps one frame's step at 1, so a long frame can't skip more than one second
            // of the timer.
            levelNameTimer -= Mathf.Clamp01(Time.deltaTime);

            if (levelNameTimer <= 0.0f) {
                enteredLevel = true;

                // Example: with fadeInTime 1 at 60 fps, alpha drops by about 0.0167 a frame and
                // reaches 0 after about 60 frames.
                alphaFadeInValue -= Mathf.Clamp01(Time.deltaTime / fadeInTime);
                HUDLevelName.GetComponent<Text>().color = new Color(1f, 1f, 1f, alphaFadeInValue);
                HUDFade.GetComponent<RawImage>().color = new Color(0f, 0f, 0f, alphaFadeInValue);
                // Once the fade is done, control returns to the player and the overlay is disabled
                // so it stops covering the screen.
                if (alphaFadeInValue <= 0.0f) {
                    enteringLevel = false;
                    enteredLevel = false;
                    player.ReturnControl();
                    player.AddMask("LevelBoundary");
                    HUDFade.SetActive(false);
                }
            }
        }

        //Exiting level
        if (exitingLevel) {
            // Re-enables the overlay that was disabled when the entry fade ended.
            HUDFade.SetActive(true);

            HUDFade.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);

            alphaFadeOutValue += Mathf.Clamp01(Time.deltaTime / fadeInTime);
            HUDFade.GetComponent<RawImage>().color = new Color(0f, 0f, 0f, alphaFadeOutValue);
            if (alphaFadeOutValue >= 1f) {
                // The flag is cleared before loading so the load call is made only once.
                exitingLevel = false;
                LoadLevel.instance.LoadNextLevel();
            }
        }

        //Backpack
        if (!isStartOfTutorial) {
            // Outside the tutorial start, the icons are rewritten every frame: fully opaque with
            // the backpack, and without it a light-blue backpack with all icons at one-third
            // alpha.
            if (player.hasBackpack) {
                HasBackpack();
            } else {
                HUDBackpack.GetComponent<Image>().color = new Color(0.5f, 0.75f, 1.0f, 0.333333333333f);
                foreach (Image im in guiitems.Values) {
                    Color temp = im.color;
                    im.color = new Color(temp.r, temp.g, temp.b, 0.333333333333f);
                }
            }
        } else {
            // The tutorial lock ends on the first frame the player has the backpack, and normal
            // display resumes on the next.
            if (player.hasBackpack) { //After the start of the tutorial
                isStartOfTutorial = false;
            }
        }
    }

    //Set the look if the player has Backpack
    public void HasBackpack() {
        HUDBackpack.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, 1f);
        foreach (Image im in guiitems.Values) {
            // Only the alpha changes, so each icon keeps the RGB copied from its item's sprite
            // color.
            Color temp = im.color;
            im.color = new Color(temp.r, temp.g, temp.b, 1f);
        }
    }

    //place item on backpack
    public void AddItem(GameObject item) {
        Image newItem = Instantiate(guiitem, Vector3.zero, Quaternion.Euler(Vector3.zero));
        newItem.transform.SetParent(transform.parent);
        // Example: with 2 entries in player.collectedItems, the icon lands 200 units right of the
        // backpack.
        newItem.GetComponent<RectTransform>().anchoredPosition3D = HUDBackpack.GetComponent<RectTransform>().anchoredPosition3D + Vector3.right * 100 * player.collectedItems.Count;

        newItem.sprite = item.GetComponent<SpriteRenderer>().sprite;
        newItem.color = item.GetComponent<SpriteRenderer>().color;
        newItem.transform.localScale = Vector3.one;

        // Dictionary.Add throws if the same item object is added twice.
        guiitems.Add(item, newItem);

        // Keeps the fade overlay drawn above the new icon.
        HUDFade.transform.SetAsLastSibling();
    }

    //remove item from backpack
    //moving all items back to fill the gap
    public void RemoveItem(GameObject item) {
        float refX;
        // Icons to the right of the removed one shift left by one 100-unit slot. An unknown item
        // throws KeyNotFoundException here.
        refX = guiitems[item].transform.position.x;

        foreach (Image im in guiitems.Values) {
            // The removed icon itself isn't shifted, since its x equals refX rather than exceeding
            // it.
            if (im.transform.position.x > refX) {
                im.GetComponent<RectTransform>().anchoredPosition3D += Vector3.left * 100;
            }
        }

        Destroy(guiitems[item].gameObject);
        guiitems.Remove(item);
    }
}
