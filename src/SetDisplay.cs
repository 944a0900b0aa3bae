/*
 * Shows a level card that widens when hovered, clicked or snapped to. Init fills in the texts and
 * progress arcs and picks which action button is the openButton. Hover sets peek, and a click or
 * Snap sets open. UpdateSlide turns these into a target of 0 or 1, FixedUpdate moves slide toward
 * it, and the slide setter resizes the card, moves the button and moves the memorised label. The
 * static currentlyOpen lets only one card be open at a time.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SetDisplay : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// This is shared by every card and holds the one card that is open, or null.
    /// </summary>
    private static SetDisplay currentlyOpen;

    /// <summary>
    /// When true, hover and click are ignored and the card opens only through Snap.
    /// </summary>
    [SerializeField] private bool openOnSnap;

    [Space]
    [SerializeField] private LayoutElement layoutElement;
    [SerializeField] private RectTransform body;
    [SerializeField] private float closedWidth;
    [SerializeField] private float openWidth;

    [Space]
    [SerializeField] private Text nameText;
    [SerializeField] private Text labelText;
    [SerializeField] private Text learntText;
    [SerializeField] private Text learningText;
    [SerializeField] private Text memorisedText;
    [SerializeField] private Text totalText;
    [SerializeField] private Text detailHeadText;
    [SerializeField] private Text detailBodyText;
    [SerializeField] private Image learningArc;
    [SerializeField] private Image learntArc;
    [SerializeField] private Image memorisedArc;
    [SerializeField] private GameObject progressObject;
    [SerializeField] private GameObject detailObject;

    [Space]
    [SerializeField] private GameObject comingSoonObject;
    [SerializeField] private Button beginButton;
    [SerializeField] private Button continueButton;
    [SerializeField] private Button skipButton;
    [SerializeField] private Image mouseOverImage;
    [SerializeField] private Color beginColor;
    [SerializeField] private Color continueColor;
    [SerializeField] private Color skipColor;
    [SerializeField] private Color comingSoonColor;

    [Space]
    [SerializeField] private Toggle detailToggle;
    [SerializeField] private GameObject newLevelPopup;

    [Space]
    [SerializeField] private RectTransform memorisedRect;
    [SerializeField] private Vector2 memClosedPos;
    [SerializeField] private Vector2 memOpenPos;

    [Space]
    [SerializeField] private ScrollRectEnsureVisible scroll;

    [Space]
    [SerializeField] private Dashboard dashboard;

    [Space]
    [SerializeField] private ConfirmSkip skip;

    private int level;
    private bool lastLevel;
    private GameObject openButton;

    private bool _peek;
    private bool _open;

    private bool peek
    {
        get { return _peek; }
        set
        {
            _peek = value;
            UpdateSlide();
        }
    }
    private bool open
    {
        get { return _open; }
        set
        {
            _open = value;
            // Opening B while A is open sets A.open to false, and A's setter clears currentlyOpen;
            // B then takes its place just below.
            if (open && currentlyOpen != null && currentlyOpen != this)
            {
                currentlyOpen.open = false;
            }
            if (!open && currentlyOpen == this)
            {
                currentlyOpen = null;
            }
            if (open)
            {
                currentlyOpen = this;
                // The card is centred only in hover mode and when a scroll is assigned.
                if (!openOnSnap && scroll)
                    scroll.CenterOnItem((RectTransform)transform);
            }
            UpdateSlide();
        }
    }
    private float _slide = -1f;
    private float target;

    private int snapIndex;

    private float slide
    {
        get { return _slide; }
        set
        {
            // Clamping lets the stepping in FixedUpdate land exactly on 0 or 1. Example at slide
            // 0.5: width is halfway between closed and open, and the button's anchors span y from
            // -0.5 to 0.5, so half of it shows.
            _slide = Mathf.Clamp01(value);
            layoutElement.preferredWidth = Mathf.Lerp(closedWidth, openWidth, slide);
            if (body)
            {
                body.sizeDelta = new Vector2(Mathf.Lerp(closedWidth, openWidth, slide), 0);
            }
            buttRect.anchorMax = new Vector2(1f, slide);
            buttRect.anchorMin = new Vector2(0f, slide - 1f);
            // The button is hidden only when the card is fully closed.
            openButton.SetActive(!(slide == 0));
            memorisedRect.anchoredPosition = Vector2.Lerp(memClosedPos, memOpenPos, slide);
        }
    }

    private User user { get { return Controller.currentUser; } }

    private RectTransform buttRect { get { return openButton.GetComponent<RectTransform>(); } }

    private static string[] chinese = new string[]
    {
        "Intro",
        "1",
        "2",
        "3",
        "4",
        "5",
        "6",
    };
    private static string[] english = new string[]
    {
        "Intro",
        "One",
        "Two",
        "Three",
        "Four",
        "Five",
        "Six"
    };
    private static string[] detailsHead = new string[]
    {
        "Basic Intro Level",
        "Level 1 – Basic level",
        "Level 2 – Basic level",
        "Level 3 – Intermediate level",
        "Level 4 – Intermediate level",
        "Level 5 – Advanced level",
        "Level 6 - Advanced level"
    };
    private static string[] detailsBody = new string[]
    {
        "Designed for beginners of Chinese to get the hang of the basics. Concentrates on learning simple words and pinyin, before diving into Chinese characters.",
        "Intended to get your feet off the ground, introduce yourself, learn simple phrases. Estimated time to completion: 20 hours",
        "After completion, you will have the tools you need to master “basic” Chinese, communicate in simple phrases and have beginner level conversations.Estimated time to completion: 20 hours",
        "Will be able to communicate at a basic level in Chinese when travelling in China, and in your daily, academic and professional life. Estimated time to completion: 40 hours",
        "Will be able to converse in Chinese on a wide range of topics and understand the gist of most articles you read. Estimated time to completion: 80 hours",
        "Will be able to read newspapers and magazines, enjoy Chinese film and plays, and give a full-length speech in Chinese",
        "Test takers can easily comprehend written and spoken information in Chinese and can effectively express themselves in Chinese, both orally and on paper"
    };

    /// <summary>
    /// openButton must be chosen before the final slide assignment, because the slide setter uses
    /// it.
    /// </summary>
    public void Init(int level)
    {
        this.level = level;

        lastLevel = user.lastLevel == level;

        var levelWords = DataManager.WordsAtLevel(level);
        bool available = levelWords != null;
        // A level can be entered only at or below the user's defaultLevel; higher levels get the
        // skip button.
        bool canAccess = level <= user.defaultLevel;

        // Init can run again on the same card from LevelProgress.Refresh, so the button chosen
        // last time is hidden first.
        if (openButton) openButton.SetActive(false);
        // The checks run in order: no words (coming soon), then no access (skip), then continue,
        // then begin.
        if (!available)
        {
            openButton = comingSoonObject;
            mouseOverImage.color = comingSoonColor;
        }
        else if (!canAccess)
        {
            openButton = skipButton.gameObject;
            mouseOverImage.color = skipColor;
        }
        else if (lastLevel && Controller.currentUser.WordsSeen() != 0)
        {
            openButton = continueButton.gameObject;
            mouseOverImage.color = continueColor;
        }
        else
        {
            openButton = beginButton.gameObject;
            mouseOverImage.color = beginColor;
        }

        if (level == 0)
        {
            nameText.text = "Intro Level";
        }
        else
        {
            nameText.text = "Level " + english[level];
        }
        labelText.text = chinese[level];


        detailHeadText.text = detailsHead[level];
        detailBodyText.text = detailsBody[level];

        int total = available ? levelWords.Count() : 0;
        int memorised;
        int learned;
        int learning;
        int notLearned;

        if (available)
        {
            memorised = levelWords.Count(w => user.HasMemorisedWord(w.id));
            learned = levelWords.Count(w => user.HasLearnedWord(w.id));
            learning = levelWords.Count(w => user.HasSeenWord(w.id));
            notLearned = levelWords.Count() - learning;
        }
        else
        {
            memorised = learned = learning = notLearned = 0;
        }

        // The new-level popup shows on the level right after defaultLevel once every word of
        // defaultLevel is learned.
        if (available && level == user.defaultLevel + 1 && DataManager.WordsAtLevel(user.defaultLevel).All(w => user.HasLearnedWord(w.id)))
        {
            newLevelPopup.SetActive(true);
        }

        memorisedText.text = memorised.ToString();
        learntText.text = learned.ToString();
        learningText.text = learning.ToString();
        totalText.text = total.ToString();

        // learning > 0 means total > 0, so the divisions below can't divide by zero. Example:
        // total 200, learning 50, learned 20 and memorised 5 give fills of 0.25, 0.1 and 0.025.
        if (learning > 0)
        {
            float frontAmt = ((float)learning / total);
            float backAmt = ((float)learned / total);
            float memAmt = ((float)memorised / total);
            learntArc.fillAmount = backAmt;
            learningArc.fillAmount = frontAmt;
            memorisedArc.fillAmount = memAmt;
        }
        else
        {
            learningArc.fillAmount = 0;
            learntArc.fillAmount = 0;
            memorisedArc.fillAmount = 0;
        }

        // Each Init resets the card to the progress view, not the detail view.
        ToggleDisplay(false);

        // In hover mode the last played level opens. Assigning slide = target then jumps straight
        // there with no animation.
        if (!openOnSnap)
            open = lastLevel;
        slide = target;
    }

    public void SnapIndex(int index)
    {
        this.snapIndex = index;
    }

    /// <summary>
    /// target is the page index from the scroll snap event; opening this card closes the one that
    /// was open before.
    /// </summary>
    public void Snap(int target)
    {
        if (target == snapIndex)
            open = true;
    }

    /// <summary>
    /// The parameter shadows the open property and affects only the detail and progress views.
    /// </summary>
    public void ToggleDisplay(bool open)
    {
        detailToggle.SetValue(open);
        detailObject.SetActive(open);
        progressObject.SetActive(!open);
    }

    public void BeginLevel()
    {
        dashboard.StartLesson(level);
    }

    public void SkipToLevel()
    {
        skip.Open(level);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!openOnSnap)
            peek = true;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!openOnSnap)
            peek = false;
    }

    private void UpdateSlide()
    {
        // The target is 1 while hovered or pinned open, otherwise 0.
        target = peek || open ? 1f : 0f;
    }

    private void Update()
    {
        // A click while hovering pins the card open, so it stays wide after the pointer leaves.
        // Read each frame, as the mouse-up lasts one frame.
        if (!openOnSnap && Input.GetMouseButtonUp(0) && peek && !open)
        {
            open = true;
        }
    }

    private void FixedUpdate()
    {
        if (slide != target)
        {
            // At 4 units per second a full open takes 0.25 s. A step that overshoots is clamped to
            // the target, so the inequality check then stops.
            slide += Mathf.Sign(target - slide) * Time.deltaTime * 4f;
        }
    }
}
