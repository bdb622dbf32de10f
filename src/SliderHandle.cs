/*
 * Drives a block-dropping slider. Start builds one scale mark and one fill block per slider step,
 * then runs two coroutines every frame. One tints the fill blocks to show how far the current
 * block can fall and marks it placed when it cannot move down. The other, while the handle is
 * held, lowers the block to follow the slider and keeps the slider from rising. Shared state lives
 * in GameManager.Instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GameControl;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SliderHandle : MonoBehaviour, IPointerDownHandler
{
    [SerializeField] private Image sliderHandleChildImage;
    [SerializeField] private Color enabledColor, disabledColor, disabledBlockColor, enabledBlockColor;

    [Header("My Fill Area")]
    [SerializeField] private RectTransform area;

    [SerializeField] private GameObject fillPrefab;

    [SerializeField] private RectTransform scaleContainer;
    [SerializeField] private GameObject scalePrefab;

    private Color startBlockColor;
    /// <summary>
    /// Set by OnPointerDown and cleared in Update; CheckSliderCor moves the block only while it is
    /// true.
    /// </summary>
    private bool _sliderActive;

    /// <summary>
    /// Fill-block images in creation order; HighlightBlocksInsideSlider indexes it from the end.
    /// </summary>
    List<Image> blockSliderList = new List<Image>();

    public bool SliderActive { get { return _sliderActive; } }

    private void Start()
    {
        StartCoroutine(InitElementInsideSlider());
        StartCoroutine(CheckSliderCor());
        StartCoroutine(HighlightBlockCor());
    }

    private IEnumerator InitElementInsideSlider()
    {
        // One element per slider value from 0 to maxValue, e.g. maxValue 9 gives 10 marks and 10
        // fill blocks.
        int cntOfElement = Convert.ToInt32(GameManager.Instance.MoveBlockSlider.maxValue + 1);

        for(int i=0; i<cntOfElement; i++)
        {
            Instantiate(scalePrefab, scaleContainer);
        }

        // Waits one frame before reading mark positions; the gap between the first two marks
        // becomes each fill block's height, so at least two marks are needed.
        yield return null;
        float heightOfBlockElement
            = scaleContainer.transform.GetChild(0).gameObject.GetComponent<RectTransform>().localPosition.y
            - scaleContainer.transform.GetChild(1).gameObject.GetComponent<RectTransform>().localPosition.y;

        for (int i = 0; i < cntOfElement; i++)
        {
            GameObject fillBlock = Instantiate(fillPrefab, area);
            fillBlock.GetComponent<RectTransform>().sizeDelta =
                new Vector2(fillBlock.GetComponent<RectTransform>().sizeDelta.x,
                heightOfBlockElement);

            blockSliderList.Add(fillBlock.GetComponent<Image>());
        }

        GameControl.GameSignals.BlockAndScaleElementCreating.Fire();
    }

    public void EnableSlider()
    {
        Slider slider = GetComponentInParent<Slider>();
        slider.interactable = true;

        sliderHandleChildImage.color = enabledColor;
    }

    public void DisableSlider()
    {
        Slider slider = GetComponentInParent<Slider>();
        slider.interactable = false;

        sliderHandleChildImage.color = disabledColor;
    }

    public void SetToEnableColorBlocks()
    {
        for(int i=0; i<area.childCount; i++)
        {
            area.GetChild(i).GetComponent<UnityEngine.UI.Image>().color = enabledBlockColor;
        }
    }

    private IEnumerator HighlightBlockCor()
    {
        GameManager gmi = GameManager.Instance;

        while (true)
        {
            // объект блока существует?
            if (gmi.currentBlock != null && gmi.isBlockSpawned)
            {
                // блок проверяется на possibility передвижения
                if (!gmi.currentBlock.BlockCanBeMoved(new V3Int(0, -1, 0)))
                {
                    // блок нельзя двигать, т.е. он на месте, выставляем сигнал об этом
                    // но не в классике
                    if (!GameManager.IsClassicMode)
                    {
                        gmi.currentBlock.InPlace = true;
                    }

                    // Fires on every frame the block stays unable to move down while the tutorial
                    // runs.
                    if(gmi.IsTutorialActiveNow)
                    {
                        GameSignals.BlockPlaced.Fire();
                    }
                }
            }

            // подсветка блоков из которых складывается блок на который наводим
            HighlightBlocksInsideSlider();

            yield return null;
        }
    }

    private void HighlightBlocksInsideSlider()
    {

        // Nothing changes before the fill blocks exist, or when GetLowerBlockIndex gives -1 (no
        // spawned block) or a row past the level height.
        if (blockSliderList.Count > 0)
        {
            // идем по блокам в обратном порядке, т.к. они друг над другом выстроены
            if (GetLowerBlockIndex() >= 0 && GetLowerBlockIndex() <= GameManager.Instance.LevelConfig.Height - 1)
            {

                // Greys as many entries as the lower index, counting down from the second-to-last,
                // then enables the rest; e.g. 10 entries and index 3 grey 8, 7, 6, enable 5 to 0,
                // and leave 9 untouched.
                int i = blockSliderList.Count - 2;

                for (int _ = 0; _ < GetLowerBlockIndex(); _++)
                {
                    blockSliderList[i].color = disabledBlockColor;
                    i--;
                }

                for (; i >= 0; i--)
                {
                    blockSliderList[i].color = enabledBlockColor;
                }
            }
        }
    }

    /// <summary>
    /// Получить нижний индекс блока, чтобы подсветить те элементы
    /// слайдера, до которых может быть доведен блок по указанию игрока
    /// </summary>
    /// <returns></returns>
    private int GetLowerBlockIndex()
    {
        GameManager gmi = GameManager.Instance;

        if (gmi.currentBlock != null && gmi.isBlockSpawned)
        {
            int lenOfMove = int.MaxValue;
            Blocks.BlockPart bp = null;

            // Picks the part with the shortest free fall; strict less-than keeps the first one on
            // ties.
            foreach (Blocks.BlockPart bpTemp in gmi.currentBlock.blockParts)
            {
                if (GetBlockLengthOfMove(bpTemp) < lenOfMove)
                {
                    lenOfMove = GetBlockLengthOfMove(bpTemp);
                    bp = bpTemp;
                }
            }

            Blocks.BlockPart lowestPartOfBlock = gmi.currentBlock.GetLowestBlockPart();

            // If that part sits above the lowest part, the fall is taken from the lowest part's
            // row; e.g. lowest at row 7, limiting part at row 9 with a fall of 2, gives 5.
            if (bp.IndexOffset.y > lowestPartOfBlock.IndexOffset.y)
            {
                return lowestPartOfBlock.GetGlobalIndex().y - lenOfMove;
            }
            else
            {
                return bp.GetGlobalIndex().y - lenOfMove;
            }
        }
        else
        {
            return -1;
        }
    }

    /// <summary>
    /// Probes offsets -1, -2, ... against the block's field until CanBeMoved fails and counts the
    /// successes; if -1 and -2 pass and -3 fails, the result is 2.
    /// </summary>
    private int GetBlockLengthOfMove(Blocks.BlockPart bp)
    {
        bool isNotFinded = false;
        int i = -1;
        int steps = 0;
        while (isNotFinded == false)
        {
            if (bp.CanBeMoved(new V3Int(0, i, 0), bp.Block.FieldIndex) == false)
            {
                isNotFinded = true;
            }
            else
            {
                i--;
                steps++;
            }
        }
        return steps;
    }

    private IEnumerator CheckSliderCor()
    {
        // блок в поле спавнится и возможен сдвиг блока слайдером (кнопкой)
        GameManager gmi = GameManager.Instance;

        while (true)
        {
            yield return new WaitUntil(() => _sliderActive == true && gmi.currentBlock != null && gmi.isBlockSpawned);

            while (_sliderActive)
            {
                // The slider can only go down: a value at or above the last accepted one is
                // snapped back to it.
                if (gmi.MoveBlockSlider.value >= gmi.OldSliderValue)
                {
                    gmi.MoveBlockSlider.value = gmi.OldSliderValue;
                }
                else
                {
                    // Lowers the block one row at a time until its lowest part reaches the slider
                    // value, e.g. from row 8 to value 5 it steps to 7, 6, 5.
                    while (gmi.currentBlock.GetLowestBlockPart().GetGlobalIndex().y > gmi.MoveBlockSlider.value)
                    {
                        gmi.currentBlock.Move(new V3Int(0, -1, 0), true);


                        // InPlace is set here even in classic mode; once set, the slider snaps to
                        // the block's lowest row and the loop stops.
                        if (!gmi.currentBlock.BlockCanBeMoved(new V3Int(0, -1, 0)))
                        {
                            gmi.currentBlock.InPlace = true;
                        }

                        if (gmi.currentBlock.InPlace == true)
                        {
                            gmi.MoveBlockSlider.value = gmi.currentBlock.GetLowestBlockPart().GetGlobalIndex().y;
                            break;
                        }
                    }

                    gmi.OldSliderValue = gmi.MoveBlockSlider.value;
                }

                yield return null;
            }
        }
    }

    // если нет нажатия на экран, то неактивен(чтобы можно было двигать вручную блок)
    private void Update()
    {
        // Only the touch count ends the held state; a pointer release alone does not clear it.
        if (_sliderActive == true && Input.touchCount == 0)
        {
            _sliderActive = false;
            Debug.Log("Slider disable");
        }
    }

    // слайдер нажат - передвижение разрешено
    public void OnPointerDown(PointerEventData eventData)
    {
        _sliderActive = true;
    }
}
