using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Компонент ячейки для карты в главном меню.
/// </summary>
public class ChapterCell : Tacticsoft.TableViewCell
{
    /// <summary>
    /// Задний фон ячейки.
    /// </summary>
    public Image bg;
    /// <summary>
    /// Shares the greyable material like the other images.
    /// </summary>
    public Image shine;
    
    /// <summary>
    /// Иконка картинки с наградой.
    /// </summary>
    public Image rewardIcon;
    /// <summary>
    /// Иконка замка при закрытом награде.
    /// </summary>
    public Image rewardLock;
    /// <summary>
    /// Иконка замка при закрытой главе.
    /// </summary>
    public Image lockImage;
    /// <summary>
    /// Иконка кнопки Старт.
    /// </summary>
    public Image startButtonImage;
    /// <summary>
    /// Текст заголовка.
    /// </summary>
    public Text header;
    /// <summary>
    /// Текст описания награды.
    /// </summary>
    public Text rewardText;
    public Text rewardText2;
    /// <summary>
    /// Текст на кнопке.
    /// </summary>
    public Text buttonText;

    /// <summary>
    /// Текст с информацией как открывается глава.
    /// </summary>
    public Text lockTextLevel;

    /// <summary>
    /// Текст с информацией как открывается глава.
    /// </summary>
    public Text lockTextChapter;

    /// <summary>
    /// Кнопка ячейки.
    /// </summary>
    public Button button;
    /// <summary>
    /// Кнопка Start.
    /// </summary>
    public Button startButton;
    /// <summary>
    /// Иконки островов главы.
    /// </summary>
    public ChapterIslandView[] islands;
    /// <summary>
    /// Спрайт кнопки при прохождении.
    /// </summary>
    public Sprite completeButtonSprite;
    /// <summary>
    /// Спрайт кнопки при продолжении прохождения.
    /// </summary>
    public Sprite continueButtonSprite;
    /// <summary>
    /// Анимация бликов.
    /// </summary>
    public Animation shineAnim;

    public GameObject rewardContent;
    public GameObject lockAnimContent;

    public Text crystalsReward;

    /// <summary>
    /// Кешированный материал для перевода в серый цвет.
    /// </summary>
    public Material cachedMaterial;

    public bool onAnim;

    public int index;

    /// <summary>
    /// Table view pools cells under this identifier.
    /// </summary>
    public override string reuseIdentifier
    {
        get { return "chapterCell"; }
    }

    /// <summary>
    /// Each cell gets its own material instance, so SetGray on one cell does not grey the others.
    /// </summary>
    public void Awake()
    {
        if (cachedMaterial == null)
        {
            cachedMaterial = Instantiate(Resources.Load("Images/FX/Materials/UIGreyable")) as Material;
        }
        foreach (var island in islands)
        {
            island.bg.material = cachedMaterial;
            island.icon.material = cachedMaterial;
        }
        bg.material = cachedMaterial;
        rewardIcon.material = cachedMaterial;
        rewardLock.material = cachedMaterial;
        shine.material = cachedMaterial;
    }

    public void OnEnable()
    {
        shineAnim.Play();
    }

    public void SetGray(bool gray)
    {
        // Greys every image that was given this material in Awake.
        cachedMaterial.SetFloat("isGrey", gray?1:0);
    }

    /// <summary>
    /// Установка состояния ячейки.
    /// </summary>
    /// <param name="state">Состояние.</param>
    /// <param name="requiredLevel">Требуемый уровень игрока для открытия главы.</param>
    public void SetState(ProgressLocation state, int requiredLevel, int index)
    {
        var body = GameController.instance.primalBody;
        bool locked = !body.IsChapterUnlocked(index);
        bool complete = state == ProgressLocation.Done;
        this.index = index;
        onAnim = false;

        // Unlock animation case: the previous chapter is completed, this one is not, and its
        // tutorial animation has not played yet. The cell stays grey and locked until the trigger
        // turns true.
        if(!body.tutorialCustomTrigger.animChapterTutorial[index].value && index > 0 &&
            body.chapters[index - 1].completed.value && !body.chapters[index].completed.value)
        {
            onAnim = true;
            startButtonImage.SetSprite(complete ? completeButtonSprite : continueButtonSprite);
            buttonText.SetLocale(complete ? "chapters.go" : "chapters.continue");
            // The new-chapter crystal reward is shown only in this animation state.
            crystalsReward.text = "x" + GameData.instance.battleDesign.newChapterReward;
            startButtonImage.SetNativeSize();
            startButton.SetActiveSafe(false);
            SetGray(true);

            connections.Set(body.tutorialCustomTrigger.animChapterTutorial[index].Bind(value =>
            {
                if (value)
                {
                    onAnim = false;
                    UnityUtils.RemoveComponent<TutorialTarget>(startButton.gameObject, false);
                    // From the fourth chapter on, the grandparent container is shifted to x = 250
                    // once the animation has played.
                    if (index > 2)
                    {
                        var rt = transform.parent.transform.parent.transform as RectTransform;
                        if (index > 2)
                        {
                            rt.anchoredPosition = new Vector2(250, 0);
                        }
                    }
                }
            }));
        }

        // Button interactivity follows only the unlock state, even while the animation is pending.
        lockAnimContent.SetActiveSafe(false);
        button.interactable = !locked;
        rewardLock.SetActiveSafe(!complete);
        lockImage.SetActiveSafe(locked || onAnim);
        if (!onAnim)
        {
            startButtonImage.SetSprite(complete ? completeButtonSprite : continueButtonSprite);
            buttonText.SetLocale(complete ? "chapters.go" : "chapters.continue");
            startButtonImage.SetNativeSize();
            SetGray(locked);
            startButton.SetActiveSafe(!locked);
        }

        // Marks the third chapter as a tutorial target until randomExploreAfterFight is set.
        if (index == 2 && !body.tutorialCustomTrigger.randomExploreAfterFight)
        {
            var tutorialTarget = UnityUtils.GetOrAddComponent<TutorialTarget>(gameObject);
            tutorialTarget.tutorialId = "chapterCellTutorial";
        }

        if (locked || onAnim)
        {
            // The level hint is shown only when the player's level is still too low.
            if (requiredLevel > body.level.value)
            {
                lockTextLevel.text = string.Format(Localization.GetLocale("chapters.unlockLevel"),
                    requiredLevel);
            }
            else
            {
                lockTextLevel.text = string.Empty;
            }
            if (index > 0 && !body.chapters[index - 1].completed.value)
            {
                // index is passed as is, so with 0-based indices it matches the 1-based number of
                // the previous chapter.
                lockTextChapter.text = string.Format(Localization.GetLocale("chapters.PrevUnlock"),
                    index);
            }
            else
            {
                lockTextChapter.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// End state of the unlock animation: the cell becomes usable and gets the continue button.
    /// </summary>
    public void OnEnableButton()
    {
        startButtonImage.SetSprite(continueButtonSprite);
        button.interactable = true;
        buttonText.SetLocale("chapters.continue");
        startButtonImage.SetNativeSize();
        startButton.SetActiveSafe(true);
        lockAnimContent.SetActiveSafe(false);
    }

    public void OnEnableAnim()
    {
        lockAnimContent.SetActiveSafe(true);
        lockImage.SetActiveSafe(false);
    }
}
